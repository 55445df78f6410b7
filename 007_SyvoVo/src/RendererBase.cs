using System;
using System.Globalization;
using System.Security;

using Antlr4.StringTemplate;

using log4net;

/// <summary>
/// Base of the attribute renderers that the sheet templates call for document elements. A template
/// asks for an element with a format string "kind:index:count": the first part names the template
/// (or the output kind), the second is the element's position in its list and the third the
/// length of that list. The renderer fills the named template with the element and its keys.
/// </summary>
internal abstract class RendererBase : IAttributeRenderer
{
	/// <summary>
	/// Separators of the address text of a connection: "address;name,title".
	/// </summary>
	protected const string COMMA = ",";
	protected const string SEMIKOLON = ";";

	/// <summary>
	/// Template group file and templates of the store scene renderer (DefaultFormatter).
	/// </summary>
	protected const string LOTSE_Page = "Sheets/StoreScene.stg";
	protected const string LOTSE_Page_inseatchrange = "Sheets/StoreScene";
	protected const string LOTSE_TimeSwitchPage = "Sheets/StoreSceneItem";
	protected const string LOTSE_MessageBoardPage = "Sheets/StoreSceneLast";

	/// <summary>
	/// Texts written into a sheet when a connection can not be resolved.
	/// </summary>
	protected const string LOTSE_NoSch = "<!-- no symbolic connection schema -->";
	protected const string LOTSE_AddrInfoNotFoundShort = "Address {0} for connection attribute '{1}' of {2} not found.";
	protected const string LOTSE_AddrInfoNotFoundLong = "Address {0} for connection attribute '{1}' of symbolic connection '{2}' not found in lotse.";
	protected const string LOTSE_GA_With_ErrorMessage = "<!-- GA error: ";
	protected const string LOTSE_EndGaMessageTag = " -->";

	/// <summary>
	/// Placeholders inside the match names of a matching configuration.
	/// </summary>
	protected static class MatchingConfVal
	{
		/// <summary>
		/// Replaced by the two-digit index of the configuration.
		/// </summary>
		public const string CHANNEL_IDENTIFIER = "{CH}";
	}

	/// <summary>
	/// Names of the attributes every element template gets besides the id.
	/// </summary>
	private const string ATTR_ELEMENT = "element";
	private const string ATTR_NAME = "name";
	private const string ATTR_SHEET = "sheet";
	private const string ATTR_INDEX = "index";
	private const string ATTR_COUNT = "count";

	private static readonly ILog logger = LogManager.GetLogger(typeof(RendererBase));

	protected SheetDocumentBuilder context;
	protected SheetGenerator templateStore;
	/// <summary>
	/// Parts of the last format string, split at ':'.
	/// </summary>
	protected string[] argParts = new string[] { string.Empty };
	/// <summary>
	/// Number of elements in the list the current element belongs to (third format part).
	/// </summary>
	protected int mode;
	/// <summary>
	/// Position of the current element in its list (second format part), or the counter set by
	/// SetRenderState.
	/// </summary>
	protected int index;
	/// <summary>
	/// False for elements on a status or central site, which render as tiles.
	/// </summary>
	protected bool isTopLevel = true;

	public RendererBase(SheetDocumentBuilder context)
	{
		this.context = context;
		this.templateStore = context.GetOptionsSource();
	}

	public abstract string ToString(object value, string formatString, CultureInfo culture);

	/// <summary>
	/// Escapes the XML special characters; null stays null.
	/// </summary>
	public static string EscapeXml(string value)
	{
		if (value == null)
		{
			return null;
		}
		return SecurityElement.Escape(value);
	}

	/// <summary>
	/// Splits the format string into argParts and reads index and count from the second and third
	/// part; a missing or unreadable number gives 0.
	/// </summary>
	protected void ParseArgs(string formatString)
	{
		argParts = (formatString ?? string.Empty).Split(':');
		index = ParsePart(1);
		mode = ParsePart(2);
	}

	private int ParsePart(int part)
	{
		int value = 0;
		if (argParts.Length > part)
		{
			int.TryParse(argParts[part], NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		}
		return value;
	}

	/// <summary>
	/// The position of the element comes from a counter of the builder instead of the format.
	/// </summary>
	protected void SetRenderState(int counter)
	{
		index = counter;
	}

	protected static string ValueOrDefault(string value, string defaultValue)
	{
		return string.IsNullOrEmpty(value) ? defaultValue : value;
	}

	/// <summary>
	/// Takes the connection type out of a symbolic connection name "@schema type instance"; a name
	/// without schema prefix is returned trimmed, null or empty gives an empty string.
	/// </summary>
	protected static string ExtractSymConValue(string connectionName)
	{
		if (string.IsNullOrEmpty(connectionName))
		{
			return string.Empty;
		}
		string[] parts = connectionName.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length >= 2 && parts[0].StartsWith("@"))
		{
			return parts[1];
		}
		return connectionName.Trim();
	}

	protected static object[] ConcatArguments(object[] first, object[] second)
	{
		object[] result = new object[first.Length + second.Length];
		first.CopyTo(result, 0);
		second.CopyTo(result, first.Length);
		return result;
	}

	/// <summary>
	/// Renders the template named by the format with the id only (placeholders and empty slots).
	/// </summary>
	protected string RenderSingle(string id, string templateName)
	{
		Template template = templateStore.GetTemplateByName(templateName);
		if (template == null)
		{
			templateStore.ReportMissingTemplate(templateName);
			return string.Empty;
		}
		template.Add(StringResources.GetString(47988738), id);
		return template.Render(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Fills the template with the id and the name/value pairs of args; withAttributes adds the
	/// element's position (index and count) as well.
	/// </summary>
	protected string RenderAttributeList(string id, string formatString, bool withAttributes, Template template, object[] args)
	{
		template.Add(StringResources.GetString(47988738), id);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			template.Add((string)args[i], args[i + 1]);
		}
		if (withAttributes)
		{
			template.Add(ATTR_INDEX, index);
			template.Add(ATTR_COUNT, mode);
		}
		return template.Render(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Renders a navigation element (building, level, room, group, link) with the template the
	/// first format part names: id, element, name, sheet and the position set by SetRenderState.
	/// </summary>
	protected string RenderAttribute(object value, string formatString, string label, string name, string sheetName)
	{
		int position = index;
		argParts = (formatString ?? string.Empty).Split(':');
		Template template = templateStore.GetTemplateByName(argParts[0]);
		if (template == null)
		{
			templateStore.ReportMissingTemplate(argParts[0]);
			return string.Empty;
		}
		template.Add(StringResources.GetString(47988738), label);
		template.Add(ATTR_ELEMENT, value);
		template.Add(ATTR_NAME, EscapeXml(name));
		template.Add(ATTR_SHEET, sheetName);
		template.Add(ATTR_INDEX, position);
		return template.Render(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Like RenderAttribute for a format "23&lt;template&gt;": the key given takes the place of the
	/// sheet name.
	/// </summary>
	protected string RenderPrefixed(object value, string formatString, string label, string name, string key)
	{
		string templateName = formatString.Substring(2).TrimStart(':');
		return RenderAttribute(value, templateName, label, name, key);
	}

	/// <summary>
	/// Renders a control. A format that names a template renders that template for the id
	/// (RenderWithTemplate); otherwise the element renders with the template for its position in
	/// the list: suffix for the first, terminator for the last, separator for any other.
	/// </summary>
	protected string RenderGroupedValue(string formatString, string suffix, string separator, string terminator, string label, object value, object[] args)
	{
		ParseArgs(formatString);
		if (!string.IsNullOrEmpty(argParts[0]))
		{
			return RenderWithTemplate(label, formatString, isTopLevel);
		}
		return RenderGroupedTemplate(label, formatString, isTopLevel, suffix, separator, terminator, true, label,
			ConcatArguments(new object[] { ATTR_ELEMENT, value }, args));
	}

	protected virtual string RenderWithTemplate(string name, string formatString, bool flag)
	{
		return RenderSingle(name, argParts[0]);
	}

	protected virtual string RenderGroupedTemplate(string name, string formatString, bool flag, string suffix, string separator, string terminator, bool withAttributes, string label, params object[] args)
	{
		string templateName = separator;
		if (index == 0)
		{
			templateName = suffix;
		}
		else if (index >= mode - 1)
		{
			templateName = terminator;
		}
		Template template = templateStore.GetTemplateByName(templateName);
		if (template == null)
		{
			templateStore.ReportMissingTemplate(templateName);
			return string.Empty;
		}
		return RenderAttributeList(name, formatString, withAttributes, template, args);
	}
}
