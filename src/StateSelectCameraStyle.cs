/*
 * Asks the player to choose between the player focus and view all camera modes. enter adds both
 * buttons and the description. update stores the choice in m_cameraStyle on the current game info,
 * true for player focus and false for view all, then requests view_controls. exit removes the UI.
 */
namespace StickRun
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;



    class StateSelectCameraStyle : State
    {
        string m_transition;

        TextBlock m_description;
        GameResource m_gameResource;

        GameButton m_zoom;
        GameButton m_far;

        /// <summary>
        /// Static, so every instance shares it. exit sets it, which records that this screen has
        /// been left at least once.
        /// </summary>
        public static bool s_set = false;

        public StateSelectCameraStyle(GameResource gr)
        {
            m_gameResource = gr;
            m_description = new TextBlock();

            m_description.Text = "Stick Arena has two camera modes to choose from,\r\nYou can change mode at any time in the pause menu/options screen.\r\nPlease choose a camera style:";
            m_description.Foreground = new SolidColorBrush(Colors.White);
            m_description.TextAlignment = TextAlignment.Center;
            m_description.Width = 800;
            m_description.FontFamily = new System.Windows.Media.FontFamily("Z_PERISCOPE.ttf#Z_Periscope");
            m_description.FontSize = 12;
            m_description.RenderTransform = new TranslateTransform { X = 0, Y = 100 };

            m_zoom = new GameButton(gr, "player focus", new Microsoft.Xna.Framework.Vector2(100, 300));
            m_far = new GameButton(gr, "view all", new Microsoft.Xna.Framework.Vector2(500, 300));
        }

        public override void draw()
        {
        }

        public override void enter()
        {
            m_zoom.add();
            m_far.add();
            m_gameResource.getCanvas().Children.Add(m_description);

            // Cleared on each entry, so a choice from an earlier visit does not trigger an
            // immediate transition.
            m_transition = null;
        }

        public override void exit()
        {
            m_zoom.remove();
            m_far.remove();
            m_gameResource.getCanvas().Children.Remove(m_description);
            s_set = true;
        }


        public override string getName()
        {
            return "camera_style";
        }

        public override string getTransition()
        {
            return m_transition;
        }

        public override void update(double deltaTime)
        {
            m_zoom.update();
            m_far.update();
            

            if(m_zoom.getClicked())
            {
                m_gameResource.getCurrentGameInfo().m_cameraStyle = true;
                m_transition = "view_controls";
            }

            // Checked after m_zoom, so if both buttons report clicks in one update, view all wins.
            if(m_far.getClicked())
            {
                m_gameResource.getCurrentGameInfo().m_cameraStyle = false;
                m_transition = "view_controls";
            }
        }
    }
}
