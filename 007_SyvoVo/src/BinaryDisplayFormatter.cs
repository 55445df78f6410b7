/*
 * Renders a binary display control. It fills in or resolves the two state symbols, falls back to
 * "0" and "1", and XML-escapes the symbols and labels in place on the control. It then renders as
 * a group under a status or central site, or else through the template with state/symbol pairs.
 * The shown code does not restore the changed properties afterwards.
 */
using System;
using System.Globalization;
using BelviVel;
using log4net;

internal sealed class BinaryDisplayFormatter : BaseTemplateRenderer
{
    public BinaryDisplayFormatter(SheetDocumentBuilder builder) : base(builder)
    {
        SetPrefix("<svg width=\"");
        SetSuffix("\" dy=\"");
        SetSeparator("\" role=\"link\" xlink:href=\"javascript:(new XS.UI.Dialog(&apos;OpenControls&apos;,{symConPath: &apos;");
        SetTerminator(" htmlTile=\"openControls.aspx\" symConPath=\"");
    }

    private static readonly ILog log = LogManager.GetLogger(typeof(BinaryDisplayFormatter));

    public override string ToString(object value, string format, CultureInfo culture)
    {
        EldalorDocBinaryDisplay display;
        object[] args;
        string result = string.Empty;
        display = (EldalorDocBinaryDisplay) value;
        // An empty SymbolZero takes both symbols from template keys built from the connection
        // name. For example, "Pump1" gives "device.pump1.status.value" for SymbolZero and
        // "device.pump1.value" for SymbolOne. If the connection value is empty, nothing is set
        // here and the defaults below apply.
        if (string.IsNullOrEmpty(((EldalorDocBinaryControl) display).SymbolZero))
        {
            string connection = ExtractSymConValue(((EldalorDocControl) display).ConnectionName);
            if (!string.IsNullOrEmpty(connection))
            {
                string statusKey = "device." + connection.ToLowerInvariant() + ".status.value";
                string valueKey = "device." + connection.ToLowerInvariant() + ".value";
                ((EldalorDocBinaryControl) display).SymbolZero = templateStore.RenderText(statusKey);
                ((EldalorDocBinaryControl) display).SymbolOne = templateStore.RenderText(valueKey);
            }
        }
        else
        {
            ((EldalorDocBinaryControl) display).SymbolZero = PlaceholderReplacer.ApplyPlaceholder(templateStore, ((EldalorDocBinaryControl) display).SymbolZero);
            ((EldalorDocBinaryControl) display).SymbolOne = PlaceholderReplacer.ApplyPlaceholder(templateStore, ((EldalorDocBinaryControl) display).SymbolOne);
        }

        ((EldalorDocBinaryControl) display).SymbolZero = ValueOrDefault(((EldalorDocBinaryControl) display).SymbolZero, "0");
        ((EldalorDocBinaryControl) display).SymbolOne = ValueOrDefault(((EldalorDocBinaryControl) display).SymbolOne, "1");
        ((EldalorDocBinaryControl) display).SymbolZero = RendererBase.EscapeXml(((EldalorDocBinaryControl) display).SymbolZero);
        ((EldalorDocBinaryControl) display).SymbolOne = RendererBase.EscapeXml(((EldalorDocBinaryControl) display).SymbolOne);
        ((EldalorDocBinaryControl) display).LabelZero = RendererBase.EscapeXml(((EldalorDocBinaryControl) display).LabelZero);
        ((EldalorDocBinaryControl) display).LabelOne = RendererBase.EscapeXml(((EldalorDocBinaryControl) display).LabelOne);
        // Status-site and central-site parents are rendered as a group, with "g" for all three
        // strings and the control's label. Other parents are rendered at top level through the
        // template.
        if (((EldalorDocBase) display).Parent is EldalorDocStatusSite || ((EldalorDocBase) display).Parent is EldalorDocCentralSite)
        {
            isTopLevel = false;
            result = RenderGroupedValue(format, "g", "g", "g", context.GetLabel(value), value, new object[0]);
        }
        else
        {
            isTopLevel = true;
            object target = value;
            string targetFormat = format;
            CultureInfo targetCulture = culture;
            // The order pairs each state with its symbol: "0" with SymbolZero, then "1" with
            // SymbolOne.
            args = new object[4];
            args[0] = "0";
            args[1] = ((EldalorDocBinaryControl) display).SymbolZero;
            args[2] = "1";
            args[3] = ((EldalorDocBinaryControl) display).SymbolOne;
            // The four args hold two state/symbol pairs, built from symbols that have already been
            // defaulted and escaped above.
            result = RenderWith(target, targetFormat, targetCulture, args);
        }

        return result;
    }
}
