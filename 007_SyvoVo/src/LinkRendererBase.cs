/*
 * Renders a link from a LabelledControl by passing its caption, name and tooltip to
 * RendererBase.RenderAttribute; any other value type throws InvalidCastException at the cast. The
 * nested LabelledControl is a control with no parent that carries those values plus a font and a
 * label size.
 */
using System.Globalization;

using BelviVel;

using log4net;

internal sealed class LinkRendererBase : RendererBase
{
	public LinkRendererBase(SheetDocumentBuilder context)
		: base(context)
	{
	}

	private static readonly ILog logger = LogManager.GetLogger(typeof(LinkRendererBase));

	public override string ToString(object value, string formatString, CultureInfo culture)
	{
		LabelledControl control = (LabelledControl)value;
		string result = RenderAttribute(value, formatString, control.GetCaption(), control.Name, control.GetTooltip());
		return result;
	}

	/// <summary>
	/// Kleine Hilfsklasse, die die Control-Daten verwaltet, die für einen Link benutzt werden.
	/// </summary>
	public sealed class LabelledControl : EldalorDocControl
	{
		private string caption;
		private string tooltip;

		/// <summary>
		/// The base control gets a null parent. Font and label size go through inherited members
		/// before the caption and tooltip are stored here.
		/// </summary>
		public LabelledControl(string id, string caption, string tooltip, string font, int labelFontSize)
			: base(id, (EldalorDocBase)null)
		{
			this.Font = font;
			LabelFontSize = labelFontSize;
			SetCaption(caption);
			SetTooltip(tooltip);
		}

		public string GetCaption()
		{
			return caption;
		}

		public void SetCaption(string value)
		{
			caption = value;
		}

		public string GetTooltip()
		{
			return tooltip;
		}

		public void SetTooltip(string value)
		{
			tooltip = value;
		}
	}
}
