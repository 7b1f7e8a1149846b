/*
 * Places a static image on the canvas at a fixed position and size, loaded from an application
 * resource. The constructor builds the rectangle once. add and remove attach it to the canvas and
 * detach it, and setZ changes its stacking order.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace StickRun
{
    class Sprite
    {
        Rectangle m_rect;
        GameResource m_gameResource;

        public Sprite(double x, double y, string texture, int w, int h, GameResource gr)
        {
            m_gameResource = gr;


            BitmapImage bitmap = new BitmapImage();
            System.Windows.Resources.StreamResourceInfo info = System.Windows.Application.GetResourceStream(new Uri(texture, UriKind.Relative));
            bitmap.SetSource(info.Stream);
            info.Stream.Close();

            var brush = new ImageBrush { ImageSource = bitmap, Stretch = Stretch.Fill };

            m_rect = new Rectangle();


            m_rect.Width = w;
            m_rect.Height = h;
            m_rect.Fill = brush;


            TranslateTransform transRect = new TranslateTransform();
            transRect.X = x;
            transRect.Y = y;
            m_rect.RenderTransform = transRect;

        }

        public void add() { m_gameResource.getCanvas().Children.Add(m_rect); }
        public void remove() { m_gameResource.getCanvas().Children.Remove(m_rect); }
        /// <summary>
        /// Fades the image brush rather than the rectangle, so the element's own opacity stays
        /// unchanged.
        /// </summary>
        public void setOpacity(double op) { ((ImageBrush)m_rect.Fill).Opacity = op; }
        public void setZ(int z) { m_rect.SetValue(Canvas.ZIndexProperty, z); }

    }
}
