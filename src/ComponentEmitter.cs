/*
 * Spawns particles from a game object's position into the shared particle manager, with colour,
 * spread, velocity, streak length, lifetime and spin taken from the component's data node. linkup
 * caches the owner's position component and registers for updates. update then emits either a
 * steady stream at per_second times the rate or, with on_create, a burst on each update. An
 * on_destroy emitter sends one burst when unregistered, and activate and deactivate messages
 * switch the update registration on and off.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace StickRun
{
    class ComponentEmitter : GameComponent, IGameUpdateable
    {
        private ComponentParticleManager m_particleManager;
        private ComponentPosition m_position;

        private System.Windows.Media.Color m_particleColor;
        private Microsoft.Xna.Framework.Vector3 m_maxRandVel;
        private Microsoft.Xna.Framework.Vector3 m_prevPos;
        private Microsoft.Xna.Framework.Vector3 m_posSpread;
        private float m_maxLen;
        private System.Random m_random = new System.Random();
        private bool m_trail;
        private int m_particlesPerSecond;
        private float m_amt;
        private float m_life;
        private float m_fadeLife;
        public static float s_particleScreenAllowance = 720f;
        private Microsoft.Xna.Framework.Vector3 m_offset;
        private float m_rate;
        private Texture2D m_texture;
        private bool m_onDestroy;
        private Vector3 m_dir;
        private bool m_hasDir;
        private bool m_onCreate;
        private Vector2 m_acc;
        private float m_sizeDecay;
        private float m_minAngVel, m_maxAngVel;
        private bool m_active;

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            m_texture = null;
            m_onDestroy = false;
            if (node.getNode("on_destroy") != null)
            {
                m_onDestroy = node.getNode("on_destroy").getValueB();
            }
            if (node.getNode("on_create") != null)
            {
                m_onCreate = node.getNode("on_create").getValueB();
            }
            Microsoft.Xna.Framework.Vector3 color = node.getVector("r", "g", "b");
            // Each colour channel is cast straight to a byte, so the data is expected to hold
            // values from 0 to 255.
            m_particleColor = System.Windows.Media.Color.FromArgb(255, (byte)color.X, (byte)color.Y, (byte)color.Z);
            m_posSpread = node.getVector("sx", "sy", "sz");
            m_maxRandVel = node.getVector("mx", "my", "mz");
            m_maxLen = node.getNode("len").getValueF();
            m_trail = node.getNode("trail").getValueB();
            m_particlesPerSecond = node.getNode("per_second").getValueI();
            m_life = node.getNode("life").getValueF();
            m_fadeLife = node.getNode("fade_life").getValueF();

            m_active = true;
            // Each optional entry is detected by one key: dx for a fixed direction added to every
            // velocity, ax for an acceleration, x for the offset. Entries that are absent stay
            // zero.
            if (node.getNode("dx") != null)
            {
                m_hasDir = true;
                m_dir = node.getVector("dx", "dy", "dz");
            }
            if (node.getNode("ax") != null)
            {
                m_acc = node.getVector("ax", "ay");
            }
            if (node.getNode("x") != null)
            {
                m_offset = node.getVector();
            }
            // start_rate scales the continuous rate and defaults to 1.
            if (node.getNode("start_rate") != null)
            {
                m_rate = node.getNode("start_rate").getValueF(); 
            }
            else
            {
                m_rate = 1;
            }
            // min_av is read only when max_av exists, so the two must be given together; the
            // angular velocity range stays zero otherwise.
            if (node.getNode("max_av") != null)
            {
                m_minAngVel = node.getNode("min_av").getValueF();
                m_maxAngVel = node.getNode("max_av").getValueF();
            }
            m_sizeDecay = 0;
            if (node.getNode("size_decay") != null)
            {
                m_sizeDecay = node.getNode("size_decay").getValueF();
            }
        }
        public override void linkup()
        {
            m_particleManager = null;
            m_position = (ComponentPosition)getRootObject().getComponent("position");
            // The emitter depends on a position component on the root object, which must already
            // be attached when linkup runs.
            m_prevPos = m_position.getPosition();

            registerAll();
        }
        private void registerAll()
        {
            getGameResource().getUpdateManager().addUpdatable(this);
        }

        public override void unregisterAll()
        {
            getGameResource().getUpdateManager().removeUpdatable(this);

            // A burst equal to per_second is emitted once on removal or deactivation, for example
            // 30 particles when per_second is 30.
            if (m_onDestroy && m_active)
            {
                m_amt = m_particlesPerSecond;

                int emitAmt = (int)Math.Floor(m_amt); // emit particles
                emit(emitAmt);
            }
        }

        public void emit(int toMake)
        {
            // The particle manager is looked up lazily from its static instance; if none exists
            // yet, nothing is emitted and the next call tries again.
            if (m_particleManager == null)
            {
                m_particleManager = ComponentParticleManager.s_this;
            }

            if (m_particleManager == null)
                return;

            // The offset is transformed by the position component's matrix once per call and
            // shared by every particle in the batch.
            Microsoft.Xna.Framework.Vector3 rotatedOffset = Microsoft.Xna.Framework.Vector3.Transform(m_offset, m_position.getMatrix());

            for (int i = 0; i < toMake; i++)
            {
                // Next(-1000, 1000) yields -1000 to 999, so each axis lands from minus the spread
                // to just under plus the spread; a spread of 2 gives -2 to 1.998.
                Microsoft.Xna.Framework.Vector3 startPos = m_position.getPosition() + new Microsoft.Xna.Framework.Vector3(
                    (GameResource.s_random.Next(-1000, 1000) * m_posSpread.X) / 1000f,
                    (GameResource.s_random.Next(-1000, 1000) * m_posSpread.Y) / 1000f,
                    (GameResource.s_random.Next(-1000, 1000) * m_posSpread.Z) / 1000f) + rotatedOffset;

                Microsoft.Xna.Framework.Vector3 velocity = m_particleManager.getRandVelocity(m_maxRandVel);
                if (m_hasDir)
                    velocity = velocity + m_dir;

                // The streak points along the velocity; a zero velocity falls back to the diagonal
                // (1,1,1), which is left unnormalized.
                Microsoft.Xna.Framework.Vector3 endPos = velocity;
                if (endPos.Length() > 0)
                    endPos.Normalize();
                else
                    endPos = Microsoft.Xna.Framework.Vector3.One;

                // The streak length falls between half of len and just under the full value; len 4
                // gives 2 to 3.996.
                endPos *= (((float)GameResource.s_random.Next(500, 1000)) * m_maxLen / 1000f);

                // Angular velocity is drawn uniformly between min_av and max_av.
                float av = (float)GameResource.s_random.NextDouble();
                av = m_minAngVel + av * (m_maxAngVel - m_minAngVel);

                m_particleManager.addParticle(startPos, startPos + endPos, m_life, m_fadeLife, velocity, av, m_particleColor, m_texture, m_acc, m_sizeDecay);
            }

        }
        public void update(double dt)
        {
            // While on_create is set, every update emits a full per_second burst and returns
            // before the continuous path.
            if (m_onCreate)
            {
                m_amt = m_particlesPerSecond;

                int emitAmt = (int)Math.Floor(m_amt); // emit particles
                emit(emitAmt);
            }
            if (m_particlesPerSecond == 0)
                return;
            // on_destroy emitters skip the stream and emit only their burst on unregister.
            if (m_onDestroy)
                return;
            if (m_onCreate)
                return;

            // The fractional remainder carries over between updates. Example: per_second 30, rate
            // 1 and dt 1/60 add 0.5 per update, so the first update emits none and the second
            // emits one.
            m_amt += (float)dt * m_particlesPerSecond * m_rate;

            int emitAmt2 = (int)Math.Floor(m_amt); // emit particles
            m_amt -= emitAmt2;

            emit(emitAmt2);

            m_prevPos = m_position.getPosition();
        }

        public override void sendMessage(Message msg)
        {
            if (msg is MessageDeactivate)
            {
                if (m_active == false)
                    return;
                // unregisterAll sends the on_destroy burst while the emitter is still active, so a
                // later removal does not send it again.
                unregisterAll();
                m_active = false;
            }
            if (msg is MessageActivate)
            {
                if (m_active)
                    return;
                m_active = true;
                registerAll();
                // Clearing the accumulator keeps a reactivated emitter from releasing a leftover
                // count, including the burst amount set by unregisterAll.
                m_amt = 0;
                
            }
        }
    }
}
