/*
 * Aims and fires projectiles for a character from MessageControlInfo input. Each accepted control
 * message goes through tryFire, which turns stick 1 into an aim direction and clamps it to the
 * configured min/max box. It then flips and rotates the animated part and, when trigger 1 is down
 * and the cooldown has run out, spawns one or more projectile objects through fire. update counts
 * the cooldown down each frame, and canFire and hasGoodAim let other components, such as the AI,
 * read the launcher's state. MessageSetTeam can change which object is spawned.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace StickRun
{
    class ComponentRocketLauncher : GameComponent, IGameUpdateable
    {
        string m_weaponName;

        Vector3 m_offset;
        /// <summary>
        /// Distance along the aim from m_offset to the spawn point.
        /// </summary>
        float m_gunLength;
        float m_fireVelocity;
        /// <summary>
        /// Rotation of the animated part in radians; it starts along m_min and is mirrored when
        /// flipped.
        /// </summary>
        double m_angle;
        string m_rotationPart;
        /// <summary>
        /// Bounds on each aim component after the Y flip; clamping any component marks the aim as
        /// bad.
        /// </summary>
        Vector2 m_min, m_max;
        double m_fireRate;
        /// <summary>
        /// Time left until the next shot is allowed; it starts at the full fire rate, so the first
        /// shot waits one fire rate.
        /// </summary>
        double m_fireCountdown;
        ComponentAnimate m_animComp;
        bool m_flipped;
        bool m_allowFlip;
        /// <summary>
        /// True when the last tryFire aim needed no clamping.
        /// </summary>
        bool m_hasGoodAim;
        string m_toShoot;
        string m_soundCue;

        bool m_enabled;
        ComponentControlAcceptManager m_controlManager;

        /// <summary>
        /// Passed to the control manager with the pad index to decide whether input is accepted and
        /// which tint the part gets.
        /// </summary>
        int m_controlTypeIndex;

        bool m_canSlide;

        /// <summary>
        /// Last aim before Y negation, reused when sticky and the stick is released.
        /// </summary>
        Vector2 m_lastStickDir;

        bool m_sticky;

        float m_rumbleTime;
        float m_rumbleHigh;
        float m_rumbleLow;

        /// <summary>
        /// Shots per burst, or -1 when no burst is configured.
        /// </summary>
        int m_burst;
        float m_burstDelay;
        int m_currentBurst;
        bool m_pickedUp;

        /// <summary>
        /// These hold the number of extra projectiles per shot and the half-width, in radians, of
        /// their angle spread; both stay 0 when no scatter is configured.
        /// </summary>
        int m_numScatter;
        float m_scatterRange;

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            var weapon_name = node.getNode("weapon_name");
            m_weaponName = weapon_name != null ? weapon_name.getValue() : null;
            m_min = node.getVector("min_x", "min_y");
            m_max = node.getVector("max_x", "max_y");
            m_allowFlip = node.getNode("flip").getValueB();
            m_angle = (float)Math.Atan2(m_min.Y, m_min.X);
            m_rotationPart = node.getNode("part").getValue();
            m_offset = node.getVector();
            m_fireVelocity = node.getNode("vel").getValueF();
            m_fireCountdown = m_fireRate = node.getNode("fire_rate").getValueF();
            m_gunLength = node.getNode("length").getValueF();
            m_toShoot = node.getNode("object").getValue();
            var sound_cue = node.getNode("sound_cue");
            m_soundCue = sound_cue != null ? sound_cue.getValue() : null;

            m_flipped = false;
            m_enabled = true;

            // Registered here, so the cooldown ticks from creation.
            gameResource.getUpdateManager().addUpdatable(this);

            m_controlTypeIndex = node.getNode("control_type").getValueI();
            m_canSlide = node.getNode("can_slide").getValueB();

            var sticky = node.getNode("sticky");
            m_sticky = (sticky != null) ? sticky.getValueB() : false;


            var rumble_time = node.getNode("rumble_time");
            m_rumbleTime = (rumble_time != null) ? rumble_time.getValueF() : 0.1f;

            var rumble_high = node.getNode("rumble_high");
            m_rumbleHigh = (rumble_high != null) ? rumble_high.getValueF() : 0.4f;

            var rumble_low = node.getNode("rumble_low");
            m_rumbleLow = (rumble_low != null) ? rumble_low.getValueF() : 0.4f;

            if (node.getNode("burst") != null)
            {
                m_burst = node.getNode("burst").getValueI();
                m_burstDelay = node.getNode("burst_delay").getValueF();
                m_currentBurst = m_burst;
            }
            else
            {
                // A value of -1 disables burst handling; m_currentBurst then keeps decreasing
                // without effect.
                m_burst = -1;
            }

            m_pickedUp = true;

            if (node.getNode("picked_up") != null)
            {
                m_pickedUp = node.getNode("picked_up").getValueB();
            }

            if (node.getNode("scatter") != null)
            {
                m_numScatter = node.getNode("scatter").getValueI();
                m_scatterRange = node.getNode("scatter_range").getValueF();
            }
        }

        public override void unregisterAll()
        {
            getGameResource().getUpdateManager().removeUpdatable(this);
        }

        public override void linkup()
        {
            m_controlManager = (ComponentControlAcceptManager)(getRootObject().getComponent("control_accept_manager"));

            m_animComp = (ComponentAnimate)getRootObject().getComponent("animate_character");

            // Poses the part at its initial angle before any input arrives.
            Frame f = new Frame(Vector3.Zero, new Vector3(0, 0, MathHelper.ToDegrees((float)m_angle)), m_enabled);
            m_animComp.setEnabled(m_rotationPart, m_enabled);
            m_animComp.setFrame(m_rotationPart, f);
        }

        public void update(double dt)
        {
            // The countdown can go below zero for one frame before it is reset to 0; canFire
            // treats any value up to 0 as ready.
            if (m_fireCountdown > 0)
            {
                m_fireCountdown -= (float)dt;
            }
            else
            {
                m_fireCountdown = 0;
            }
        }
        
        public string getWeaponName()
        {
            return m_weaponName;
        }

        public double getFireRate()
        {
            return m_fireRate;
        }

        public void setPickedUp()
        {
            m_pickedUp = true;
        }

        public bool isPickedUp()
        {
            return m_pickedUp;
        }

        public void setFireRate(double f)
        {
            m_fireRate = f;
        }

        public bool hasGoodAim()
        {
            return m_hasGoodAim;
        }

        public void setEnabled(bool enabled)
        {
            m_enabled = enabled;
        }

        public bool canFire()
        {
            return m_fireCountdown <= 0 && m_enabled;
        }

        void fire(Vector3 shootPos, float angle, MessageControlInfo mci)
        {
            GameResource resource = getGameResource();
            GameObject newObject = resource.getGameObjectManager().addObject(m_toShoot);

            newObject.sendMessage(new MessageTeleport(shootPos, angle));
            newObject.sendMessage(new MessageSetAngle(angle));

            ComponentTeam t = (ComponentTeam)getRootObject().getComponent("team");

            if (t != null)
            {
                newObject.sendMessage(new MessageSetTeam(t.getTeam()));
                // Fixtures sharing a negative Box2D group index never collide, so for example a
                // team 1 projectile gets group -1.
                newObject.sendMessage(new MessageSetCollisionGroup((short)(-t.getTeam())));
            }

            if (m_controlManager != null)
            {
                // Only human input, with a pad index of 0 or more, sets an owner and counts a
                // shot; AI input with -1 does neither.
                if (mci.getPadIndex() != -1)
                {
                    ComponentHumanPlayer owner = m_controlManager.getHumanPlayerByPadIndex(mci.getPadIndex());
                    newObject.sendMessage(new MessageSetOwner(owner));

                    if (owner != null)
                    {
                        owner.addShot();
                    }
                }                
            }
            
        }

        void tryFire(MessageControlInfo mci)
        {   
            ComponentPosition posComp = (ComponentPosition)getRootObject().getComponent("position");

            // Stick 1 supplies the aim. Human aim is rotated by the body matrix here, while AI
            // input arrives already rotated.
            Vector2 aimDir = mci.getControlInfo().getStickStatus(1);

            if (mci.getPadIndex() >= 0)
            {
                aimDir = Vector2.Transform(aimDir, posComp.getMatrix());
            }

            // With no stick input, the aim falls back to the last direction when sticky, and
            // otherwise points straight along the facing side.
            if (aimDir.Length() == 0f)
            {
                if (m_sticky == true)
                {
                    aimDir = m_lastStickDir;
                }
                else if (m_flipped == true)
                {
                    aimDir.X = -1f;
                    aimDir.Y = 0f;
                }
                else
                {
                    aimDir.X = 1f;
                    aimDir.Y = 0f;
                }
            }
            else if (aimDir.Length() > 0)
            {
                aimDir.Normalize();
            }

            // Stored before Y negation, so reusing it on a later frame repeats the same raw
            // direction.
            m_lastStickDir = aimDir;

            aimDir.Y = aimDir.Y * -1;
            m_hasGoodAim = true;

            // Example with m_min (-1, -0.2): an aim of (0.6, -0.8) has Y raised to -0.2 and is
            // marked bad, and the clamped vector is no longer unit length.
            if (aimDir.X < m_min.X)
            {
                aimDir.X = m_min.X;
                m_hasGoodAim = false;
            }
            if (aimDir.Y < m_min.Y)
            {
                aimDir.Y = m_min.Y;
                m_hasGoodAim = false;
            }
            if (aimDir.X > m_max.X)
            {
                aimDir.X = m_max.X;
                m_hasGoodAim = false;
            }
            if (aimDir.Y > m_max.Y)
            {
                aimDir.Y = m_max.Y;
                m_hasGoodAim = false;
            }

            if (m_allowFlip == true)
            {
                // A flippable launcher faces left whenever the aim points left.
                m_flipped = aimDir.X < 0;
            }
            else
            {
                m_flipped = false;
            }

            m_animComp.setFlip(m_flipped);

            float angle = (float)Math.Atan2(aimDir.Y, aimDir.X);

            // The body's rotation is taken from the angle of its matrix applied to the unit X
            // vector and added to the aim angle.
            Vector2 lookDir = Vector2.Transform(new Vector2(1f, 0f), posComp.getMatrix());
            float lookAngle = (float)Math.Atan2(lookDir.Y, lookDir.X);

            angle += lookAngle;

            if (m_allowFlip == true)
            {
                // A flipped sprite is mirrored, so the part angle is mirrored too: aiming straight
                // left gives angle π and a part angle of 0.
                if (m_flipped == true)
                {
                    m_angle = Math.PI - angle;
                }
                else
                {
                    m_angle = angle;
                }
            }
            else
            {
                m_angle = angle;
            }

            Frame f = new Frame(Vector3.Zero, new Vector3(0, 0, MathHelper.ToDegrees((float)m_angle)), m_enabled);
            m_animComp.setEnabled(m_rotationPart, m_enabled);
            m_animComp.setFrame(m_rotationPart, f);

            // Fires only when trigger 1 is pressed, the cooldown is done and the launcher is
            // enabled.
            if (mci.getControlInfo().getTriggerStatus(1) > 0 && m_fireCountdown <= 0.0 && m_enabled)
            {
                Vector3 pos = posComp.getPosition();
                // Muzzle point: the offset plus the gun length along the clamped aim, rotated by
                // the body matrix and added to the body position with Z dropped.
                Vector3 shootPos = new Vector3(pos.X, pos.Y, 0) + Vector3.Transform(m_offset + new Vector3(aimDir.X * m_gunLength, aimDir.Y * m_gunLength, 0), posComp.getMatrix());

                GameResource resource = getGameResource();

                fire(shootPos, angle, mci);

                // Extra shots spread from -range up to but not including +range. With 4 extra
                // shots and a range of 0.2, the adjusts are -0.2, -0.1, 0 and 0.1, for five
                // projectiles in all.
                for (int i = 0; i < m_numScatter; i++)
                {
                    float adjust = -m_scatterRange + (m_scatterRange * 2f) * ((float)i / (float)m_numScatter);
                    fire(shootPos, angle + adjust, mci);
                }

                // Burst example: burst 3, fire rate 0.1 and delay 1 give three shots 0.1 s apart,
                // then a 1 s pause, after which the burst counter is full again.
                m_currentBurst--;
                m_fireCountdown = m_fireRate;

                if (m_currentBurst == 0 && m_burst != -1)
                {
                    m_fireCountdown = m_burstDelay;
                    m_currentBurst = m_burst;
                }

                if (m_soundCue != null)
                {
                    resource.getAudioManager().playCue(m_soundCue);
                }
            }
        }

        public override void sendMessage(Message msg)
        {
            if (msg is MessageControlInfo)
            {
                MessageControlInfo mci = (MessageControlInfo)msg;

                // Tints the part with the control manager's color on every control message,
                // whether or not the input is accepted.
                if (m_controlManager != null)
                {
                    System.Windows.Media.Color col = m_controlManager.getColor(m_controlTypeIndex, m_canSlide);
                    m_animComp.overridePartColor(m_rotationPart, col);
                }

                // Without a control manager, every control message is accepted.
                if (m_controlManager == null || m_controlManager.isValidFor(m_controlTypeIndex, mci.getPadIndex(), m_canSlide))
                {
                    tryFire(mci);
                }
            }
            else if (msg is MessageSetTeam)
            {
                if (getGameResource().getCurrentGameInfo().m_isTeamVs)
                {
                    // In team-vs games, team 2 spawns a variant name in which each '.' becomes
                    // '_team2.', so 'a.b' becomes 'a_team2.b'.
                    if (((MessageSetTeam)msg).getTeamId() == 2)
                    {
                        m_toShoot = m_toShoot.Replace(".", "_team2.");
                    }
                }
            }
        }
    }
}
