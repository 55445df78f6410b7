/*
 * Renders a dimmer knob with templates chosen by whether its parent is a central site. The prefix
 * is set once in the constructor, and each ToString call resets the other three template names.
 * The instance's state therefore follows the last knob rendered.
 */
using System.Globalization;
using BelviVel;
using log4net;

internal sealed class DimmerKnobRenderer : BaseTemplateRenderer {
    public DimmerKnobRenderer(SheetDocumentBuilder context) : base(context) {
        SetPrefix("Sheets/Dimmer.stg");
        // For top-level knobs, one resource string serves as suffix, separator and terminator. It
        // is looked up again on each non-central-site render.
        SetSuffix(StringResources.GetString(47998386));
        SetSeparator(StringResources.GetString(47998386));
        SetTerminator(StringResources.GetString(47998386));
    }

    private static readonly ILog LOGGER = LogManager.GetLogger(typeof(DimmerKnobRenderer));

    public override string ToString(object o, string formatString, CultureInfo culture) {
        EldalorDocDimmerKnob dimmerKnob = (EldalorDocDimmerKnob) o;
        // The central-site names replace the resource string. The else branch sets it back, so a
        // knob rendered after a central-site knob does not keep the central-site templates.
        if (dimmerKnob.Parent is EldalorDocCentralSite) {
            isTopLevel = false;
            string cs = "Sheets/DimmerCs";
            SetSuffix(cs);
            SetSeparator(cs);
            SetTerminator(cs);
        } else {
            isTopLevel = true;
            SetSuffix(StringResources.GetString(47998386));
            SetSeparator(StringResources.GetString(47998386));
            SetTerminator(StringResources.GetString(47998386));
        }

        return RenderWith(o, formatString, culture, new object[0]);
    }
}
