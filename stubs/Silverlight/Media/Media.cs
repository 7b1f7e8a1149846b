// Plain stand-in for the Silverlight runtime API: the smaller System.Windows.Media types and the
// per-frame CompositionTarget.Rendering event.
using System.Collections.ObjectModel;

namespace System.Windows.Media
{
    public enum PenLineCap
    {
        Round
    }

    public enum PenLineJoin
    {
        Round
    }

    public enum MediaElementState
    {
        Closed,
        Playing,
        Stopped
    }

    public sealed class FontFamily
    {
        public FontFamily(string familyName)
        {
        }
    }

    public sealed class PointCollection : Collection<Point>
    {
    }

    /// <summary>A source of media samples that a MediaElement plays through SetSource.</summary>
    public abstract class MediaStreamSource
    {
        /// <summary>The resource the samples come from, for the host's list of plays.</summary>
        internal string Name { get; set; }
    }

    public static class CompositionTarget
    {
        public static event EventHandler Rendering;

        /// <summary>The host's: raises Rendering once, for one frame.</summary>
        public static void RaiseRendering()
        {
            Rendering?.Invoke(null, EventArgs.Empty);
        }

        internal static void Clear()
        {
            Rendering = null;
        }
    }
}
