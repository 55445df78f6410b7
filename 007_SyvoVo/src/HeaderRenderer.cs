using System.Globalization;

using Antlr4.StringTemplate;

using BelviVel;

using log4net;

/// <summary>
/// Renders the sheet header with the template the format names; the template reads headline,
/// back button and fonts from the header element.
/// </summary>
internal sealed class HeaderRenderer : RendererBase
{
	public HeaderRenderer(SheetDocumentBuilder context)
		: base(context)
	{
	}

	private static readonly ILog logger = LogManager.GetLogger(typeof(HeaderRenderer));

	public override string ToString(object value, string formatString, CultureInfo culture)
	{
		EldalorDocHeader header = value as EldalorDocHeader;
		string result = string.Empty;
		if (header != null)
		{
			ParseArgs(formatString);
			Template template = templateStore.GetTemplateByName(argParts[0]);
			if (template != null)
			{
				template.Add(StringResources.GetString(47988738), header.BackButtonSheetName);
				template.Add("element", header);
				result = template.Render(CultureInfo.InvariantCulture);
			}
			else
			{
				templateStore.ReportMissingTemplate(argParts[0]);
			}
		}
		return result;
	}
}
