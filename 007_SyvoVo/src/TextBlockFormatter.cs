/*
 * Renders a text block through the template named after the text block type, filling in its text,
 * a tab level, the font and the font size. A missing template gives an empty string.
 */
using System;
using System.Globalization;
using BelviVel;
using Antlr4.StringTemplate;

internal sealed class TextBlockFormatter : RendererBase
{
  public TextBlockFormatter(SheetDocumentBuilder builder) : base(builder) { }


  /// <summary>
  /// The argument must be a EldalorDocTextBlock. The nearest ancestor implementing IHasFont overrides
  /// the options font, but the size always comes from the options.
  /// </summary>
  public override string ToString(Object o, string formatString, CultureInfo formatProvider)
  {
    string content = string.Empty;
    EldalorDocTextBlock fdt = (EldalorDocTextBlock)o;

    string eldalorDocFont = context.GetOptionsSource().GetFont();
    string eldalorDocFontSizeInPoint = context.GetOptionsSource().GetFontSizeInPoint();

    IHasFont eldalorParent = GetParentThatHasFont(fdt);
    if (eldalorParent != null)
    {
      // An ancestor's font replaces the options font whatever its value, including null or empty.
      eldalorDocFont = eldalorParent.Font;
    }

    Template t = templateStore.GetTemplateByName("EldalorDocTextBlock");
    if (t != null)
    {
      t.Add("fontContent", fdt.Text);
      t.Add("tabLevels", StringResources.GetString(47996632));
      t.Add("eldalorDocFont", eldalorDocFont);
      t.Add("eldalorDocFontSize", eldalorDocFontSizeInPoint);
      // The invariant culture is used instead of formatProvider, so the rendered text does not
      // depend on the caller's culture.
      content = t.Render(CultureInfo.InvariantCulture);
    }

    return content;

  }

  /// <summary>
  /// Walks Parent links upward, starting at the block's parent rather than the block itself. It
  /// returns the first ancestor that implements IHasFont, or null once the root has been passed.
  /// </summary>
  private IHasFont GetParentThatHasFont(EldalorDocTextBlock eldalorText)
  {
    IHasFont eldalorDocBase = null;
    for (EldalorDocBase objectHierarchyElement = eldalorText.Parent; objectHierarchyElement != null; objectHierarchyElement = objectHierarchyElement.Parent)
    {
      if (objectHierarchyElement is IHasFont)
      {
        eldalorDocBase = objectHierarchyElement as IHasFont;
        break;
      }
    }
    return eldalorDocBase;
  }

}
