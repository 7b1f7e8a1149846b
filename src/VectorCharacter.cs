/*
 * Builds a stick figure from a data node. Its "part" children become AnimateShape objects keyed by
 * name, and its "join" children link a named vertex on one part to a named vertex on another. The
 * other methods take an Animator that holds each part's frame and state: renderWithAnimator adds
 * shapes and one line per join to a canvas, renderJoints positions those lines,
 * unrenderWithAnimator removes them, breakWithAnimator turns parts and joins into particles, and
 * getCorner gives a bounding box.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Media;

using Matrix = Microsoft.Xna.Framework.Matrix;

namespace StickRun
{
    /// <summary>
    /// One link between two parts. It keeps each part's name for Animator lookups, each part's
    /// resolved shape for point queries, and the vertex name used on each part.
    /// </summary>
    class Join
    {
        public AnimateShape m_shape1;
        public string m_shape1Name;
        public AnimateShape m_shape2;
        public string m_shape2Name;

        public string m_vert1;
        public string m_vert2;
    }

    class VectorCharacter
    {
        public enum Corners
        {
            MinCorner,
            MaxCorner
        }

        GameResource m_resource;
        /// <summary>
        /// Keyed by the part's "name" value; a repeated name replaces the earlier part.
        /// </summary>
        Dictionary<string, AnimateShape> m_shapes = new Dictionary<string, AnimateShape>();
        List<Join> m_joins = new List<Join>();

        public VectorCharacter(GameResource resource, DataNode node)
        {
            m_resource = resource;

            int count = node.getNodeCount();
            for (int i = 0; i < count; i++)
            {
                DataNode childNode = node.getNode(i);

                // Children are read in order, so each join must come after both parts it names; an
                // unknown part name makes the dictionary indexer throw KeyNotFoundException.
                // Children with other names are ignored.
                if (childNode.getName() == "part")
                {   
                    AnimateShape shape = new AnimateShape(m_resource, childNode);
                    m_shapes[childNode.getNode("name").getValue()] = shape;
                }

                if (childNode.getName() == "join")
                {
                    Join join = new Join();

                    join.m_shape1Name = childNode.getNode("part1").getValue();
                    join.m_shape1 = m_shapes[join.m_shape1Name];

                    join.m_shape2Name = childNode.getNode("part2").getValue();
                    join.m_shape2 = m_shapes[join.m_shape2Name];

                    join.m_vert1 = childNode.getNode("vert1").getValue();
                    join.m_vert2 = childNode.getNode("vert2").getValue();

                    m_joins.Add(join);
                }
            }
        }

        public AnimateShape getShape(string key)
        {
            return m_shapes[key];
        }

        /// <summary>
        /// For each axis, takes the smallest or largest coordinate over all parts, seeded from the
        /// first part. For example, the min of (1,5,0) and (3,2,0) is (1,2,0), which need not be a
        /// corner of any single part. With no parts it returns Vector3.Zero.
        /// </summary>
        public Vector3 getCorner(Corners whichCorner)
        {
            Vector3 cornerBest = Vector3.Zero;

            int count = 0;

            foreach (AnimateShape shape in m_shapes.Values)
            {
                Vector3 cornerShape = shape.getCorner(whichCorner);

                if (count == 0)
                {
                    cornerBest = cornerShape;
                }

                count++;

                if (whichCorner == Corners.MinCorner)
                {
                    if (cornerShape.X < cornerBest.X)
                    {
                        cornerBest.X = cornerShape.X;
                    }

                    if (cornerShape.Y < cornerBest.Y)
                    {
                        cornerBest.Y = cornerShape.Y;
                    }

                    if (cornerShape.Z < cornerBest.Z)
                    {
                        cornerBest.Z = cornerShape.Z;
                    }
                }
                else
                {
                    if (cornerShape.X > cornerBest.X)
                    {
                        cornerBest.X = cornerShape.X;
                    }

                    if (cornerShape.Y > cornerBest.Y)
                    {
                        cornerBest.Y = cornerShape.Y;
                    }

                    if (cornerShape.Z > cornerBest.Z)
                    {
                        cornerBest.Z = cornerShape.Z;
                    }
                }
            }

            return cornerBest;
        }

        public void breakWithAnimator(Matrix transform, Animator animator, Vector3 maxVel, float maxAngularVel, ComponentParticleManager cpm, System.Windows.Media.Color color)
        {
            foreach (string key in m_shapes.Keys)
            {
                Frame f = animator.getCurrentState(key).m_currentFrame;

                // A part breaks only when both its frame and its animation state are enabled.
                if (f.isEnabled() == true && animator.getCurrentState(key).m_enabled == true)
                {
                    // Rotates by the frame's Z rotation in degrees, then translates. XNA products
                    // apply left to right, so the frame, the part transform and then the given
                    // transform are applied in turn.
                    Matrix mat = Matrix.CreateRotationZ(MathHelper.ToRadians(f.getRotation().Z)) * Matrix.CreateTranslation(f.getPosition());

                    AnimateShape shape = m_shapes[key];

                    shape.m_shape.breakUp(mat * shape.m_transform * transform, maxVel, maxAngularVel, cpm, color);
                }
            }

            foreach (Join join in m_joins)
            {
                Frame f1 = animator.getCurrentState(join.m_shape1Name).m_currentFrame;
                Frame f2 = animator.getCurrentState(join.m_shape2Name).m_currentFrame;

                Matrix mat1 = Matrix.CreateRotationZ(MathHelper.ToRadians(f1.getRotation().Z)) * Matrix.CreateTranslation(f1.getPosition());
                Matrix mat2 = Matrix.CreateRotationZ(MathHelper.ToRadians(f2.getRotation().Z)) * Matrix.CreateTranslation(f2.getPosition());

                Vector3 pos1 = join.m_shape1.m_shape.getNamedPoint(join.m_vert1, mat1 * join.m_shape1.m_transform * transform);
                Vector3 pos2 = join.m_shape2.m_shape.getNamedPoint(join.m_vert2, mat2 * join.m_shape2.m_transform * transform);

                // Each join becomes one particle spanning its two endpoints, with Z flattened to
                // 0, whether or not its parts broke.
                cpm.addParticle(new Vector3(pos1.X, pos1.Y, 0f), new Vector3(pos2.X, pos2.Y, 0f), 3f, 1f, cpm.getRandVelocity(maxVel), cpm.getRandAngularVelocity(maxAngularVel), color, null, Vector2.Zero, 0f);
            }
        }

        public Vector3 getNamedPoint(string shape, string point)
        {
            return m_shapes[shape].m_shape.getNamedPoint(point);
        }

        public void unrenderWithAnimator(Animator animator, System.Windows.Controls.Canvas c)
        {
            foreach (string key in m_shapes.Keys)
            {
                AnimationState state = animator.getCurrentState(key);

                AnimateShape shape = m_shapes[key];
                
                // Removes what the state put on the canvas. The join lines are then removed by
                // index, which relies on the animator returning them in the order
                // renderWithAnimator added them.
                state.removeFromCanvas(c);
            }

            int joinIndex = 0;
            foreach (Join join in m_joins)
            {
                Line line = animator.getJoint(joinIndex);

                c.Children.Remove(line);

                joinIndex++;
            }
        }

        public void renderWithAnimator(Animator animator, System.Windows.Controls.Canvas c)
        {   
            foreach (string key in m_shapes.Keys)
            {
                AnimationState state = animator.getCurrentState(key);

                AnimateShape shape = m_shapes[key];
                // Each part is drawn into its animation state before the state's visuals go on the
                // canvas.
                shape.m_shape.render(state);
                state.addToCanvas(c);
            }

            foreach (Join join in m_joins)
            {
                // Adds one new line per join, in m_joins order, so join i owns line i; m_joins
                // must keep this order until the lines are removed.
                Line line = animator.addJoint();
                
                c.Children.Add(line);
            }
        }

        public void renderJoints(Matrix world, Animator animator, System.Windows.Media.Color col)
        {
            MatrixTransform surfaceMatrix = new MatrixTransform();

            // Copies the 2D rotation, scale and translation of the XNA matrix into a Silverlight
            // matrix; the Z components are dropped.
            System.Windows.Media.Matrix matrix = new System.Windows.Media.Matrix();
            Microsoft.Xna.Framework.Matrix trans = world;
            matrix.OffsetX = trans.Translation.X;
            matrix.OffsetY = trans.Translation.Y;
            matrix.M11 = trans.M11;
            matrix.M12 = trans.M12;
            matrix.M21 = trans.M21;
            matrix.M22 = trans.M22;

            // This single transform is shared by every join line set below.
            surfaceMatrix.Matrix = matrix;

            int joinIndex = 0;
            foreach (Join join in m_joins)
            {
                Frame f1 = animator.getCurrentState(join.m_shape1Name).m_currentFrame;
                Frame f2 = animator.getCurrentState(join.m_shape2Name).m_currentFrame;

                Matrix mat1 = Matrix.CreateRotationZ(MathHelper.ToRadians(f1.getRotation().Z)) * Matrix.CreateTranslation(f1.getPosition());
                Matrix mat2 = Matrix.CreateRotationZ(MathHelper.ToRadians(f2.getRotation().Z)) * Matrix.CreateTranslation(f2.getPosition());

                // Endpoints are computed without the world matrix, which is applied to each line
                // as its RenderTransform instead.
                Vector3 pos1 = join.m_shape1.m_shape.getNamedPoint(join.m_vert1, mat1 * join.m_shape1.m_transform);
                Vector3 pos2 = join.m_shape2.m_shape.getNamedPoint(join.m_vert2, mat2 * join.m_shape2.m_transform);

                // A line is updated only when both endpoints have Z below 1; otherwise it keeps
                // its previous coordinates, transform and brush.
                if (pos1.Z < 1.0f && pos2.Z < 1.0f)
                {
                    Line line = animator.getJoint(joinIndex);

                    line.X1 = pos1.X;
                    line.Y1 = pos1.Y;
                    line.X2 = pos2.X;
                    line.Y2 = pos2.Y;
                    line.RenderTransform = surfaceMatrix;
                    // A new brush is created for each line on every call.
                    line.Stroke = new System.Windows.Media.SolidColorBrush(col);
                }

                joinIndex++;
            }
        }

        public Animation getAnimation(string part, string anim)
        {
            return m_shapes[part].getAnimation(anim);
        }

        public Dictionary<string, AnimateShape>.KeyCollection getKeyNames()
        {
            // Returns the dictionary's live key collection rather than a copy.
            return m_shapes.Keys;
        }
    }
}
