// The plug-in's part: makes the App and starts it, paces frames at about 60 a second of real time,
// runs the dispatcher's queue, hands errors thrown by the game to Application.UnhandledException and
// delivers input to the root visual.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace StickRun.Host
{
    public sealed class GameHost
    {
        static readonly TimeSpan s_frameTime = TimeSpan.FromSeconds(1.0 / 60.0);

        readonly TextWriter m_output;
        readonly Stopwatch m_clock = Stopwatch.StartNew();
        TimeSpan m_nextFrame;
        App m_app;
        Point m_mouse;

        public GameHost(TextWriter output)
        {
            m_output = output;
        }

        /// <summary>Makes the App and raises Startup; App makes MainPage its root visual.</summary>
        public void Start()
        {
            m_app = new App();
            guard(m_app.RaiseStartup);
            guard(Deployment.Current.Dispatcher.RunQueued);
        }

        /// <summary>Raises Exit; the stand-in then renders and dispatches nothing more.</summary>
        public void Stop()
        {
            m_app.RaiseExit();
        }

        /// <summary>One frame, at most 60 a second: Rendering, then what is queued on the dispatcher.</summary>
        public void Frame()
        {
            TimeSpan now = m_clock.Elapsed;
            if (m_nextFrame > now)
            {
                Thread.Sleep(m_nextFrame - now);
            }
            else
            {
                m_nextFrame = now;
            }
            m_nextFrame += s_frameTime;
            guard(CompositionTarget.RaiseRendering);
            guard(Deployment.Current.Dispatcher.RunQueued);
        }

        /// <summary>Runs one command line (see README.md's table); a bad line is reported on standard error.</summary>
        public void Execute(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            UIElement root = m_app.RootVisual;
            Key key;
            switch (words[0])
            {
                case "wait" when words.Length == 2:
                    for (int n = (int)Math.Round(number(words[1]) * 60.0); n > 0; n--)
                    {
                        Frame();
                    }
                    return;
                case "move" when words.Length == 3:
                    m_mouse = new Point(number(words[1]), number(words[2]));
                    guard(() => root.RaiseMouseMove(m_mouse));
                    return;
                case "down" when words.Length == 1:
                    guard(() => root.RaiseMouseLeftButtonDown(m_mouse));
                    return;
                case "up" when words.Length == 1:
                    guard(() => root.RaiseMouseLeftButtonUp(m_mouse));
                    return;
                case "click" when words.Length == 3:
                    Execute("move " + words[1] + " " + words[2]);
                    Execute("down");
                    Frame();
                    Execute("up");
                    Frame();
                    return;
                case "key" when words.Length == 3 && parseKey(words[1], out key) && words[2] == "down":
                    guard(() => root.RaiseKeyDown(key));
                    return;
                case "key" when words.Length == 3 && parseKey(words[1], out key) && words[2] == "up":
                    guard(() => root.RaiseKeyUp(key));
                    return;
                case "press" when words.Length == 2 && parseKey(words[1], out key):
                    guard(() => root.RaiseKeyDown(key));
                    Frame();
                    guard(() => root.RaiseKeyUp(key));
                    Frame();
                    return;
                case "screen" when words.Length == 1:
                    ScreenReport.Write(m_output, root);
                    return;
            }
            Console.Error.WriteLine("host: cannot read the line: " + line);
        }

        /// <summary>
        /// Runs the game's code; what it throws goes to Application.UnhandledException, and an
        /// error no handler marks handled ends the program, as it stops the plug-in.
        /// </summary>
        void guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                if (!m_app.RaiseUnhandledException(ex))
                {
                    throw;
                }
            }
        }

        static double number(string word)
        {
            return double.Parse(word, CultureInfo.InvariantCulture);
        }

        static bool parseKey(string name, out Key key)
        {
            return Enum.TryParse(name, false, out key) && Enum.IsDefined(key);
        }
    }
}
