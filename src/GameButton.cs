/*
 * Draws a clickable button as a rectangle with centred text on the game's canvas and turns mouse
 * state into a single click per press. add and remove attach and detach both elements. update,
 * called each frame, recolours the rectangle for idle, hover and pressed states and sets the flag
 * that getClicked returns.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Xna.Framework;

namespace StickRun
{
    class GameButton
    {
        System.Windows.Shapes.Rectangle m_rectBG;
        System.Windows.Controls.TextBlock m_text;
        GameResource m_gameResource;
        Vector2 m_pos;

        bool m_pressed = false;
        bool m_clicked;

        public GameButton(GameResource gr, string text, Vector2 pos)
        {
            m_pos = pos;

            m_rectBG = new System.Windows.Shapes.Rectangle(){
                Fill = new SolidColorBrush(Colors.Gray), 
                Stroke = new SolidColorBrush(Colors.Red), 
                StrokeThickness = 3,
                Width = 200, Height = 32
            };

            m_text = new TextBlock(){
                Text = text,
                Foreground = new SolidColorBrush(Colors.Black),
                TextAlignment = TextAlignment.Center,
                Width = 200,
                FontFamily = new FontFamily("Z_PERISCOPE.ttf#Z_Periscope"),
                FontSize = 12
            };

            TranslateTransform t = new TranslateTransform()
            {
                X = pos.X,
                Y = pos.Y
            };

            m_rectBG.RenderTransform = t;

            // The text is shifted 6 pixels down so it sits inside the 32-pixel-high rectangle.
            TranslateTransform tt = new TranslateTransform()
            {
                X = pos.X,
                Y = pos.Y + 6
            };

            m_text.RenderTransform = tt;

            m_gameResource = gr;
        }

        public void add()
        {
            m_gameResource.getCanvas().Children.Add(m_rectBG);
            m_gameResource.getCanvas().Children.Add(m_text);

            // Z indices 5 and 6 keep the text drawn above its own rectangle.
            m_rectBG.SetValue(Canvas.ZIndexProperty, 5);
            m_text.SetValue(Canvas.ZIndexProperty, 6);
        }

        public void setText(string text)
        {
            m_text.Text = text;
        }


        public void remove()
        {
            m_gameResource.getCanvas().Children.Remove(m_rectBG);
            m_gameResource.getCanvas().Children.Remove(m_text);
        }

        public bool getClicked() { return m_clicked; }

        public void update()
        {
            // Uses the raw screen mouse position, because the button is placed in canvas
            // coordinates rather than world space.
            Vector2 pos = m_gameResource.getPlayerManager().getUnmodifiedMouse();
            bool hover = false;

            // The hit area is 200 by 30 from the button's position, with its edges excluded.
            if (pos.X > m_pos.X && pos.X < m_pos.X + 200 && pos.Y > m_pos.Y && pos.Y < m_pos.Y + 30)
            {
                hover = true;
            }

            // A click lasts for one update: it is cleared here and set only when a press is
            // released while the mouse is still over the button.
            m_clicked = false;

            if (hover)
            {
                m_rectBG.Fill = new SolidColorBrush(Colors.White);

                if (m_gameResource.getPlayerManager().getMouse(0))
                {
                    m_rectBG.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 64, 255, 64));
                    m_pressed = true;
                }
                else if (m_pressed == true)
                {
                    m_clicked = true;
                    m_pressed = false;
                }
            }
            else
            {
                m_rectBG.Fill = new SolidColorBrush(Colors.Gray);
                // Moving off the button cancels a press, so releasing elsewhere does not click.
                m_pressed = false;
            }
        }
    }
}
