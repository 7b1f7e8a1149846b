/*
 * Keeps a fixed pool of 2048 line particles, each drawn by its own Line shape on the game canvas.
 * addParticle fills slots in ring order and puts a slot's line on the canvas only when that slot
 * was dead. update ages live particles and takes a line off the canvas once its particle's life
 * falls below zero. render places each live line using the camera's 2D transform. A slot's line is
 * on the canvas exactly while that slot is alive, which unregisterAll relies on when it clears the
 * canvas.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;

using Microsoft.Xna.Framework;
using Color = System.Windows.Media.Color;
using Matrix = Microsoft.Xna.Framework.Matrix;



namespace StickRun
{
    class ComponentParticleManager : GameComponent, IGameRenderable, IGameUpdateable
    {
        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            // The most recently initialised manager becomes the globally reachable instance.
            s_this = this;

            getGameResource().getUpdateManager().addUpdatable(this);
            getGameResource().getRenderScene().registerRenderable(this, 1);

            // Lines are built once and reused; render recolours each line's brush in place rather
            // than replacing it.
            for (int i = 0; i < s_maxVisible; ++i)
            {
                m_lines[i] = new Line();

                m_lines[i].Stroke = new SolidColorBrush(Colors.White);
                m_lines[i].StrokeThickness = 0.25; // now with anti-aliasing! yay
                m_lines[i].StrokeStartLineCap = PenLineCap.Round;
                m_lines[i].StrokeEndLineCap = PenLineCap.Round;
                m_lines[i].StrokeLineJoin = PenLineJoin.Round;
            }
        }

        public override void unregisterAll()
        {
            for (int i = 0; i < s_maxVisible; ++i)
            {
                if (m_particles[i].isAlive())
                {
                    m_particles[i].kill();
                    getGameResource().getCanvas().Children.Remove(m_lines[i]);
                }
            }

            getGameResource().getUpdateManager().removeUpdatable(this);
            getGameResource().getRenderScene().deregisterRenderable(this, 1);
        }

        public void addParticle(Vector3 posA, Vector3 posB, float life, float fadeLife, Vector3 vel, float angVel, Color color, Texture2D texture, Vector2 acc, float sizeDecay)
        {
            // When the ring wraps onto a live particle, that particle is replaced and its line,
            // already on the canvas, is not added twice. Example: the 2049th add lands in slot 0.
            if (!m_particles[m_nextParticleIndex].isAlive())
            {
                getGameResource().getCanvas().Children.Add(m_lines[m_nextParticleIndex]);
            }

            m_particles[m_nextParticleIndex] = new Particle(posA, posB, life, fadeLife, vel, angVel, color, texture, acc, sizeDecay);
            ++m_nextParticleIndex;

            if (m_nextParticleIndex == s_maxVisible)
            {
                m_nextParticleIndex = 0;
            }
        }

        public void addParticle(Vector3 posA, Vector3 posB, Vector2 texSize, Texture2D texture, float life, float fadeLife, Vector3 vel, float angVel, Color color, Vector2 acc, bool flip)
        {
            if (!m_particles[m_nextParticleIndex].isAlive())
            {
                getGameResource().getCanvas().Children.Add(m_lines[m_nextParticleIndex]);
            }

            m_particles[m_nextParticleIndex] = new Particle(posA, posB, texSize, texture, life, fadeLife, vel, angVel, color, acc, flip);
            ++m_nextParticleIndex;

            if (m_nextParticleIndex == s_maxVisible)
            {
                m_nextParticleIndex = 0;
            }
        }

        public void update(double dt)
        {
            float fDt = (float)dt;
            for (int i = 0; i < s_maxVisible; ++i)
            {
                if (m_particles[i].isAlive())
                {
                    m_particles[i].update(fDt);

                    // A life of exactly 0 survives one more update; only a negative life kills.
                    if (m_particles[i].getLife() < 0.0f)
                    {
                        m_particles[i].kill();

                        getGameResource().getCanvas().Children.Remove(m_lines[i]);
                    }
                }
            }
        }

        public Vector3 getRandVelocity(Vector3 maxVel)
        {
            // Next(-1000, 1000) yields -1000 to 999, so each component lies in [-max, max) in
            // steps of max/1000; for a maxVel.X of 5, X ranges from -5 to 4.995.
            return new Vector3(m_random.Next(-1000, 1000) * (maxVel.X / 1000.0f), m_random.Next(-1000, 1000) * (maxVel.Y / 1000.0f), m_random.Next(-1000, 1000) * (maxVel.Z / 1000.0f));
        }

        public float getRandAngularVelocity(float maxAngularVel)
        {
            return ((float)m_random.NextDouble() * 2.0f - 1.0f) * maxAngularVel;
        }


        public void render(Camera c)
        {
            int index = 0;

            // One transform is shared by all lines this frame.
            MatrixTransform m = new MatrixTransform();

            Matrix xnaMatrix = c.get();

            System.Windows.Media.Matrix viewMatrix = new System.Windows.Media.Matrix();
            // Only the 2D part of the camera matrix is used: the X and Y translation and the
            // upper-left 2x2 block.
            viewMatrix.OffsetX = xnaMatrix.Translation.X;
            viewMatrix.OffsetY = xnaMatrix.Translation.Y;
            viewMatrix.M11 = xnaMatrix.M11;
            viewMatrix.M12 = xnaMatrix.M12;
            viewMatrix.M21 = xnaMatrix.M21;
            viewMatrix.M22 = xnaMatrix.M22;

            m.Matrix = viewMatrix;

            // index follows the slot, dead slots included, so it always names this particle's own
            // line.
            foreach (Particle particle in m_particles)
            {
                if (particle.isAlive())
                {
                    float theta = particle.getAngle();
                    // The line is centred on the particle position: length 4 at angle 0 around
                    // (10, 5) runs from (8, 5) to (12, 5).
                    float len = particle.getLength() * 0.5f;

                    float xDif = (float)Math.Cos(theta) * (len);
                    float yDif = (float)Math.Sin(theta) * (len);

                    Vector3 centerPos = particle.getPos();

                    float x = centerPos.X;
                    float y = centerPos.Y;

                    // Opacity stays full until life drops below fadeLife, then falls linearly; a
                    // life of 0.25 with a fadeLife of 0.5 gives 127.
                    byte opacity = (byte)MathHelper.Min((particle.getLife() / particle.getFadeLife()) * 255.0f, 255.0f);

                    Color color = Color.FromArgb(opacity, particle.getColor().R, particle.getColor().G, particle.getColor().B);

                    m_lines[index].X1 = x - xDif;
                    m_lines[index].Y1 = y - yDif;
                    m_lines[index].X2 = x + xDif;
                    m_lines[index].Y2 = y + yDif;

                    m_lines[index].RenderTransform = m;

                    ((SolidColorBrush)m_lines[index].Stroke).Color = color;
                }

                index++;
            }
        }

        public const float s_lineThickness = 3.0f;


        public const int s_maxVisible = 2048;

        Particle[] m_particles = new Particle[s_maxVisible];

        Line[] m_lines = new Line[s_maxVisible];

        int m_nextParticleIndex;

        Random m_random = new Random();

        public static ComponentParticleManager s_this;
    }
}
