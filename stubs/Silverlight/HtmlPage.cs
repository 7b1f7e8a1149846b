// Plain stand-in for the Silverlight runtime API: System.Windows.Browser.HtmlPage. There is no
// browser: a navigation is printed to standard output, a script to standard error.
namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public sealed class HtmlWindow
    {
        internal HtmlWindow()
        {
        }

        /// <summary>The host's: the page the browser was last sent to, or null.</summary>
        public Uri NavigatedTo { get; private set; }

        public void Navigate(Uri navigateToUri, string target)
        {
            NavigatedTo = navigateToUri;
            Console.Out.WriteLine("navigate: " + navigateToUri.OriginalString);
        }

        public object Eval(string code)
        {
            Console.Error.WriteLine(code);
            return null;
        }
    }
}
