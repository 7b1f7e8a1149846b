// The half of MainPage that Silverlight's XAML build generates from MainPage.xaml, written by hand:
// the page's content is the Canvas named LayoutRoot.
using System.Windows.Controls;

namespace StickRun
{
    public partial class MainPage
    {
        internal Canvas LayoutRoot;

        private void InitializeComponent()
        {
            LayoutRoot = new Canvas();
            Content = LayoutRoot;
        }
    }
}
