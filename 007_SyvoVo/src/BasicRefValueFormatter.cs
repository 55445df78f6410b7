/*
 * Renders a basic reference value by setting the base renderer's prefix, suffix, separator and
 * terminator strings and then calling RenderWith with no extra arguments. The constructor sets
 * link markup, and each ToString call sets the suffix, separator and terminator again from the
 * value's parent before rendering.
 */
using System.Globalization;
using BelviVel;
using log4net;

internal sealed class BasicRefValueFormatter : BaseTemplateRenderer
{
    public BasicRefValueFormatter(SheetDocumentBuilder builder) : base(builder)
    {
        SetPrefix("<svg width=\"");
        SetSuffix("\" dy=\"");
        SetSeparator("\" xlink:href=\"openControls.aspx?");
        SetTerminator(" htmlTile=\"openControls.aspx\" symConPath=\"");
    }

    private static readonly ILog log = LogManager.GetLogger(typeof(BasicRefValueFormatter));

    public override string ToString(object value, string format, CultureInfo culture)
    {
        EldalorDocBasicRefValue refValue = (EldalorDocBasicRefValue) value;
        // The renderer keeps these strings between calls, so both branches set all three. Under a
        // central site each becomes "c" and isTopLevel is false; any other parent gets the
        // constructor's link strings back.
        if (((EldalorDocBase) refValue).Parent is EldalorDocCentralSite)
        {
            this.isTopLevel = false;
            string plain = "c";
            SetSuffix(plain);
            SetSeparator(plain);
            SetTerminator(plain);
        }
        else
        {
            isTopLevel = true;
            SetSuffix("\" dy=\"");
            SetSeparator("\" xlink:href=\"openControls.aspx?");
            SetTerminator(" htmlTile=\"openControls.aspx\" symConPath=\"");
        }

        return RenderWith(value, format, culture, new object[0]);
    }
}
