using System.Collections.Generic;
using System.Globalization;

using Antlr4.StringTemplate;

using SyvoVo.Converter;

using log4net;

/// <summary>
/// Renders an element of a template configuration with the template the element names; its
/// attribute values go in as template attributes.
/// </summary>
internal sealed class TemplateElementRenderer : RendererBase
{
	public TemplateElementRenderer(SheetDocumentBuilder context)
		: base(context)
	{
	}

	private static readonly ILog logger = LogManager.GetLogger(typeof(TemplateElementRenderer));

	public override string ToString(object value, string formatString, CultureInfo culture)
	{
		TemplateElement element = (TemplateElement)value;
		Template template = templateStore.GetTemplateByName(element.TemplateName);
		if (template == null)
		{
			templateStore.ReportMissingTemplate(element.TemplateName);
			return string.Empty;
		}
		template.Add("element", element);
		foreach (KeyValuePair<string, object> attribute in element.AttribValues)
		{
			template.Add(attribute.Key, attribute.Value);
		}
		return template.Render(CultureInfo.InvariantCulture);
	}
}
