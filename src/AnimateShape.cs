/*
 * Reads an animated line shape from a data node. AnimateShape keeps the shape's rest transform,
 * its LineShape and its animations by name. Each Animation holds its speed, loop and speed-link
 * flags and its frames in file order. Each Frame is a position, a rotation in degrees and an
 * enabled flag. interpolateFrames blends two frames into a new one, and getTransform turns a frame
 * into the same rotate-then-translate matrix that the shape uses at rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace StickRun
{
    class AnimateShape
    {
        /// <summary>
        /// Rest transform, built once in the constructor from r and from x, y and z.
        /// </summary>
        public Microsoft.Xna.Framework.Matrix m_transform = Microsoft.Xna.Framework.Matrix.Identity;
        public LineShape m_shape;
        Dictionary<String, Animation> m_animations = new Dictionary<string, Animation>();
        bool m_enableByDefault = true;

        public AnimateShape(GameResource resource, DataNode node)
        {
            if (node.getNode("enabled") != null)
            {
                // getValueB counts only "true" or "1" as true, and a missing enabled child leaves
                // the default of true.
                m_enableByDefault = node.getNode("enabled").getValueB();
            }
            // Rotation comes before translation in XNA row-vector order, so the shape rotates
            // about its own origin first and is then moved; r is in degrees.
            m_transform = Microsoft.Xna.Framework.Matrix.CreateRotationZ(
                Microsoft.Xna.Framework.MathHelper.ToRadians(node.getNode("r").getValueF())) * Microsoft.Xna.Framework.Matrix.CreateTranslation(node.getVector());
            m_shape = new LineShape(resource, node);
            int nodeCount = node.getNodeCount();
            for (int i = 0; i < nodeCount; i++)
            {
                // Only children named animation are read, each keyed by its name child; a repeated
                // name keeps the last one read.
                if (node.getNode(i).getName() == "animation")
                {
                    m_animations[node.getNode(i).getNode("name").getValue()] = new Animation(node.getNode(i));
                }
            }
        }

        public bool isEnabledByDefault()
        {
            return m_enableByDefault;
        }

        public Animation getAnimation(String name)
        {
            // An unknown name gives null rather than throwing, so callers must check the result.
            if (m_animations.Keys.Contains(name))
            {
                return m_animations[name];
            }
            return null;
        }

        public Microsoft.Xna.Framework.Vector3 getCorner(VectorCharacter.Corners whichCorner)
        {
            return m_shape.getCorner(whichCorner, m_transform);
        }
    }

    class Frame
    {
        public Frame(DataNode node)
        {
            // Missing x, y or z children count as 0.
            m_position = node.getVector();
            // Rotation is in degrees, and getTransform uses only its Z part.
            m_rotation = node.getVector("rx", "ry", "rz");
            m_enabled = true;
            if (node.getNode("enabled") != null)
            {
                m_enabled = node.getNode("enabled").getValueB();
            }
        }

        public Frame()
        {
            m_rotation = m_position = Microsoft.Xna.Framework.Vector3.Zero;
            m_enabled = true;
        }

        public Frame(Microsoft.Xna.Framework.Vector3 pos, Microsoft.Xna.Framework.Vector3 rot)
        {
            m_position = pos;
            m_rotation = rot;
            m_enabled = true;
        }

        public Frame(Microsoft.Xna.Framework.Vector3 pos, Microsoft.Xna.Framework.Vector3 rot, bool enabled)
        {
            m_position = pos;
            m_rotation = rot;
            m_enabled = enabled;
        }

        public Microsoft.Xna.Framework.Vector3 getRotation()
        {
            return m_rotation;
        }

        public Microsoft.Xna.Framework.Vector3 getPosition()
        {
            return m_position;
        }

        public bool isEnabled()
        {
            return m_enabled;
        }

        /// <summary>
        /// Linear blend where interp 0 gives a and 1 gives b: positions (0,0,0) and (8,4,0) at 0.25
        /// give (2,1,0). Rotations blend as plain degrees, so 350 and 10 at 0.5 give 180. The
        /// enabled flag follows a up to 0.5 and b above it.
        /// </summary>
        public static Frame interpolateFrames(Frame a, Frame b, float interp)
        {
            Microsoft.Xna.Framework.Vector3 p = a.getPosition() * (1.0f - interp) + b.getPosition() * (interp);
            Microsoft.Xna.Framework.Vector3 r = a.getRotation() * (1.0f - interp) + b.getRotation() * (interp);
            bool en = a.isEnabled();
            if (interp > 0.5)
            {
                en = b.isEnabled();
            }
            return new Frame(p, r, en);
        }

        public Microsoft.Xna.Framework.Matrix getTransform()
        {
            // Rotates about Z first and then moves, matching the AnimateShape rest transform; X
            // and Y rotation have no effect.
            return Microsoft.Xna.Framework.Matrix.CreateRotationZ(Microsoft.Xna.Framework.MathHelper.ToRadians(m_rotation.Z)) * Microsoft.Xna.Framework.Matrix.CreateTranslation(m_position);
        }
        Microsoft.Xna.Framework.Vector3 m_position;
        Microsoft.Xna.Framework.Vector3 m_rotation;
        bool m_enabled = true;
    }

    class Animation
    {
        public Animation(DataNode node)
        {
            // speed, reverse and loop must be present, because getNode returns null for a missing
            // child; only speed_link is optional.
            m_speed = node.getNode("speed").getValueF();
            // These flags are read as integers, so only 1 counts as true, and a word such as true
            // fails to parse.
            m_canReverse = (node.getNode("reverse").getValueI() == 1);
            m_loop = (node.getNode("loop").getValueI() == 1);
            m_speedLinked = false;
            if (node.getNode("speed_link") != null)
            {
                if (node.getNode("speed_link").getValueI() == 1)
                {
                    m_speedLinked = true;
                }
            }
            int nodeCount = node.getNodeCount();
            for (int i = 0; i < nodeCount; i++)
            {
                // Frames keep their document order, and other children are skipped.
                if (node.getNode(i).getName() == "frame")
                    m_frameList.Add(new Frame(node.getNode(i)));
            }
        }

        public int getNumFrames()
        {
            return m_frameList.Count;
        }

        /// <summary>
        /// index must lie from 0 to getNumFrames() - 1.
        /// </summary>
        public Frame getFrame(int index)
        {
            return m_frameList[index];
        }

        public bool looping()
        {
            return m_loop;
        }

        public float getSpeed()
        {
            return (float)m_speed;
        }
        public bool speedLinked()
        {
            return m_speedLinked;
        }
        bool m_canReverse;
        bool m_loop;
        double m_speed;
        bool m_speedLinked;
        List<Frame> m_frameList = new List<Frame>();
    }
}
