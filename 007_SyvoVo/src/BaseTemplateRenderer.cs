/*
 * Holds four strings (prefix, suffix, separator, terminator) that subclasses set in their
 * constructors or before each render. RenderWith passes the current suffix, separator and
 * terminator to RendererBase.RenderGroupedValue, together with the context label of the value and
 * any extra arguments.
 */
using System.Globalization;

using log4net;

internal abstract class BaseTemplateRenderer : RendererBase
{
	private string prefix;
	private string suffix;
	private string separator;
	private string terminator;

	public BaseTemplateRenderer(SheetDocumentBuilder context)
		: base(context)
	{
	}

	private static readonly ILog logger = LogManager.GetLogger(typeof(BaseTemplateRenderer));

	public string GetPrefix()
	{
		return prefix;
	}

	public void SetPrefix(string value)
	{
		prefix = value;
	}

	public string GetSuffix()
	{
		return suffix;
	}

	public void SetSuffix(string value)
	{
		suffix = value;
	}

	public string GetSeparator()
	{
		return separator;
	}

	public void SetSeparator(string value)
	{
		separator = value;
	}

	public string GetTerminator()
	{
		return terminator;
	}

	public void SetTerminator(string value)
	{
		terminator = value;
	}

	/// <summary>
	/// The fields are read at call time. A subclass that resets them in ToString just before
	/// calling this method therefore renders with the new values.
	/// </summary>
	public string RenderWith(object value, string formatString, CultureInfo culture, object[] args)
	{
		string result = RenderGroupedValue(formatString, GetSuffix(), GetSeparator(), GetTerminator(), context.GetLabel(value), value, args);
		return result;
	}
}
