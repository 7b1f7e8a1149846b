// Plain stand-in for the Silverlight runtime API: System.Windows.Resources.StreamResourceInfo.
using System.IO;

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        internal StreamResourceInfo(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; }

        /// <summary>The path, under the program's folder, of the resource file a stream reads.</summary>
        internal static string NameOf(Stream stream)
        {
            FileStream file = stream as FileStream;
            if (file == null)
            {
                return "(stream)";
            }
            return Path.GetRelativePath(AppContext.BaseDirectory, file.Name).Replace('\\', '/');
        }
    }
}
