// Plain stand-in for the Silverlight runtime API: System.Windows.Controls.TextBlock.
using System.Windows.Media;

namespace System.Windows.Controls
{
    public sealed class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public Brush Foreground { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public FontFamily FontFamily { get; set; }
        /// <summary>
        /// Defaults to 0, not Silverlight's 11.
        /// </summary>
        public double FontSize { get; set; }
    }
}
