// Plain stand-in for the Silverlight runtime API: System.Windows.Media.Color and Colors.
namespace System.Windows.Media
{
    /// <summary>
    /// ToString is not overridden here; Silverlight's gives the #AARRGGBB form.
    /// </summary>
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color Black
        {
            get { return Color.FromArgb(255, 0, 0, 0); }
        }

        public static Color Gray
        {
            get { return Color.FromArgb(255, 128, 128, 128); }
        }

        public static Color Red
        {
            get { return Color.FromArgb(255, 255, 0, 0); }
        }

        public static Color White
        {
            get { return Color.FromArgb(255, 255, 255, 255); }
        }
    }
}
