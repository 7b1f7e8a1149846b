// Plain stand-in for the Silverlight runtime API: System.Windows.UIElement and FrameworkElement,
// with the input events the host raises.
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public enum TextAlignment
    {
        Center,
        Left,
        Right
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public abstract class UIElement : DependencyObject
    {
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event MouseEventHandler MouseMove;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;

        public Transform RenderTransform { get; set; }
        public Point RenderTransformOrigin { get; set; }
        public double Opacity { get; set; } = 1.0;
        public Visibility Visibility { get; set; } = Visibility.Visible;

        /// <summary>The panel whose Children hold this element, or null.</summary>
        internal UIElement ParentElement { get; set; }

        /// <summary>The host's: a key went down while the page had focus.</summary>
        public void RaiseKeyDown(Key key)
        {
            KeyDown?.Invoke(this, new KeyEventArgs(key));
        }

        /// <summary>The host's: a key went up.</summary>
        public void RaiseKeyUp(Key key)
        {
            KeyUp?.Invoke(this, new KeyEventArgs(key));
        }

        /// <summary>The host's: the mouse moved to a point of the page.</summary>
        public void RaiseMouseMove(Point position)
        {
            MouseMove?.Invoke(this, new MouseEventArgs(position));
        }

        /// <summary>The host's: the left button went down at a point of the page.</summary>
        public void RaiseMouseLeftButtonDown(Point position)
        {
            MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs(position));
        }

        /// <summary>The host's: the left button went up at a point of the page.</summary>
        public void RaiseMouseLeftButtonUp(Point position)
        {
            MouseLeftButtonUp?.Invoke(this, new MouseButtonEventArgs(position));
        }
    }

    public abstract class FrameworkElement : UIElement
    {
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
    }
}
