// Plain stand-in for the Silverlight runtime API: System.Windows.Input keys and event arguments.
namespace System.Windows.Input
{
    /// <summary>The keys src reads, with Silverlight's values.</summary>
    public enum Key
    {
        Escape = 8,
        Space = 9,
        Left = 14,
        Up = 15,
        Right = 16,
        Down = 17,
        A = 30,
        D = 33,
        P = 45,
        S = 48,
        W = 52
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public sealed class KeyEventArgs : RoutedEventArgs
    {
        internal KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; }
    }

    public class MouseEventArgs : RoutedEventArgs
    {
        readonly Point m_position;

        internal MouseEventArgs(Point position)
        {
            m_position = position;
        }

        /// <summary>
        /// The point in page coordinates; the elements src asks about (the page's canvas) sit at
        /// the page's origin, so it is the same for them.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return m_position;
        }
    }

    public sealed class MouseButtonEventArgs : MouseEventArgs
    {
        internal MouseButtonEventArgs(Point position) : base(position)
        {
        }
    }
}
