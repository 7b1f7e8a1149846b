// Plain stand-in for the Silverlight runtime API: System.Windows.Deployment and its dispatcher.
using System.Windows.Threading;

namespace System.Windows
{
    public sealed class Deployment
    {
        static readonly Deployment s_current = new Deployment();

        public static Deployment Current
        {
            get { return s_current; }
        }

        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }
}
