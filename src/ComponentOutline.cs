/*
 * Draws a game object's outline as one or more closed polygons on the shared canvas. loadPoints
 * reads point lists from a data file named by the component's node, and componentInitialise stores
 * them. linkup turns each list into a stroked Polygon in the object's color and adds it to the
 * canvas. render then repositions all of them every frame from the object's position component and
 * the camera, and unregisterAll removes them from the scene and canvas.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;


namespace StickRun {
    class ComponentOutline : GameComponent, IGameRenderable {
        private ComponentColor m_colorComp;
        private ComponentPosition m_position;
        private Vector2[][] m_points;
        private List<Polygon> m_polyLines = new List<Polygon>();

        /// <summary>
        /// Fills points[j] with one polygon's vertices. Child nodes are counted, and the offsetx
        /// and offsety entries are subtracted when present: five children including offsetx give
        /// four points, each shifted by that x offset. Points are read by index from 0, so they are
        /// expected to come before the offset entries.
        /// </summary>
        private static void addPoly(DataNode data, Vector2[][] points, int j)
        {
            int npoints = data.getNodeCount();
            DataNode offsetx = data.getNode("offsetx");
            float offx = (offsetx != null) ? offsetx.getValueF() : 0;
            DataNode offsety = data.getNode("offsety");
            float offy = (offsety != null) ? offsety.getValueF() : 0;
            if (offsetx != null) {
                npoints--;
            }
            if (offsety != null) {
                npoints--;
            }
            //get points
            Vector2[] p = points[j] = new Vector2[npoints];
            for (int i = 0; i < npoints; i++)
            {
                DataNode point = data.getNode(i);
                p[i] = new Vector2(point.getNode("x").getValueF() + offx, point.getNode("y").getValueF() + offy);
            }
        }

        public static Vector2[][] loadPoints(DataNode p)
        {
            DataNode outline = DataNodeResource.getDataNode("Data/" + p.getValue());
            Vector2[][] points;
            // Only the first child's name decides the layout. If it is poly, every child is
            // treated as a polygon; otherwise the whole file is read as a single polygon.
            if (outline.getNode(0).getName() == "poly") {
                int npolys = outline.getNodeCount();
                points = new Vector2[npolys][];
                //get polygons
                for (int j = 0; j < npolys; j++) {
                    addPoly(outline.getNode(j), points, j);
                }
            } else {
                points = new Vector2[1][];
                addPoly(outline, points, 0);
            }
            return points;
        }

        /// <summary>
        /// Builds a Polygon from the points and stores it in m_polyLines without placing it on the
        /// canvas; linkup does that afterwards. Expects at least one point.
        /// </summary>
        private void renderClosedPath(Vector2[] points, Color color) {
            int npoints = points.Length;
            Vector3[] p = new Vector3[npoints];
            //transform points
            for (int i = 0; i < npoints; i++)
            {
                // Multiplying by the identity leaves the coordinates unchanged; this step only
                // lifts each point to a Vector3 with Z set to 0.
                p[i] = Vector3.Transform(new Vector3(points[i], 0), Microsoft.Xna.Framework.Matrix.Identity);
            }
            //get render points
            IEnumerator<Vector3> it = ((IEnumerable<Vector3>)p).GetEnumerator();
            it.MoveNext();
            float first_xx = it.Current.X;
            float first_yy = it.Current.Y;

            float last_xx = first_xx;
            float last_yy = first_yy;

            Polygon p_polyLine = new Polygon();
            p_polyLine.Stroke = new SolidColorBrush(color);
            // The thickness is in model units, because the render transform applied later scales
            // the stroke along with the shape.
            p_polyLine.StrokeThickness = 0.6;
            p_polyLine.StrokeStartLineCap = PenLineCap.Round;
            p_polyLine.StrokeLineJoin = PenLineJoin.Round;
            p_polyLine.Points.Add(new Point(last_xx, last_yy));
            while (it.MoveNext())
            {
                float new_xx = it.Current.X;
                float new_yy = it.Current.Y;
                p_polyLine.Points.Add(new Point(new_xx, new_yy));
                last_xx = new_xx;
                last_yy = new_yy;
            }
            // The first point is appended again after the rest, so the stored point list ends
            // where it started.
            p_polyLine.Points.Add(new Point(first_xx, first_yy)); 
          
            m_polyLines.Add(p_polyLine);
        }
        //--------------------------------------------------------------
        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            // The points must be loaded here, before linkup builds the polygons from them.
            m_points = loadPoints(node.getNode("points"));
            
            
        }
        //--------------------------------------------------------------
        public override void linkup()
        {
            GameObject gameObj = this.getRootObject();
            m_position = (ComponentPosition)gameObj.getComponent("position");
            //register for rendering in the render scene
            getGameResource().getRenderScene().registerRenderable(this, 2);
            // The color is read once here and copied into a new brush for each polygon.
            m_colorComp = (ComponentColor)getRootObject().getComponent("color");
            foreach (Vector2[] points in m_points)
            {
                renderClosedPath(points, m_colorComp.getColor());
            }
            foreach (Polygon polygon in m_polyLines)
            {
                getGameResource().getCanvas().Children.Add(polygon);
            }
        }

        public override void unregisterAll() {
            // The value 2 matches the one used to register in linkup.
            getGameResource().getRenderScene().deregisterRenderable(this, 2);
            foreach (Polygon polygon in m_polyLines) {
                getGameResource().getCanvas().Children.Remove(polygon);
            }
        }

        public void render(Camera c)
        {
            MatrixTransform m = new MatrixTransform();
            // XNA uses row vectors, so the object's own matrix applies first, then the translation
            // to its position, then the camera transform.
            Microsoft.Xna.Framework.Matrix m2 = (m_position.getMatrix()) * Microsoft.Xna.Framework.Matrix.CreateTranslation(m_position.getPosition()) * c.get();
            // Only the 2D part is copied, meaning the upper-left 2x2 block plus the X and Y
            // translation; all Z terms are dropped.
            m.Matrix = new System.Windows.Media.Matrix() { OffsetX = m2.Translation.X, OffsetY = m2.Translation.Y, M11 = m2.M11, M12 = m2.M12, M21 = m2.M21, M22 = m2.M22 };
            foreach (Polygon polygon in m_polyLines)
            {
                // All polygons share the single transform object built for this frame.
                polygon.RenderTransform = m;
            }
        }

    }
}
