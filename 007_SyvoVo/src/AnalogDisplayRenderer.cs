using System.Globalization;

using BelviVel;

using log4net;

/// <summary>
/// Converts EldalorDocAnalogDisplayControl to a value display; on a status or central site it
/// renders as a tile.
/// </summary>
internal sealed class AnalogDisplayRenderer : BaseTemplateRenderer
{
	public AnalogDisplayRenderer(SheetDocumentBuilder context)
		: base(context)
	{
		SetPrefix("Sheets/AnalogDisplay.stg");
		SetSuffix("Sheets/AnalogDisplay");
		SetSeparator("Sheets/AnalogDisplay");
		SetTerminator("Sheets/AnalogDisplay");
	}

	private static readonly ILog logger = LogManager.GetLogger(typeof(AnalogDisplayRenderer));

	public override string ToString(object value, string formatString, CultureInfo culture)
	{
		EldalorDocAnalogDisplayControl display = (EldalorDocAnalogDisplayControl)value;
		if (display.Parent is EldalorDocStatusSite || display.Parent is EldalorDocCentralSite)
		{
			isTopLevel = false;
			return RenderGroupedValue(formatString, "Sheets/AnalogDisplayCs", "Sheets/AnalogDisplayCs", "Sheets/AnalogDisplayCs", context.GetLabel(value), value, new object[0]);
		}
		isTopLevel = true;
		return RenderWith(value, formatString, culture, new object[0]);
	}
}
