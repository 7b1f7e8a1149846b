// Plain stand-in for the Silverlight runtime API: System.Windows.Application and its event arguments.
using System;
using System.IO;
using System.Windows.Resources;

namespace System.Windows
{
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public sealed class StartupEventArgs : EventArgs
    {
        internal StartupEventArgs()
        {
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public UIElement RootVisual { get; set; }

        /// <summary>
        /// Opens a file under the program's folder, matching each part of the relative path
        /// case-insensitively as the packaged application did; null when there is no such file.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            if (uriResource.IsAbsoluteUri)
            {
                throw new ArgumentException("a resource is named by a relative URI", nameof(uriResource));
            }
            string path = AppContext.BaseDirectory;
            foreach (string part in uriResource.OriginalString.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                path = findEntry(path, part);
                if (path == null)
                {
                    return null;
                }
            }
            if (!File.Exists(path))
            {
                return null;
            }
            return new StreamResourceInfo(File.OpenRead(path));
        }

        static string findEntry(string folder, string name)
        {
            string exact = Path.Combine(folder, name);
            if (File.Exists(exact) || Directory.Exists(exact))
            {
                return exact;
            }
            if (!Directory.Exists(folder))
            {
                return null;
            }
            foreach (string entry in Directory.EnumerateFileSystemEntries(folder))
            {
                if (string.Equals(Path.GetFileName(entry), name, StringComparison.OrdinalIgnoreCase))
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>The host's: raises Startup, as the plug-in does once the application is made.</summary>
        public void RaiseStartup()
        {
            Startup?.Invoke(this, new StartupEventArgs());
        }

        /// <summary>
        /// The host's: raises Exit, then ends the run as the plug-in does when the page closes:
        /// nothing more is rendered or dispatched.
        /// </summary>
        public void RaiseExit()
        {
            Exit?.Invoke(this, EventArgs.Empty);
            System.Windows.Media.CompositionTarget.Clear();
            Deployment.Current.Dispatcher.Clear();
        }

        /// <summary>
        /// The host's: hands an exception thrown by the application's code to UnhandledException;
        /// true when a handler marked it handled.
        /// </summary>
        public bool RaiseUnhandledException(Exception ex)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }
}
