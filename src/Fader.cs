/*
 * Fades a full-screen black rectangle at z-index 4 on the canvas. m_opacity measures how visible
 * the scene is, so the rectangle's opacity is its complement. Each update moves m_opacity toward
 * the target by dt.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace StickRun 
{
    class Fader
    {
        Rectangle m_rect;
        double m_opacity;

        double m_target;

        public Fader(GameResource gr)
        {
            m_rect = new Rectangle();
            m_rect.Fill = new SolidColorBrush(Colors.Black);
            m_rect.Width = 800;
            m_rect.Height = 480;
            m_rect.Opacity = 0.0f;

            m_rect.SetValue(Canvas.ZIndexProperty, 4);
            gr.getCanvas().Children.Add(m_rect);
        }

        public void update(float dt)
        {
            if (m_opacity < m_target)
            {
                // Clamped so it never overshoots. At 0.3 with target 0.5 and dt 0.25, it stops at
                // 0.5, which leaves the overlay at opacity 0.5.
                m_opacity += dt;
                if (m_opacity > m_target)
                {
                    m_opacity = m_target;
                }
            }
            if (m_opacity > m_target)
            {
                m_opacity -= dt;
                if (m_opacity < m_target)
                {
                    m_opacity = m_target;
                }
            }
            m_rect.Opacity = 1.0 - m_opacity;
        }

        public void setTarget(double t) { m_target = t; }

        public void set(double o) 
        {
            m_opacity = o;
            m_rect.Opacity = 1.0 - m_opacity;
        }


    }

}
