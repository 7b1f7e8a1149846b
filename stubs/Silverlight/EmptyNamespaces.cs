// Plain stand-in for the Silverlight runtime API: namespaces that src names only in using lines.
// They hold no public member; a namespace exists in an assembly only through a type, so each has
// one internal placeholder.
namespace System.Windows.Documents
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace System.Windows.Ink
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace System.Windows.Media.Animation
{
    internal static class NamespacePlaceholder
    {
    }
}
