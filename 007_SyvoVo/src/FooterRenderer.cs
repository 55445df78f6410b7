/*
 * Renders a footer object. ToString parses the colon-separated format string into layout and link
 * flags, picks one of two named templates from those flags, and fills it with trimmed copies of
 * the footer's left, right and center quick links. The flags live in instance fields, so
 * ParseFormat must run before SelectTemplate and RenderFooter. Non-footer values, and calls where
 * no layout flag is set, give an empty string.
 */
using System.Globalization;

using Antlr4.StringTemplate;

using BelviVel;

using log4net;

internal sealed class FooterRenderer : RendererBase
{
	private bool useFirstLayout;
	private bool useSecondLayout;
	private bool replaceLinks;
	private bool hideLinks;
	private string layoutArgument = string.Empty;

	public FooterRenderer(SheetDocumentBuilder context)
		: base(context)
	{
	}

	private static readonly ILog logger = LogManager.GetLogger(typeof(HeaderRenderer));

	public override string ToString(object value, string formatString, CultureInfo culture)
	{
		EldalorDocFooter footer = value as EldalorDocFooter;
		string result = string.Empty;
		if (footer != null)
		{
			ParseFormat(formatString);
			Template template = SelectTemplate();
			if (template != null)
			{
				result = RenderFooter(template, footer);
			}
		}
		return result;
	}

	/// <summary>
	/// Each part is compared with four tokens. A part that matches none becomes the layout
	/// argument, so the last unknown part wins, and a later layout token overrides an earlier one.
	/// The link options and layout argument are reset on each call, but the layout flags keep their
	/// earlier values when the format holds no layout token.
	/// </summary>
	private void ParseFormat(string formatString)
	{
		layoutArgument = string.Empty;
		replaceLinks = false;
		hideLinks = false;
		this.argParts = formatString.Split(':');
		foreach (string part in argParts)
		{
			if (part == StringResources.GetString(47994498))
			{
				useFirstLayout = true;
				useSecondLayout = false;
			}
			else if (part == StringResources.GetString(47995241))
			{
				useFirstLayout = false;
				useSecondLayout = true;
			}
			else if (part == StringResources.GetString(47998009))
			{
				replaceLinks = true;
			}
			else if (part == StringResources.GetString(47997973))
			{
				hideLinks = true;
			}
			else
			{
				layoutArgument = part;
			}
		}
	}

	/// <summary>
	/// Returns null when neither layout flag is set, which ToString treats as nothing to render.
	/// </summary>
	private Template SelectTemplate()
	{
		string templateName = string.Empty;
		Template template = null;
		if (useFirstLayout)
		{
			templateName = StringResources.GetString(47998191);
		}
		else if (useSecondLayout)
		{
			templateName = StringResources.GetString(47998145);
		}
		if (!string.IsNullOrEmpty(templateName))
		{
			template = templateStore.GetTemplateByName(templateName);
		}
		return template;
	}

	private string RenderFooter(Template template, EldalorDocFooter footer)
	{
		EldalorDocQuickLinks left = LimitQuickLinks(footer.LeftQuickLinks);
		EldalorDocQuickLinks right = LimitQuickLinks(footer.RightQuickLinks);
		EldalorDocQuickLinks center = LimitQuickLinks(footer.CenterQuickLinks);
		template.Add(StringResources.GetString(47998173), left);
		template.Add(StringResources.GetString(47998134), right);
		template.Add(StringResources.GetString(47998096), center);
		if (useSecondLayout)
		{
			template.Add(StringResources.GetString(47995209), layoutArgument);
		}
		return template.Render();
	}

	/// <summary>
	/// Copies at most maxSlots quick links into a new list for the same area. Non-link children are
	/// dropped, and hidden links are skipped without using a slot. The loop stops at the first link
	/// met once the limit is reached. Only the Left area uses the left maximum; every other area
	/// uses the right maximum and the right area name. Example: maxSlots 2 and links A, B (hidden),
	/// C, D with hiding on keeps A and C.
	/// </summary>
	private EldalorDocQuickLinks LimitQuickLinks(EldalorDocQuickLinks links)
	{
		EldalorDocQuickLink link;
		int count;
		string area = string.Empty;
		int maxSlots = 0;
		if (links.Area == EldalorDocQuickLinks.QuickLinksArea.Left)
		{
			maxSlots = context.GetOptionsSource().GetSettings().MaxQuicklinkSlotsLeft;
			area = StringResources.GetString(47998820);
		}
		else
		{
			maxSlots = context.GetOptionsSource().GetSettings().MaxQuicklinkSlotsRight;
			area = StringResources.GetString(47998837);
		}
		count = 0;
		EldalorDocQuickLinks result = new EldalorDocQuickLinks(links.Area);
		foreach (EldalorDocBase child in links.Children)
		{
			link = child as EldalorDocQuickLink;
			if (link != null)
			{
				if (count >= maxSlots)
				{
					break;
				}
				if (!hideLinks || link.Type != StringResources.GetString(47998791))
				{
					if (replaceLinks && link.Type == StringResources.GetString(47989490))
					{
						// The replacement link's type is the original type plus a suffix. Its name
						// comes from the context, using the number of links kept so far, so the
						// first kept link gets 0.
						link = new EldalorDocQuickLink(StringResources.GetString(47998804), link.Type + StringResources.GetString(47998758), area);
						context.AssignQuickLinkName(link, count);
					}
					result.Add(link);
					count++;
				}
			}
		}
		return result;
	}
}
