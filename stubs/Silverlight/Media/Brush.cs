// Plain stand-in for the Silverlight runtime API: the System.Windows.Media brushes.
using System.Collections.ObjectModel;

namespace System.Windows.Media
{
    public enum Stretch
    {
        /// <summary>
        /// Fill is 0 here, 1 in Silverlight.
        /// </summary>
        Fill
    }

    public abstract class Brush : DependencyObject
    {
        public double Opacity { get; set; } = 1.0;
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public abstract class ImageSource : DependencyObject
    {
    }

    public sealed class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
        public Stretch Stretch { get; set; }
    }

    public sealed class GradientStop : DependencyObject
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    public sealed class GradientStopCollection : Collection<GradientStop>
    {
    }

    public sealed class LinearGradientBrush : Brush
    {
        public Point StartPoint { get; set; }
        /// <summary>
        /// Defaults to (0,0), not Silverlight's (1,1).
        /// </summary>
        public Point EndPoint { get; set; }
        public GradientStopCollection GradientStops { get; } = new GradientStopCollection();
    }
}
