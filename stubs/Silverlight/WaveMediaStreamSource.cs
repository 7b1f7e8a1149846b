// Plain stand-in for the WaveMSS library: a MediaStreamSource over a WAV stream. Only the RIFF/WAVE
// header is checked; no sample is read.
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Resources;

namespace WaveMSS
{
    public class WaveMediaStreamSource : MediaStreamSource
    {
        public WaveMediaStreamSource(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            var header = new byte[12];
            int read = 0;
            while (read < header.Length)
            {
                int n = stream.Read(header, read, header.Length - read);
                if (n == 0)
                {
                    break;
                }
                read += n;
            }
            if (read < header.Length || tag(header, 0) != "RIFF" || tag(header, 8) != "WAVE")
            {
                throw new InvalidOperationException("The stream is not a RIFF/WAVE file.");
            }
            Name = StreamResourceInfo.NameOf(stream);
        }

        static string tag(byte[] bytes, int offset)
        {
            return System.Text.Encoding.ASCII.GetString(bytes, offset, 4);
        }
    }
}
