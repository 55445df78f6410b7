/*
 * Renders a control-mode control with the same parent-dependent prefix, suffix, separator and
 * terminator scheme as the other template renderers. It sets the KNX flag on the control, resolves
 * the mode text from the template store, and XML-escapes the labels and symbols for the render. A
 * finally block then puts back the unescaped originals.
 */
using System.Globalization;
using BelviVel;
using log4net;

internal sealed class ControlModeFormatter : BaseTemplateRenderer
{
    public ControlModeFormatter(SheetDocumentBuilder builder) : base(builder)
    {
        SetPrefix("<svg width=\"");
        SetSuffix("\" dy=\"");
        SetSeparator("\" role=\"link\" xlink:href=\"javascript:(new XS.UI.Dialog(&apos;OpenControls&apos;,{htmlTitle:&apos;openControls.aspx&apos;,symConPath:&apos;");
        SetTerminator(" htmlTile=\"openControls.aspx\" symConPath=\"");
    }

    private static readonly ILog log = LogManager.GetLogger(typeof(ControlModeFormatter));

    public override string ToString(object value, string format, CultureInfo culture)
    {
        EldalorDocControlMode controlMode = (EldalorDocControlMode) value;
        // Under a central site all three strings become "c" and isTopLevel is false. Any other
        // parent gets the constructor's dialog-link strings back, since values from the previous
        // call would otherwise remain.
        if (((EldalorDocBase) controlMode).Parent is EldalorDocCentralSite)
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
            SetSeparator("\" role=\"link\" xlink:href=\"javascript:(new XS.UI.Dialog(&apos;OpenControls&apos;,{htmlTitle:&apos;openControls.aspx&apos;,symConPath:&apos;");
            SetTerminator(" htmlTile=\"openControls.aspx\" symConPath=\"");
        }

        // The flag is "1" only when EvaluationType equals s_TypeKnx, otherwise "0". Unlike the
        // labels and symbols, it stays on the control after rendering.
        controlMode.UseKnxStandard = controlMode.EvaluationType == EldalorDocControlMode.s_TypeKnx ? "1" : "0";
        object[] args;
        string modeType = controlMode.ControlModeType;
        // The template key is the mode type with "&" appended, so a type "Auto" looks up "Auto&".
        string resolvedMode = templateStore.RenderText(modeType + "&");
        EldalorDocBinaryControl binary = (EldalorDocBinaryControl) controlMode;
        // These originals are captured before escaping so the finally block can restore them.
        var labelZero = binary.LabelZero;
        var labelOne = binary.LabelOne;
        var symbolZero = binary.SymbolZero;
        var symbolOne = binary.SymbolOne;
        ((EldalorDocBinaryControl) controlMode).LabelZero = RendererBase.EscapeXml(((EldalorDocBinaryControl) controlMode).LabelZero);
        ((EldalorDocBinaryControl) controlMode).LabelOne = RendererBase.EscapeXml(((EldalorDocBinaryControl) controlMode).LabelOne);
        ((EldalorDocBinaryControl) controlMode).SymbolZero = RendererBase.EscapeXml(((EldalorDocBinaryControl) controlMode).SymbolZero);
        ((EldalorDocBinaryControl) controlMode).SymbolOne = RendererBase.EscapeXml(((EldalorDocBinaryControl) controlMode).SymbolOne);
        // Labels and symbols are escaped in place for rendering and restored afterwards, so repeated
        // calls on the same object start from the original values.
        object target = value;
        string targetFormat = format;
        CultureInfo targetCulture = culture;
        args = new object[2];
        // RenderWith receives one pair: the state string "01" and the resolved mode text.
        args[0] = "01";
        args[1] = resolvedMode;
        // Because the restore runs in finally, the control gets its original labels and symbols
        // back even if RenderWith throws.
        try
        {
            return RenderWith(target, targetFormat, targetCulture, args);
        }
        finally
        {
            binary.LabelZero = labelZero;
            binary.LabelOne = labelOne;
            binary.SymbolZero = symbolZero;
            binary.SymbolOne = symbolOne;
        }
    }
}
