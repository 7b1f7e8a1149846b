/*
 * Drives a fired projectile. It reads its damage, speed, lifetime and flags from data, then steers
 * and expires the projectile on each update and reacts to messages. linkup finds the physics body
 * and registers for updates, so MessageSetAngle, which sets the body's velocity, needs linkup to
 * have run first. A contact ends the projectile and damages what it touched, except sensors, and
 * grenades stop only on objects with a health component. MessageDeactivate and MessageActivate
 * take it out of updates and back in, and activation restores the initial life and launch frames.
 */
namespace StickRun
{
    using System;
    using Microsoft.Xna.Framework;
    using Box2D.XNA;

    class ComponentProjectile : GameComponent, IGameUpdateable
    {
        float m_damage;
        float m_angle;
        float m_vel;
        bool m_propelled;
        bool m_pitchTracksVelocity;
        bool m_grenade;
        float m_initialLife;
        float m_life;

        /// <summary>
        /// Counts the frames during which velocity is re-applied even for unpropelled projectiles,
        /// so the projectile leaves the launcher at full speed.
        /// </summary>
        int m_launchFrames;

        ComponentPhysicsBody m_body;

        /// <summary>
        /// Receives hit credit. It stays null until MessageSetOwner arrives; until then no hits are
        /// counted, and damage messages carry a null owner.
        /// </summary>
        ComponentHumanPlayer m_owner;

        bool m_active = true;

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            m_damage = node.getNode("damage").getValueF();
            m_vel = node.getNode("velocity").getValueF();
            m_propelled = node.getNode("propelled").getValueI()==1;
            m_initialLife = node.getNode("life").getValueF();

            DataNode n = node.getNode("pitch_tracks_velocity");
            // Optional key: a missing node reads as false.
            m_pitchTracksVelocity = n!=null && n.getValueI()==1;

            DataNode grenadeNode = node.getNode("grenade");
            m_grenade = grenadeNode != null && grenadeNode.getValueB();
            


            m_angle = 0.0f;

            m_active = true;

            setInitialState();
        }

        void setInitialState()
        {
            m_life = m_initialLife;
            m_launchFrames = 3; // allow the missile to be shot out from the rocket launcher
        }

        public float getDamage() { return m_damage; }
        public void setDamage(float damage) { m_damage = damage; }

        public override void linkup()
        {
            m_body = (ComponentPhysicsBody)getRootObject().getComponent("physics_body");
            if(!m_grenade)
            {
                // Grenades keep gravity and arc. Every other projectile flies without gravity.
                m_body.getBody().SetGravity(false);
            }

            registerAll();
        }

        void registerAll()
        {
            getGameResource().getUpdateManager().addUpdatable(this);
        }


        public override void unregisterAll()
        {
            getGameResource().getUpdateManager().removeUpdatable(this);
        }

        public override void sendMessage(Message msg)
        {
            if(msg is MessageSetOwner)
            {
                MessageSetOwner m = (MessageSetOwner)msg;
                m_owner = m.getOwner();
            }

            if (msg is MessageContact)
            {
                MessageContact m = (MessageContact)msg;
                // Non-grenades end on any contact that gets this far. Grenades end only when the
                // check below finds a health component.
                bool deleteMe = !m_grenade;

                GameObject o = (GameObject)m.getOther();
                if (o != null)
                {
                    ComponentPhysicsBody body = (ComponentPhysicsBody)o.getComponent("physics_body");
                    if (body != null)
                    {
                        // Only the first fixture of the other body is tested. If that fixture is a
                        // sensor, the whole contact is ignored.
                        if (body.getBody().GetFixtureList().IsSensor())
                        {
                            return;
                        }
                    }

                    if (m_grenade)
                    {
                        if (o.getComponent("health") != null)
                        {
                            deleteMe = true;
                        }
                    }
                }

                if (deleteMe)
                {
                    bool hit = true;

                    object other = m.getOther();
                    if (other is GameObject)
                    {
                        GameObject go = (GameObject)other;
                        // Hit credit needs both an owner and a target with health. Damage is sent
                        // to any game object regardless.
                        if (m_owner != null && go.getComponent("health")!=null)
                        {
                            m_owner.addHit();
                        }
                        go.sendMessage(new MessageDamage(m_damage, m_owner));
                    }

                    if (hit)
                    {
                        getRootObject().sendMessage(MessageDestroyed.get());
                        getRootObject().markForDelete();
                    }
                }
            }


            if(msg is MessageSetAngle)
            {
                MessageSetAngle m = (MessageSetAngle)msg;
                m_angle = m.getAngle();
                // Example: with m_vel 10, angle 0 gives (10, 0) and angle pi/2 gives about (0,
                // 10).
                m_body.setVelocity(new Vector2((float)Math.Cos(m_angle) * m_vel, (float)Math.Sin(m_angle) * m_vel));

                m_body.setAngle(m_angle);
            }

            if (msg is MessageDeactivate)
            {
                // The guards stop repeated deactivate or activate messages from unregistering or
                // registering twice.
                if(!m_active)
                {
                    return;
                }
                m_active = false;

                this.unregisterAll();
            }

            if (msg is MessageActivate)
            {
                if(m_active)
                {
                    return;
                }
                m_active = true;

                this.registerAll();
                this.setInitialState();

            }

        }

        public void update(double dt)
        {
            if(m_propelled || m_launchFrames > 0)
            {
                m_body.setVelocity(new Vector2((float)Math.Cos(m_angle) * m_vel, (float)Math.Sin(m_angle) * m_vel));

                m_body.setAngle(m_angle);

                // Propelled projectiles keep counting down past zero, but the OR keeps re-applying
                // their velocity anyway.
                m_launchFrames--;
            }
            else if(m_pitchTracksVelocity)
            {
                Vector2 v = m_body.getVelocity();
                // Points the body along its flight path. For example, velocity (3, -3) gives an
                // angle of -pi/4.
                m_body.setAngle((float)Math.Atan2(v.Y, v.X));
            }

            m_life -= (float)dt;
            // The test is strictly below zero. With life 2.0 and dt 0.5, life reaches 0.0 after
            // four updates and expires on the fifth.
            if(m_life < 0.0f)
            {
                // Only grenades broadcast MessageDestroyed when time runs out. Other projectiles
                // are just marked for deletion.
                if(m_grenade)
                {
                    getRootObject().sendMessage(MessageDestroyed.get());
                }
                getRootObject().markForDelete();
            }
        }


    }
}
