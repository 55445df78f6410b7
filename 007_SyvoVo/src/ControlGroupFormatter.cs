/*
 * Renders a control group in one of two ways chosen by the format string. A format starting with
 * "23" is rendered prefixed with the group's key. Any other format first sets the render state
 * from the group counter and is then rendered as an attribute with the sheet name.
 */
using System;
using System.Globalization;
using BelviVel;
using log4net;

internal sealed class ControlGroupFormatter : RendererBase
{
    public ControlGroupFormatter(SheetDocumentBuilder builder) : base(builder)
    {
    }

    private static readonly ILog log = LogManager.GetLogger(typeof(ControlGroupFormatter));

    public override string ToString(object value, string format, CultureInfo culture)
    {
        EldalorDocControlGroup group = (EldalorDocControlGroup) value;
        string result = string.Empty;
        if (format.StartsWith("23"))
        {
            result = RenderPrefixed(value, format, context.GetLabel(group), ((EldalorDocBase) group).Name, context.GetGroupKey(group));
        }
        else
        {
            // The counter value is set as render state only on this path, before RenderAttribute
            // runs.
            SetRenderState(context.GetControlGroupCounter());
            result = RenderAttribute(value, format, context.GetLabel(group), ((EldalorDocBase) group).Name, context.GetSheetName(group));
        }

        return result;
    }
}
