/*
 * Declares a font name string and an integer label font size.
 */
using System.Drawing;

namespace BelviVel
{
    public interface IHasFont
    {
        string Font { get; set; }
        int LabelFontSize { get; set; }
    }
}
