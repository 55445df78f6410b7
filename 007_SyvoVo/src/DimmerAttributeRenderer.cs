using System.Globalization;
using BelviVel;
using log4net;

/// <summary>
/// Converts EldalorDocDimmer to a handlebar (dimmer); on a central site it renders as a tile.
/// </summary>
internal sealed class DimmerAttributeRenderer : BaseTemplateRenderer {
    public DimmerAttributeRenderer(SheetDocumentBuilder context) : base(context) {
        SetPrefix("Sheets/Dimmer.stg");
        SetSuffix("Sheets/Dimmer");
        SetSeparator("Sheets/Dimmer");
        SetTerminator("Sheets/Dimmer");
    }

    private static readonly ILog LOGGER = LogManager.GetLogger(typeof(DimmerAttributeRenderer));

    public override string ToString(object o, string formatString, CultureInfo culture) {
        EldalorDocDimmer dimmer = (EldalorDocDimmer) o;
        string names = "Sheets/Dimmer";
        if (dimmer.Parent is EldalorDocCentralSite) {
            isTopLevel = false;
            names = "Sheets/DimmerCs";
        } else {
            isTopLevel = true;
        }
        SetSuffix(names);
        SetSeparator(names);
        SetTerminator(names);
        return RenderWith(o, formatString, culture, new object[0]);
    }
}
