// Plain stand-in for the Silverlight runtime API: System.Windows.Media.Imaging.BitmapImage. Nothing
// is decoded; the image keeps the name of the resource it was given.
using System.IO;
using System.Windows.Resources;

namespace System.Windows.Media.Imaging
{
    public sealed class BitmapImage : ImageSource
    {
        /// <summary>The host's: the resource the image was set from, or null.</summary>
        public string SourceName { get; private set; }

        public void SetSource(Stream streamSource)
        {
            if (streamSource == null)
            {
                throw new ArgumentNullException(nameof(streamSource));
            }
            SourceName = StreamResourceInfo.NameOf(streamSource);
        }
    }
}
