/*
 * Displays the control scheme with a Continue button. The state's name and the next state's name
 * come from the constructor, so the screen leads to whichever state it was built with. Clicking
 * Continue sets the transition to that next state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace StickRun
{
    class StateViewControls : State
    {
        GameResource m_gameResource;
        string m_name;
        string m_next;

        string m_transition;

        GameButton m_continue;

        TextBlock m_controlsText;
        
        public StateViewControls(string name, string next, GameResource gr)
        {
            m_controlsText = new TextBlock();
            m_controlsText.Text =
                "Controls:\r\nA/D - left/right\r\nS - duck\r\nW - change weapon\r\n\r\nMouse - aim\r\nLeft mouse button - fire\r\n\r\nSpace - jump\r\n";
            m_controlsText.Foreground = new SolidColorBrush(Colors.White);
            m_controlsText.TextAlignment = TextAlignment.Center;
            m_controlsText.Width = 780;
            m_controlsText.FontFamily = new System.Windows.Media.FontFamily("Z_PERISCOPE.ttf#Z_Periscope");
            m_controlsText.FontSize = 12;
            m_controlsText.RenderTransform = new TranslateTransform
                                               {X = 20, Y = 100};
            // z-index 5 puts the text above the fader's overlay at 4, so it stays readable while
            // the screen darkens.
            m_controlsText.SetValue(Canvas.ZIndexProperty, 5);


            m_gameResource = gr;
            m_name = name;
            m_next = next;
            m_continue = new GameButton(gr, "Continue", new Microsoft.Xna.Framework.Vector2(300, 400));
        }


        public override void update(double deltaTime)
        {
            m_continue.update();
            if (m_continue.getClicked())
            {
                m_transition = m_next;
            }
        }


        public override string getTransition()
        {
            return m_transition;
        }

        public override string getName()
        {
            return m_name;
        }

        public override void enter()
        {
            m_gameResource.getCanvas().Children.Add(m_controlsText);

            // Target 0.5 fades the black overlay toward half opacity behind the text.
            m_gameResource.getFader().setTarget(0.5f);
            m_gameResource.getCurrentGameInfo().m_running = false;
            // Reset on entry; otherwise a transition left over from an earlier visit would fire
            // immediately.
            m_transition = null;
            m_continue.add();
        }

        public override void exit()
        {
            m_gameResource.getCanvas().Children.Remove(m_controlsText);

            m_continue.remove();
        }

        public override void draw()
        {

        }
    }
}
