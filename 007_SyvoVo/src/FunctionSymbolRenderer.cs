/*
 * Renders a function entry. ToString swaps the function's symbol for a placeholder-expanded,
 * XML-escaped copy and calls RenderWith with two extra arguments. The overridden template hooks
 * then append extra slot markup, chosen by the inherited mode and index fields.
 */
using System.Globalization;

using Antlr4.StringTemplate;

using BelviVel;

using log4net;

internal sealed class FunctionSymbolRenderer : BaseTemplateRenderer
{
	public FunctionSymbolRenderer(SheetDocumentBuilder context)
		: base(context)
	{
		SetPrefix(StringResources.GetString(47998776));
		SetSuffix(StringResources.GetString(47998742));
		SetSeparator(StringResources.GetString(47998742));
		SetTerminator(StringResources.GetString(47998742));
	}

	private static readonly ILog logger = LogManager.GetLogger(typeof(FunctionSymbolRenderer));

	public override string ToString(object value, string formatString, CultureInfo culture)
	{
		EldalorDocFunction function = (EldalorDocFunction)value;
		string originalSymbol = function.Symbol;
		// Null or empty symbols are left untouched, which also keeps ApplyPlaceholder from reading
		// Length on null.
		if (!string.IsNullOrEmpty(function.Symbol))
		{
			// Writes the escaped symbol into the function object for this render only; the
			// original symbol is restored afterwards.
			function.Symbol = RendererBase.EscapeXml(PlaceholderReplacer.ApplyPlaceholder(templateStore, function.Symbol));
		}
		try
		{
			object[] args = new object[2];
			args[0] = StringResources.GetString(47995391);
			args[1] = context.GetSheetName(value);
			return RenderWith(value, formatString, culture, args);
		}
		finally
		{
			function.Symbol = originalSymbol;
		}
	}

	/// <summary>
	/// Renders the named template with the first format part, then appends renders whose names are
	/// a resource prefix plus a slot number. With mode 1 and index 0 it adds slots 0 and 1; with
	/// mode 2 and index 1 it adds slot 0; other pairs add nothing.
	/// </summary>
	protected override string RenderWithTemplate(string name, string formatString, bool flag)
	{
		string result = RenderSingle(name, argParts[0]);
		if (mode == 1 && index == 0)
		{
			result = result + RenderSingle(StringResources.GetString(47991449) + 0, argParts[0]) + RenderSingle(StringResources.GetString(47991449) + 1, argParts[0]);
		}
		else if (mode == 2 && index == 1)
		{
			result += RenderSingle(StringResources.GetString(47991449) + 0, argParts[0]);
		}
		return result;
	}

	/// <summary>
	/// Renders the attribute list through a fixed template, then appends RenderSlot output. Mode 0
	/// with index 0 adds slots 0, 1 and 2; mode 1 with index 0 adds slots 0 and 1; mode 2 with
	/// index 1 adds slot 0. A missing template is reported to the store and yields an empty string.
	/// </summary>
	protected override string RenderGroupedTemplate(string name, string formatString, bool flag, string suffix, string separator, string terminator, bool withAttributes, string label, params object[] args)
	{
		Template template = templateStore.GetTemplateByName(StringResources.GetString(47998742));
		string result = string.Empty;
		if (template != null)
		{
			result = RenderAttributeList(name, formatString, withAttributes, template, args);
			if (mode == 0 && index == 0)
			{
				result = result + RenderSlot(0) + RenderSlot(1) + RenderSlot(2);
			}
			else if (mode == 1 && index == 0)
			{
				result = result + RenderSlot(0) + RenderSlot(1);
			}
			else if (mode == 2 && index == 1)
			{
				result += RenderSlot(0);
			}
		}
		else
		{
			templateStore.ReportMissingTemplate(StringResources.GetString(47998742));
		}
		return result;
	}

	/// <summary>
	/// Fills one attribute with the resource prefix followed by the slot number, so slot 2 appends
	/// "2". A missing template returns an empty string without being reported.
	/// </summary>
	private string RenderSlot(int slot)
	{
		Template template = templateStore.GetTemplateByName(StringResources.GetString(47998961));
		string result = string.Empty;
		if (template != null)
		{
			template.Add(StringResources.GetString(47988738), StringResources.GetString(47991449) + slot);
			result = template.Render();
		}
		return result;
	}
}
