/*
 * Runs normal play: entering marks the game as rendering and running, shows a pause hint and fades
 * the screen in; exiting removes the hint and stops the game running. Once the game reports
 * finished, a timer counts up and getTransition moves to scores after 3 seconds. P or Escape leads
 * to pause only before the finish.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using System.Windows.Media;

namespace StickRun
{
    class StateInGame : State
    {
        public StateInGame(GameResource res)
        {
            m_resource = res;
            TranslateTransform tt = new TranslateTransform() { X=300, Y=32 };

            m_pauseTxt = new TextBlock() { Text = "P - Pause/Options",  RenderTransform = tt,  TextAlignment=TextAlignment.Left, Width=200, Foreground = new SolidColorBrush(Colors.White), FontFamily = new FontFamily("Z_PERISCOPE.ttf#Z_Periscope"), FontSize = 12 };
        }

        public override void draw()
        {
        }

        public override void enter()
        {
            m_resource.getCurrentGameInfo().m_rendering = true;

            m_resource.getCurrentGameInfo().m_running = true;

            m_resource.getCanvas().Children.Add(m_pauseTxt);

            m_pauseTxt.SetValue(Canvas.ZIndexProperty, 2);

            // Reset on every entry, so the finish delay is counted afresh each time.
            m_finishTimer = 0.0f;

            m_resource.getFader().setTarget(1.0);

        }

        public override void exit()
        {
            m_resource.getCanvas().Children.Remove(m_pauseTxt);

            // The rendering flag set on entry is left as it is.
            m_resource.getCurrentGameInfo().m_running = false;

        }

        public override String getTransition()
        {
            if (m_finishTimer > 3.0f)
            {
                return "scores";
            }
            else if (m_resource.getPlayerManager().isDown(Key.P) || m_resource.getPlayerManager().isDown(Key.Escape))
            {
                // A nonzero timer means the game has finished, so pause keys are ignored during
                // the 3-second wait.
                if (m_finishTimer == 0.0f)
                {
                    return "pause";
                }
            }

            return null;
        }

        public override void update(double deltaTime)
        {
            if (m_resource.getCurrentGameInfo().isFinished())
            {
                m_finishTimer += (float)deltaTime;
            }
        }

        public override String getName()
        {
            return "game";
        }

        private GameResource m_resource;

        private float m_finishTimer;

        TextBlock m_pauseTxt;
    }
}
