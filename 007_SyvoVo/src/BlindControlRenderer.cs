/*
 * Chooses the templates for a blind control by its parent and renders it through the base
 * renderer. The prefix is fixed at construction, while the suffix, separator and terminator are
 * reset on every ToString call. The instance's state therefore matches the last object rendered.
 */
using System.Globalization;
using BelviVel;
using log4net;

internal sealed class BlindControlRenderer : BaseTemplateRenderer {
    public BlindControlRenderer(SheetDocumentBuilder context) : base(context) {
        SetPrefix("Sheets/Switch.stg");
        SetSuffix("Sheets/Blind.stg");
        SetSeparator("Commands");
        SetTerminator("Sheets/SwitchItem");
    }

    private static readonly ILog LOGGER = LogManager.GetLogger(typeof(BasicRefValueOffsetRenderer));

    public override string ToString(object o, string formatString, CultureInfo culture) {
        EldalorDocBlindControl blind = (EldalorDocBlindControl) o;
        // A central-site parent gets one name for all three parts. Any other parent restores the
        // defaults left over from an earlier central-site call.
        if (blind.Parent is EldalorDocCentralSite) {
            isTopLevel = false;
            string cs = "Sheets/BlindCs";
            SetSuffix(cs);
            SetSeparator(cs);
            SetTerminator(cs);
        } else {
            isTopLevel = true;
            SetSuffix("Sheets/Blind.stg");
            SetSeparator("Commands");
            SetTerminator("Sheets/SwitchItem");
        }
        return RenderWith(o, formatString, culture, new object[0]);
    }
}
