/*
 * Picks the template names for a ref-value-offset element from where it sits, then renders it
 * through the base renderer. The constructor sets the prefix once; SheetGenerator imports that
 * prefix file. Each ToString call overwrites the suffix, separator and terminator, so these always
 * reflect the last object rendered.
 */
using System.Globalization;
using BelviVel;
using log4net;

internal sealed class BasicRefValueOffsetRenderer : BaseTemplateRenderer {
    public BasicRefValueOffsetRenderer(SheetDocumentBuilder context) : base(context) {
        SetPrefix("Sheets/BasicRefValue.stg");
        SetSuffix("Sheets/BasicRefValueOffset.stg");
        SetSeparator("MultistateRefValues");
        SetTerminator("Sheets/RefValueItem");
    }

    private static readonly ILog LOGGER = LogManager.GetLogger(typeof(BasicRefValueOffsetRenderer));

    public override string ToString(object o, string formatString, CultureInfo culture) {
        EldalorDocBasicRefValueOffset basicRefValue = (EldalorDocBasicRefValueOffset) o;
        // Under a central site, one name serves as suffix, separator and terminator. Otherwise the
        // constructor's defaults are set again, because an earlier central-site call may have
        // replaced them.
        if (basicRefValue.Parent is EldalorDocCentralSite) {
            isTopLevel = false;
            string cs = "Sheets/BasicRefValueOffsetCs";
            SetSuffix(cs);
            SetSeparator(cs);
            SetTerminator(cs);
        } else {
            isTopLevel = true;
            SetSuffix("Sheets/BasicRefValueOffset.stg");
            SetSeparator("MultistateRefValues");
            SetTerminator("Sheets/RefValueItem");
        }
        return RenderWith(o, formatString, culture, new object[0]);
    }
}
