// Plain stand-in for the Silverlight runtime API: System.Windows.Media transforms and Matrix.
namespace System.Windows.Media
{
    public struct Matrix
    {
        public double M11 { get; set; }
        public double M12 { get; set; }
        public double M21 { get; set; }
        public double M22 { get; set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
    }

    public abstract class Transform : DependencyObject
    {
    }

    public sealed class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public sealed class MatrixTransform : Transform
    {
        /// <summary>
        /// Starts all zero here; Silverlight's default is the identity matrix.
        /// </summary>
        public Matrix Matrix { get; set; }
    }
}
