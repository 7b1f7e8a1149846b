// The half of App that Silverlight's XAML build generates from App.xaml, written by hand:
// App.xaml declares no resources, so there is nothing to load.
namespace StickRun
{
    public partial class App
    {
        private void InitializeComponent()
        {
        }
    }
}
