/*
 * A value-type line particle: two points are stored as a start position, a length and an angle,
 * and each update moves, turns, accelerates and ages it. Being a struct, it changes only when
 * updated through its array slot, as the manager does; a foreach copy would not keep the change.
 */
using System;
using System.Windows;
using System.Windows.Media;

using Microsoft.Xna.Framework;
using Color = System.Windows.Media.Color;

namespace StickRun
{
    struct Particle
    {
        public Particle(Vector3 posA, Vector3 posB, float life, float fadeLife, Vector3 vel, float angVel, Color color, Texture2D texture, Vector2 acc, float sizeDecay)
        {
            m_sizeDecay = sizeDecay;
            m_alive = true;

            m_color = color;

            m_position = posA;

            Vector3 segment = posB - posA;

            // Example: posB - posA of (0, 2) gives length 2 and angle pi/2; a zero-length segment
            // gives angle 0.
            m_length = segment.Length();

            if (segment.Length() > 0.0f)
            {
                segment.Normalize();
            }

            m_angle = (float)Math.Atan2(segment.Y, segment.X);

            m_life = life;

            m_fadeLife = fadeLife;

            m_vel = vel;

            m_angVel = angVel;

            m_acc = acc;

            // The texture argument is not stored; the texture size is a square with the segment
            // length as its side.
            m_texSize = new Vector2(m_length, m_length);

            m_flip = false;
        }


        public Particle(Vector3 posA, Vector3 posB, Vector2 texSize, Texture2D texture, float life, float fadeLife, Vector3 vel, float angVel, Color color, Vector2 acc, bool flip)
        {
            // This form never shrinks its texture size.
            m_sizeDecay = 0.0f;

            m_alive = true;

            m_color = color;

            m_position = posA;

            Vector3 segment = posB - posA;

            m_length = segment.Length();

            if (segment.Length() > 0.0f)
            {
                segment.Normalize();
            }

            m_angle = (float)Math.Atan2(segment.Y, segment.X);

            m_life = life;

            m_fadeLife = fadeLife;

            m_vel = vel;

            m_angVel = angVel;

            m_acc = acc;

            m_texSize = texSize;

            m_flip = flip;
        }

        public bool getFlip()
        {
            return m_flip;
        }

        public Vector2 getTexSize()
        {
            return m_texSize;
        }

        public bool isAlive()
        {
            return m_alive;
        }

        public void kill()
        {
            m_alive = false;
        }

        public float getLife()
        {
            return m_life;
        }

        public float getFadeLife()
        {
            return m_fadeLife;
        }

        public float getAngle()
        {
            return m_angle;
        }

        public Vector3 getPos()
        {
            return m_position;
        }

        public float getLength()
        {
            return m_length;
        }

        public Color getColor()
        {
            return m_color;
        }

        public void update(float dt)
        {
            // Position uses the velocity from before this step's acceleration is applied.
            m_position += m_vel * dt;
            m_angle += m_angVel * dt;
            m_life -= dt;

            // Acceleration acts only in X and Y.
            m_vel += new Vector3(m_acc * dt, 0.0f);

            // The texture size shrinks by a factor each step: a decay of 0.5 with a dt of 0.1
            // scales it by 0.95. The drawn length does not change.
            m_texSize *= (1.0f - m_sizeDecay * dt);
        }

        private bool m_alive;
        private Vector3 m_position;
        private float m_length;
        private float m_angle;
        private float m_angVel;
        private float m_life;
        private Vector3 m_vel;

        private Color m_color;

        /// <summary>
        /// The remaining life below which the manager fades the particle out.
        /// </summary>
        float m_fadeLife;

        Vector2 m_acc;

        Vector2 m_texSize;

        bool m_flip;

        float m_sizeDecay;

    }
}
