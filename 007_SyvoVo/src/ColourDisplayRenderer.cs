/*
 * Renders a colour display in one of two ways, chosen from its parent. Inside a status or central
 * site it is not top level and uses one resource string for suffix, separator and terminator.
 * Elsewhere it is top level and goes through RenderWith with the strings set in the constructor;
 * unlike the other subclasses it never changes those fields.
 */
using System.Globalization;

using BelviVel;

using log4net;

internal sealed class ColourDisplayRenderer : BaseTemplateRenderer
{
	public ColourDisplayRenderer(SheetDocumentBuilder context)
		: base(context)
	{
		SetPrefix(StringResources.GetString(47996366));
		SetSuffix(StringResources.GetString(47996326));
		SetSeparator(StringResources.GetString(47996349));
		SetTerminator(StringResources.GetString(47996308));
	}

	private static readonly ILog logger = LogManager.GetLogger(typeof(ColourDisplayRenderer));

	public override string ToString(object value, string formatString, CultureInfo culture)
	{
		string result = string.Empty;
		EldalorDocColourDisplay display = (EldalorDocColourDisplay)value;
		if (display.Parent is EldalorDocStatusSite || display.Parent is EldalorDocCentralSite)
		{
			isTopLevel = false;
			result = RenderGroupedValue(formatString, StringResources.GetString(47996011), StringResources.GetString(47996011), StringResources.GetString(47996011), context.GetLabel(value), value, new object[0]);
		}
		else
		{
			isTopLevel = true;
			result = RenderWith(value, formatString, culture, new object[0]);
		}
		return result;
	}
}
