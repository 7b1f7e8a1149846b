/*
 * Draws filled shapes with a two-color linear gradient on the game resource's canvas.
 * componentInitialise reads the colors, optional alphas (default 255), gradient endpoints and
 * point lists. linkup turns each point list into a closed Polygon whose gradient brush has the
 * same settings, adds the polygons to the canvas and registers for rendering at layer 2. Each
 * render call places the polygons through a transform built from the object's position and the
 * camera, and unregisterAll takes them off the canvas again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using Color = System.Windows.Media.Color;
using Matrix = Microsoft.Xna.Framework.Matrix;

namespace StickRun
{
    class ComponentGradient : GameComponent, IGameRenderable
    {
        ComponentPosition m_position;

        Color m_color1, m_color2;
        bool m_sky;

        Vector2 m_gradientStart, m_gradientEnd;

        List<Polygon> m_polyLines = new List<Polygon>();

        Vector2[][] m_points;

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            byte a1, a2;

            DataNode a = node.getNode("a1");
            a1 = (a != null) ? Convert.ToByte(a.getValue()) : (byte)255;

            a = node.getNode("a2");
            a2 = (a != null) ? Convert.ToByte(a.getValue()) : (byte)255;

            m_color1 = Color.FromArgb(a1, (byte)node.getNode("r1").getValueI(), (byte)node.getNode("g1").getValueI(), (byte)node.getNode("b1").getValueI());
            m_color2 = Color.FromArgb(a2, (byte)node.getNode("r2").getValueI(), (byte)node.getNode("g2").getValueI(), (byte)node.getNode("b2").getValueI());

            // A missing endpoint node defaults to the start (0,0) and end (0,1), a vertical
            // gradient.
            DataNode tempNode = node.getNode("x1");
            float x1 = (tempNode != null) ? tempNode.getValueF() : 0.0f;

            tempNode = node.getNode("y1");
            float y1 = (tempNode != null) ? tempNode.getValueF() : 0.0f;

            tempNode = node.getNode("x2");
            float x2 = (tempNode != null) ? tempNode.getValueF() : 0.0f;

            tempNode = node.getNode("y2");
            float y2 = (tempNode != null) ? tempNode.getValueF() : 1.0f;

            m_gradientStart = new Vector2(x1, y1);
            m_gradientEnd = new Vector2(x2, y2);

            Vector2 diff = m_gradientEnd - m_gradientStart;

            // The given direction is scaled by half around the centre (0.5, 0.5); e.g.
            // (0,0)-(0,1) becomes start (0.5,0.25) and end (0.5,0.75).
            diff /= 2;

            // A LinearGradientBrush uses coordinates relative to the shape's bounding box by
            // default, so these points lie inside the box's 0 to 1 range, e.g. any direction with
            // components up to 1 stays between 0.25 and 0.75.
            m_gradientStart = (new Vector2(0.5f, 0.5f)) - (diff * 0.5f);
            m_gradientEnd = (new Vector2(0.5f, 0.5f)) + (diff * 0.5f);

            m_points = ComponentOutline.loadPoints(node.getNode("points"));

            // m_sky stays false unless a "sky" node is present.
            if (node.getNode("sky") != null)
                m_sky = node.getNode("sky").getValueB();

        }

        /// <summary>
        /// Builds one Polygon from a point list: the first point, then each remaining point in
        /// order, then the first point again to close the outline. It needs at least one point,
        /// because Current is read after the first MoveNext without checking its result.
        /// </summary>
        void renderClosedPath(Vector2[] points)
        {
            Polygon polyLine = null;

            int count = points.Length;

            Vector3[] transformed = new Vector3[count];


            for (int i = 0; i < count; i++)
            {
                // The identity transform keeps the points in the object's local space; placement
                // happens later through RenderTransform in render.
                transformed[i] = Vector3.Transform(new Vector3(points[i], 0), Matrix.Identity);
            }


            var e = ((IEnumerable<Vector3>)transformed).GetEnumerator();

            e.MoveNext();

            float firstX = e.Current.X, firstY = e.Current.Y;

            float lastX = firstX;
            float lastY = firstY;


            LinearGradientBrush gb = new LinearGradientBrush();

            gb.StartPoint = new System.Windows.Point(m_gradientStart.X, m_gradientStart.Y);
            gb.EndPoint = new System.Windows.Point(m_gradientEnd.X, m_gradientEnd.Y);

            // Offsets 0 and 1 span the whole start-to-end line, with m_color1 at the start and
            // m_color2 at the end.
            GradientStop startStop = new GradientStop();
            startStop.Color = m_color1;
            startStop.Offset = 0;

            GradientStop endStop = new GradientStop();
            endStop.Color = m_color2;
            endStop.Offset = 1;

            gb.GradientStops.Add(startStop);
            gb.GradientStops.Add(endStop);

                float nextX, nextY;
                polyLine = new Polygon();

                polyLine.Fill = gb;

                polyLine.Points.Add(new System.Windows.Point(lastX, lastY));

                while (e.MoveNext())
                {
                    nextX = e.Current.X;
                    nextY = e.Current.Y;

                    polyLine.Points.Add(new System.Windows.Point(nextX, nextY));

                    lastX = nextX;
                    lastY = nextY;
                }

                polyLine.Points.Add(new System.Windows.Point(firstX, firstY));
                m_polyLines.Add(polyLine);
                

        }

       

        public override void linkup()
        {
            GameObject rootObject = getRootObject();
            m_position = (ComponentPosition)rootObject.getComponent("position");

            // Layer 2 here matches the layer passed to deregisterRenderable in unregisterAll.
            getGameResource().getRenderScene().registerRenderable(this,2);

            foreach (Vector2[] vs in m_points)
                renderClosedPath(vs);

            foreach (Polygon p in m_polyLines)
            {
                getGameResource().getCanvas().Children.Add(p);
            }
        }

        public override void unregisterAll()
        {
            getGameResource().getRenderScene().deregisterRenderable(this, 2);
            foreach (Polygon p in m_polyLines)
                getGameResource().getCanvas().Children.Remove(p);
        }

        /// <summary>
        /// XNA multiplies row vectors, so the object's own matrix applies first, then translation
        /// to its position, then the camera. Only the X/Y linear part and the X/Y translation carry
        /// over into the 2D canvas matrix; Z is dropped.
        /// </summary>
        public void render(Camera c)
        {
            Matrix transform = m_position.getMatrix() * Matrix.CreateTranslation(m_position.getPosition()) * c.get();

            MatrixTransform mt = new MatrixTransform();
            mt.Matrix = new System.Windows.Media.Matrix { OffsetX = transform.Translation.X, OffsetY = transform.Translation.Y, M11 = transform.M11, M12 = transform.M12, M21 = transform.M21, M22 = transform.M22 };

            foreach (Polygon p in m_polyLines)
            {
                // Every polygon shares this one MatrixTransform instance.
                p.RenderTransform = mt;

                // Sky shapes get z-index 0 and others 1, so non-sky shapes draw above sky shapes
                // on the same canvas.
                if (!m_sky)
                    p.SetValue(Canvas.ZIndexProperty, 1);
                else
                    p.SetValue(Canvas.ZIndexProperty, 0);
            }


        }
        
    }
}
