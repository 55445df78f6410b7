using System.Collections.Generic;
using System.Globalization;

using Antlr4.StringTemplate;

using SyvoVo.Converter.Renderers;

using Vis.Lotse.SymConSchemas;

using log4net;

/// <summary>
/// Renders a GenericRendererInfo with the template it names, its attribute values as template
/// attributes; a pair of them renders the first and then the second.
/// </summary>
internal sealed class PairRenderer : RendererBase
{
	public PairRenderer(SheetDocumentBuilder context)
		: base(context)
	{
	}

	private static readonly ILog logger = LogManager.GetLogger(typeof(PairRenderer));

	public override string ToString(object value, string formatString, CultureInfo culture)
	{
		Pair<GenericRendererInfo, GenericRendererInfo> pair = value as Pair<GenericRendererInfo, GenericRendererInfo>;
		if (pair != null)
		{
			return RenderInfo(pair.First) + RenderInfo(pair.Second);
		}
		return RenderInfo(value as GenericRendererInfo);
	}

	private string RenderInfo(GenericRendererInfo info)
	{
		if (info == null)
		{
			return string.Empty;
		}
		Template template = templateStore.GetTemplateByName(info.TemplateName);
		if (template == null)
		{
			templateStore.ReportMissingTemplate(info.TemplateName);
			return string.Empty;
		}
		template.Add(StringResources.GetString(47988738), info.Identifier);
		foreach (KeyValuePair<string, object> attribute in info.AttribsValues)
		{
			template.Add(attribute.Key, attribute.Value);
		}
		return template.Render(CultureInfo.InvariantCulture);
	}
}
