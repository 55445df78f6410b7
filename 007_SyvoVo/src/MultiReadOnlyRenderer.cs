/*
 * Renders a multi read-only control and chooses its closing strings on each call from the
 * control's parent. Under a central site it is not top level and uses one closing string for
 * suffix, separator and terminator. Elsewhere it is top level and uses the constructor's three
 * strings.
 */
using System.Globalization;

using BelviVel;

using log4net;

internal sealed class MultiReadOnlyRenderer : BaseTemplateRenderer
{
	public MultiReadOnlyRenderer(SheetDocumentBuilder context)
		: base(context)
	{
		SetPrefix(StringResources.GetString(47999289));
		SetSuffix(StringResources.GetString(47999251));
		SetSeparator(StringResources.GetString(47999468));
		SetTerminator(StringResources.GetString(47999429));
	}

	private static readonly ILog logger = LogManager.GetLogger(typeof(MultiReadOnlyRenderer));

	/// <summary>
	/// All three strings are set again before RenderWith, so values from an earlier central-site
	/// call never carry over to the next control.
	/// </summary>
	public override string ToString(object value, string formatString, CultureInfo culture)
	{
		EldalorDocMultiReadOnly control = (EldalorDocMultiReadOnly)value;
		if (control.Parent is EldalorDocCentralSite)
		{
			isTopLevel = false;
			string closing = StringResources.GetString(47999454);
			SetSuffix(closing);
			SetSeparator(closing);
			SetTerminator(closing);
		}
		else
		{
			isTopLevel = true;
			SetSuffix(StringResources.GetString(47999251));
			SetSeparator(StringResources.GetString(47999468));
			SetTerminator(StringResources.GetString(47999429));
		}
		return RenderWith(value, formatString, culture, new object[0]);
	}
}
