/*
 * Renders a tunable white control and chooses its closing strings on each call from the control's
 * parent. Under a central site it is not top level and uses one closing string for suffix,
 * separator and terminator. Elsewhere it is top level and uses the constructor's shared string for
 * all three.
 */
using System.Globalization;

using BelviVel;

using log4net;

internal sealed class TunableWhiteRenderer : BaseTemplateRenderer
{
	public TunableWhiteRenderer(SheetDocumentBuilder context)
		: base(context)
	{
		SetPrefix(StringResources.GetString(48000492));
		SetSuffix(StringResources.GetString(48000458));
		SetSeparator(StringResources.GetString(48000458));
		SetTerminator(StringResources.GetString(48000458));
	}

	private static readonly ILog logger = LogManager.GetLogger(typeof(TunableWhiteRenderer));

	/// <summary>
	/// All three strings are set again before RenderWith, so values from an earlier central-site
	/// call never carry over to the next control.
	/// </summary>
	public override string ToString(object value, string formatString, CultureInfo culture)
	{
		EldalorDocTunableWhiteControl control = (EldalorDocTunableWhiteControl)value;
		if (control.Parent is EldalorDocCentralSite)
		{
			isTopLevel = false;
			string closing = StringResources.GetString(48000423);
			SetSuffix(closing);
			SetSeparator(closing);
			SetTerminator(closing);
		}
		else
		{
			isTopLevel = true;
			SetSuffix(StringResources.GetString(48000458));
			SetSeparator(StringResources.GetString(48000458));
			SetTerminator(StringResources.GetString(48000458));
		}
		return RenderWith(value, formatString, culture, new object[0]);
	}
}
