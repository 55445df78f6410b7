/*
 * Replaces a fixed placeholder in text with markup rendered by the given generator. Text under 25
 * characters is returned unchanged.
 */
using log4net;

internal sealed class PlaceholderReplacer
{
	public PlaceholderReplacer()
	{
	}

	private static readonly ILog logger = LogManager.GetLogger(typeof(PlaceholderReplacer));

	private static readonly string placeholder = StringResources.GetString(47992613);

	/// <summary>
	/// A null text throws on Length. If the generator renders an empty string, the text is returned
	/// as it was.
	/// </summary>
	public static string ApplyPlaceholder(SheetGenerator generator, string text)
	{
		string result = text;
		if (text.Length >= 25)
		{
			string replacement = generator.RenderText(StringResources.GetString(47992581));
			if (!string.IsNullOrEmpty(replacement))
			{
				result = result.Replace(placeholder, replacement);
			}
		}
		return result;
	}
}
