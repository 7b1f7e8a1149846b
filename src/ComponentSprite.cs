/*
 * Shows a textured rectangle on the UI canvas that follows a position component through the
 * camera. Initialisation loads the texture from an application resource and sizes the rectangle.
 * linkup finds the position and color components, registers for rendering on m_layer and adds the
 * rectangle to the canvas; unregisterAll undoes both. Each render rebuilds the rectangle's
 * transform from the position and camera matrices.
 */
namespace StickRun
{
    using Microsoft.Xna.Framework;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using System.Windows;

    class ComponentSprite : GameComponent, IGameRenderable
    {
        System.Windows.Shapes.Rectangle m_texture;
        ComponentPosition m_position;

        int m_layer;

        bool m_useColor;
        ComponentColor m_compCol;

        int m_posIndex;
        bool m_enabled;

        /// <summary>
        /// sx and sy act as half-extents: the rectangle is twice as wide and tall. For example, sx
        /// 16 gives a width of 32.
        /// </summary>
        Vector3 m_size;

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            m_enabled = true;
            m_size = new Vector3(node.getVector("sx", "sy"), 1.0f);
            string texName = node.getNode("texture").getValue();
                        

            BitmapImage bitmap = new BitmapImage();
            System.Windows.Resources.StreamResourceInfo info = System.Windows.Application.GetResourceStream(new System.Uri(texName,System.UriKind.Relative));
            bitmap.SetSource(info.Stream);
            info.Stream.Close();

            var brush = new ImageBrush { ImageSource = bitmap, Stretch = Stretch.Fill };

            m_texture = new System.Windows.Shapes.Rectangle();


            m_texture.Width = m_size.X * 2.0f;
            m_texture.Height = m_size.Y * 2.0f;
            m_texture.Fill = brush;

            // RenderTransformOrigin is relative to the element's size, so the centre is 0.5, 0.5.
            m_texture.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);

        }
        public void setSprite(string filename)
        {

        }

        public override void unregisterAll()
        {
            getGameResource().getRenderScene().deregisterRenderable(this, m_layer);
            getGameResource().getCanvas().Children.Remove(m_texture);
        }

        public override void linkup()
        {
            // m_posIndex picks which of the root object's position components this sprite follows.
            m_position = (ComponentPosition)getRootObject().getComponent("position", m_posIndex);
            m_compCol = (ComponentColor)getRootObject().getComponent("color");
            getGameResource().getRenderScene().registerRenderable(this, m_layer);

            getGameResource().getCanvas().Children.Add(m_texture);
        }



        public void render(Camera c)
        {

            // Disabling only freezes the transform. The rectangle stays on the canvas at its last
            // placement.
            if (!m_enabled)
            {
                return;
            }

            // Position matrix, then translation, then camera, in XNA's row-vector order. Only the
            // 2D affine parts are copied below.
            Microsoft.Xna.Framework.Matrix m = m_position.getMatrix() * Microsoft.Xna.Framework.Matrix.CreateTranslation(m_position.getPosition()) * c.get() ;
            MatrixTransform m2d = new MatrixTransform();
            System.Windows.Media.Matrix m2dmatrix = new System.Windows.Media.Matrix();
            
            // Translation holds M41, M42 and M43. The Z offset is dropped here, along with every
            // other Z term.
            m2dmatrix.OffsetX = m.Translation.X;
            m2dmatrix.OffsetY = m.Translation.Y;
            m2dmatrix.M11 = m.M11;
            m2dmatrix.M12 = m.M12;
            m2dmatrix.M21 = m.M21;
            m2dmatrix.M22 = m.M22;

            m2d.Matrix = m2dmatrix;

            m_texture.RenderTransform = m2d;
        }

        /// <summary>
        /// Moves the render registration from one layer to another. The canvas element itself is
        /// not touched.
        /// </summary>
        public void setLayer(int layer)
        {
            if (layer == m_layer) return;

            getGameResource().getRenderScene().deregisterRenderable(this, m_layer);

            m_layer = layer;

            getGameResource().getRenderScene().registerRenderable(this, m_layer);
        }

        public void setEnabled(bool enabled) { m_enabled = enabled; }

    }
}
