/*
 * Shows the end-of-round ranking and waits for Continue. enter sorts the human_player components
 * with CompareHumanPlayerScores, fills four text rows from the top four players and adds them
 * above a translucent backdrop; exit removes them again. Clicking Continue requests the
 * unload_to_level_select transition.
 */
namespace StickRun
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Orders players by descending float score. When scores are equal, the lower pad index comes
    /// first.
    /// </summary>
    class CompareHumanPlayerScores : IComparer<GameComponent>
    {
        public int Compare(GameComponent a, GameComponent b)
        {
            ComponentHumanPlayer hpA = (ComponentHumanPlayer)a;
            ComponentHumanPlayer hpB = (ComponentHumanPlayer)b;

            if (hpA.getScore() > hpB.getScore())
            {
                return -1;
            }
            if (hpA.getScore() < hpB.getScore())
            {
                return 1;
            }
            if (hpA.getPadIndex() >= hpB.getPadIndex())
            {
                return 1;
            }
            return -1;
        }

    }

    class StateScoresScreen : State
    {
        string m_transition;

        GameResource m_gameResource;
        GameButton m_continue;

        List<GameComponent> m_compList;
        Rectangle m_backdrop;


        private string[] m_rankStrings = new string[4];
        private TextBlock[] m_textBlocks = new TextBlock[4];
        /// <summary>
        /// Names and colors are indexed by a player's pad index, not by rank.
        /// </summary>
        private string[] m_playerNames = new string[4];
        private Color[] m_playerColors = new Color[4];

        public StateScoresScreen(GameResource gr)
        {
            m_gameResource = gr;
            m_continue = new GameButton(gr, "Continue", new Microsoft.Xna.Framework.Vector2(300, 400));

            m_rankStrings[0] = "1st";
            m_rankStrings[1] = "2nd";
            m_rankStrings[2] = "3rd";
            m_rankStrings[3] = "4th";

            m_playerNames[0] = "Player Red";
            m_playerNames[1] = "CPU Green";
            m_playerNames[2] = "CPU Yellow";
            m_playerNames[3] = "CPU Blue";

            m_playerColors[0] = Color.FromArgb(0xff, 0xff, 0x00, 0x00);
            m_playerColors[1] = Color.FromArgb(0xff, 0x00, 0xff, 0x00);
            m_playerColors[2] = Color.FromArgb(0xff, 0xff, 0xff, 0x00);
            m_playerColors[3] = Color.FromArgb(0xff, 0x00, 0x00, 0xff);

            // The backdrop spans x 300 to 500 and y 100 to 290, behind the four rows laid out at y
            // 120, 152, 184 and 216.
            m_backdrop = new Rectangle();
            TranslateTransform backdropTransform = new TranslateTransform();
            backdropTransform.X = 300;
            backdropTransform.Y = 100;
            m_backdrop.RenderTransform = backdropTransform;
            m_backdrop.Width = 200;
            m_backdrop.Height = 190;
            m_backdrop.Fill = new SolidColorBrush(Colors.Black);
            m_backdrop.Opacity = 0.5f;

            for (int n = 0; n < 4; n++)
            {
                TranslateTransform trans = new TranslateTransform();
                trans.X = 300;
                trans.Y = 120 + 32 * n;

                m_textBlocks[n] = new TextBlock();
                m_textBlocks[n].RenderTransform = trans;
                
                // Replaced with the player's color in enter.
                m_textBlocks[n].Foreground = new SolidColorBrush(Colors.Black);
                m_textBlocks[n].TextAlignment = TextAlignment.Center;
                m_textBlocks[n].Width = 200;
                m_textBlocks[n].FontFamily = new FontFamily("Z_PERISCOPE.ttf#Z_Periscope");
                m_textBlocks[n].FontSize = 12;
            }
        }

        public override void draw()
        {

        }

        public override void enter()
        {
            // Setting visibility to 1 with target 1 makes the black overlay fully transparent at
            // once, with no fade.
            m_gameResource.getFader().set(1.0);
            m_gameResource.getFader().setTarget(1.0);
            m_transition = null;
            m_gameResource.getCurrentGameInfo().m_running = false;
            m_continue.add();

            m_compList = m_gameResource.getGameObjectManager().getComponentsByComponentName("human_player");
            m_compList.Sort(new CompareHumanPlayerScores());

            for (int n = 0; n < 4; n++)
            {
                // This assumes at least four human players. Fewer would make the indexing
                // fail.
                ComponentHumanPlayer hp = (ComponentHumanPlayer)m_compList[n];
                // Example: if pad 2 ranks first with 10 points, row 0 reads "1st: CPU Yellow - 10"
                // in that pad's color.
                m_textBlocks[n].Text = m_rankStrings[n] + ": " + m_playerNames[hp.getPadIndex()] + " - " + hp.getScoreInt();
                m_textBlocks[n].Foreground = new SolidColorBrush(m_playerColors[hp.getPadIndex()]);
                // Rows at z-index 3 sit above the backdrop at 2 and below the fader at 4.
                m_textBlocks[n].SetValue(Canvas.ZIndexProperty, 3);
                m_gameResource.getCanvas().Children.Add(m_textBlocks[n]);

                // win condition
                if (n == 0 && hp.getPadIndex() == 0 && hp.getScoreInt() == 10)
                {
                    // Plays only when the player on pad 0 tops the table with exactly 10 points.
                    m_gameResource.getAudioManager().playMusic("win.mp3");
                }
            }

            m_backdrop.SetValue(Canvas.ZIndexProperty, 2);
            m_gameResource.getCanvas().Children.Add(m_backdrop);
        }

        public override void exit()
        {
            // Removes the same four rows and the backdrop that enter added.
            for (int n = 0; n < 4; n++)
            {
                m_gameResource.getCanvas().Children.Remove(m_textBlocks[n]);
            }
            m_gameResource.getCanvas().Children.Remove(m_backdrop);
            m_continue.remove();
        }

        public override string getName()
        {
            return "scores";
        }

        public override string getTransition()
        {
            return m_transition;
        }


        public override void update(double deltaTime)
        {
            m_continue.update();

            // m_transition stays null until the click, and enter clears it, so entering the screen
            // again does not leave it at once.
            if (m_continue.getClicked())
            {
                m_transition = "unload_to_level_select";
            }
        }



    }
}
