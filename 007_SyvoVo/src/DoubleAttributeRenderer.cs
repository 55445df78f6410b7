using System;
using System.Globalization;

using Antlr4.StringTemplate;

/// <summary>
/// Writes numbers into sheets with a '.' as decimal separator whatever the machine's culture; a
/// format string is a .NET number format.
/// </summary>
internal sealed class DoubleAttributeRenderer : IAttributeRenderer
{
	public string ToString(object value, string formatString, CultureInfo culture)
	{
		double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
		return string.IsNullOrEmpty(formatString)
			? number.ToString(CultureInfo.InvariantCulture)
			: number.ToString(formatString, CultureInfo.InvariantCulture);
	}
}
