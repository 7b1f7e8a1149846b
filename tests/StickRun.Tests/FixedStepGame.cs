using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace StickRun.Tests
{
    /// <summary>
    /// The game as the program joins it (App, MainPage, its GameResource and states), stepped as
    /// MainPage's Rendering handler steps them, but with a fixed dt instead of the wall clock.
    /// </summary>
    internal sealed class FixedStepGame : IDisposable
    {
        public const double Dt = 1.0 / 60.0;

        public readonly App App = new App();
        public readonly MainPage Page;
        public readonly GameResource Resource;
        readonly StateManager m_states;

        public FixedStepGame()
        {
            App.RaiseStartup();
            Page = (MainPage)App.RootVisual;
            Resource = (GameResource)field(Page, "m_gameResource");
            m_states = (StateManager)field(Page, "m_stateManager");
            step(0.1);
        }

        public void Dispose()
        {
            // What StateUnloadLevel does, so no level is left behind in the game's static lists.
            Resource.getGameObjectManager().clear();
            App.RaiseExit();
        }

        public void step(double seconds)
        {
            for (int n = (int)Math.Round(seconds / Dt); n > 0; n--)
            {
                m_states.update(Dt);
                Resource.update(Dt);
                Deployment.Current.Dispatcher.RunQueued();
            }
        }

        public void click(double x, double y)
        {
            Page.RaiseMouseMove(new Point(x, y));
            Page.RaiseMouseLeftButtonDown(new Point(x, y));
            step(Dt);
            Page.RaiseMouseLeftButtonUp(new Point(x, y));
            step(2 * Dt);
        }

        public void press(Key key)
        {
            Page.RaiseKeyDown(key);
            step(Dt);
            Page.RaiseKeyUp(key);
            step(Dt);
        }

        /// <summary>
        /// Picks a level on the main menu; the first choice of the run also passes the camera
        /// style (view all) and controls screens.
        /// </summary>
        public void startLevel(double buttonY)
        {
            click(400, buttonY);
            if (state() == "camera_style")
            {
                click(600, 315);
                click(400, 415);
            }
            step(0.1);
        }

        public string state()
        {
            return ((State)field(m_states, "m_currentState")).getName();
        }

        public List<ComponentHumanPlayer> players()
        {
            return Resource.getGameObjectManager().getComponentsByComponentName("human_player").ConvertAll(c => (ComponentHumanPlayer)c);
        }

        public ComponentHumanPlayer player(int padIndex)
        {
            return players().Find(p => p.getPadIndex() == padIndex);
        }

        /// <summary>The texts of the TextBlocks on the canvas, in order.</summary>
        public List<string> texts()
        {
            List<string> texts = new List<string>();
            foreach (UIElement element in Page.LayoutRoot.Children)
            {
                if (element is TextBlock)
                {
                    texts.Add(((TextBlock)element).Text);
                }
            }
            return texts;
        }

        /// <summary>A private field of the game's own object, read as the tests need it.</summary>
        internal static object field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
