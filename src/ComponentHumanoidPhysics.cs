/*
 * Drives a walking, jumping and ducking character on Box2D. It computes the velocity by hand each
 * update and writes it to the body instead of applying forces. Two dynamic bodies share the same
 * feet line, a standing one and a shorter ducking one. update swaps them when the ducking state
 * changes, so m_body is always the active one, and keeps the inactive copy at the same place and
 * speed. Input arrives through MessageControlInfo and contacts through MessageContact; these set
 * ground and wall flags that update reads and then clears, so each update sees the contacts
 * reported since the previous one. Negative Y is up: jumps use a negative velocity, and ground
 * contacts have normals pointing toward negative Y.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;

namespace StickRun
{
    class ComponentHumanoidPhysics : GameComponent, IGameUpdateable
    {
        /// <summary>
        /// Speeds and accelerations scale with dt; e.g. with dt 1/60 an acceleration of 120 changes
        /// the walk speed by at most 2 per update.
        /// </summary>
        private const float s_maxSpeed = 12.0f;
        private const float s_maxSpeedDucking = 2.0f;
        private const float s_maxAcceleration = 120.0f;
        private const float s_maxAccelerationInAir = 24.0f;
        private const float s_maxAccelerationDucking = 12.0f;
        /// <summary>
        /// Negative because up is negative Y. The jump state lasts while the trigger is held, for
        /// up to s_jumpCancelableTime; an early release adds s_jumpCancelForce times dt to the
        /// upward velocity.
        /// </summary>
        private const float s_jumpVelocity = -27.2646f;
        private const float s_jumpCancelableTime = 0.425f;
        private const float s_jumpCancelForce = 300.0f;

        private Body m_body;
        private Body m_copyBody;

         /// <summary>
         /// Half of the "w" node; m_hHeight is likewise half of "h".
         /// </summary>
         private float m_hWidth;

         private float m_hHeight;

         /// <summary>
         /// Local Y of the feet; the lowest vertex of both bodies sits here, so swapping bodies
         /// never moves the feet.
         /// </summary>
         private float m_bottom;
        private float m_halfWayY;

         /// <summary>
         /// Half the ducking height. It defaults to half of m_hHeight, a quarter of the standing
         /// height; e.g. h 2 gives a full ducking height of 1.
         /// </summary>
         private float m_hDuckingHeight;

         private bool m_sleepInitially;

         ComponentPosition m_position;

         List<ComponentHumanPlayer> m_humanPlayers;

         ComponentAnimate m_animation;

        /// <summary>
        /// m_controlX is the stick's X, used as a fraction of the maximum speed. m_controlJump
        /// means the trigger is held, and m_newJump means it rose on the latest input. m_canJump is
        /// a ground-contact flag cleared at the end of every update.
        /// </summary>
        float m_controlX;
        bool m_controlJump;
        bool m_newJump;
        bool m_canJump;
        bool m_jumping;

        /// <summary>
        /// m_jumpTime counts held-jump time against s_jumpCancelableTime; m_timeInAir counts
        /// updates without ground contact, in dt units.
        /// </summary>
        float m_jumpTime;
        float m_timeInAir;

        /// <summary>
        /// Normalized ground contact normal; on the ground, update moves along the tangent
        /// perpendicular to it.
        /// </summary>
        Vector2 m_groundNormal;

        bool m_hitRight, m_hitLeft;

        Vector3 m_lastSafePlace;
        bool m_hasLastSafePlace;

        /// <summary>
        /// m_walkVelocity is the ramped speed along the ground or horizontally. m_jumpVelocity is
        /// the rising part of a jump, decayed by gravity. m_gravity is the accumulated fall speed
        /// while airborne.
        /// </summary>
        float m_walkVelocity;
        float m_jumpVelocity;

        float m_gravity;

        bool m_onGround;
        bool m_ducking;
        bool m_controlDuck;

        bool m_canGetUp;

        /// <summary>
        /// True while m_body holds the ducking body and m_copyBody holds the standing one.
        /// </summary>
        bool m_isSwitched;

        Vector3 m_duckingTargetingOffset;
        Vector3 m_standingTargetingOffset;

       

        /// <summary>
        /// Delays standing up in the air by one update; see the duck handling in update.
        /// </summary>
        bool m_getUpNextFrame;

        /// <summary>
        /// Set by raycastCallback during update's headroom ray cast.
        /// </summary>
        bool m_hitStatic;

        /// <summary>
        /// Kept in a field so one delegate instance serves every ray cast.
        /// </summary>
        RayCastCallback m_raycastCallback;

        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            
            m_hWidth = (node.getNode("w")).getValueF() / 2f;

            m_hHeight = (node.getNode("h")).getValueF() / 2f;

            m_bottom = (node.getNode("bottom")).getValueF();

            m_halfWayY = m_bottom - m_hHeight;

            DataNode attribute;

            // A missing "sleep_initially" node defaults to true; the value only decides whether
            // the ducking body may sleep.
            attribute = node.getNode("sleep_initially");
            if (attribute != null)
                m_sleepInitially = attribute.getValueB();
            else
                m_sleepInitially = true;

            attribute = node.getNode("duck_height");
            if (attribute != null)
                m_hDuckingHeight = attribute.getValueF()/2f;
            else
                m_hDuckingHeight = m_hHeight/2f;

            m_canJump = false;
            m_jumping = false;
            m_jumpTime = 0f;
            m_timeInAir = 0f;

            m_raycastCallback = new RayCastCallback(raycastCallback);
        }

        private void createMainBody()
        {
            PolygonShape shape = new PolygonShape();

            // Six-sided outline, pointed at top and bottom. The top point is 2*m_hHeight above the
            // feet, and the straight sides run from m_hHeight to 0.1*m_hHeight above them. The
            // points are listed counter-clockwise in Box2D's Y-up sense, as its polygon shapes
            // require; e.g. w 1, h 2, bottom 1 gives
            // (0,-1),(0.5,0),(0.5,0.9),(0,1),(-0.5,0.9),(-0.5,0).
            Vector2[] verts = { new Vector2(0, m_bottom - 2*m_hHeight),
                                new Vector2(m_hWidth, m_bottom - m_hHeight),  
                                new Vector2(m_hWidth, m_bottom - m_hHeight*0.1f), 
                                new Vector2(0, m_bottom),   
                                new Vector2(-m_hWidth, m_bottom - m_hHeight*0.1f),   
                                new Vector2(-m_hWidth, m_bottom - m_hHeight)   
                            };
            shape.Set(verts, verts.Length);

            BodyDef def = new BodyDef();
            def.type = BodyType.Dynamic;
            
            // The standing body never sleeps, and fixed rotation keeps it upright.
            def.allowSleep = false;
            def.fixedRotation = true;

            Vector3 pos = m_position.getPosition();
            def.position = new Vector2(pos.X, pos.Y);

            m_body = getGameResource().getPhysicsManager().getWorld().CreateBody(def);

            FixtureDef fixture = new FixtureDef();
            fixture.shape = shape;
            fixture.density = 1;
            fixture.friction = 1;

            m_body.CreateFixture(fixture);
            // User data is the root object, so contacts can be traced back to it.
            m_body.SetUserData(getRootObject());
        }

        private void createDuckBody()
        {
            
             PolygonShape shape = new PolygonShape();

            // Same outline as the standing body but built from m_hDuckingHeight, so the width and
            // the feet line match.
            Vector2[] verts = { new Vector2(0, m_bottom - 2*m_hDuckingHeight),
                                new Vector2(m_hWidth, m_bottom - m_hDuckingHeight),  
                                new Vector2(m_hWidth, m_bottom - m_hDuckingHeight*0.1f), 
                                new Vector2(0, m_bottom),   
                                new Vector2(-m_hWidth, m_bottom - m_hDuckingHeight*0.1f),   
                                new Vector2(-m_hWidth, m_bottom - m_hDuckingHeight)   
                            };
            shape.Set(verts, verts.Length);

             BodyDef def = new BodyDef();
            def.type = BodyType.Dynamic;
            
            def.allowSleep = m_sleepInitially;
            def.fixedRotation = true;

            Vector3 pos = m_position.getPosition();
            def.position = new Vector2(pos.X, pos.Y);

            m_copyBody = getGameResource().getPhysicsManager().getWorld().CreateBody(def);

            FixtureDef fixture = new FixtureDef();
            fixture.shape = shape;
            fixture.density = 1;
            fixture.friction = 1;

            m_copyBody.CreateFixture(fixture);
            m_copyBody.SetUserData(getRootObject());
        }

        public override void linkup()
        {
            GameObject rootObject = getRootObject();
            m_position = (ComponentPosition)rootObject.getComponent("position");
            m_animation = (ComponentAnimate)rootObject.getComponent("animate_character");

            // Both bodies start at the position component's location; the ducking copy starts
            // inactive and the standing body asleep.
            createMainBody();
            createDuckBody();

            m_copyBody.SetActive(false);
            m_body.SetAwake(false);

            // The player list is filled only on the first linkup.
            if(m_humanPlayers == null)
            {
                m_humanPlayers = new List<ComponentHumanPlayer>();
                foreach(GameComponent humanPlayer in getObjectManager().getComponentsByComponentName("human_player"))
                {
                    m_humanPlayers.Add((ComponentHumanPlayer)humanPlayer);
                }
            }

            m_standingTargetingOffset = Vector3.Zero;

            m_duckingTargetingOffset = m_standingTargetingOffset;

            // The ducking offset is the drop in full height, downward because positive Y is down;
            // e.g. h 2 with duck height 1 gives Y + 1.
            m_duckingTargetingOffset.Y += (m_hHeight - m_hDuckingHeight)*2; 

            registerAll();
        }

        private void registerAll()
        {
            getGameResource().getUpdateManager().addUpdatable(this);
        }

        public override void unregisterAll()
        {
            // Destroys both bodies, then removes the component from the update manager.
            m_body.GetWorld().DestroyBody(m_body);
            m_copyBody.GetWorld().DestroyBody(m_copyBody);

            deactivate();
        }

        private void deactivate()
        {
            getGameResource().getUpdateManager().removeUpdatable(this);
        }

        public Body getBody()
        {
            return m_body;
        }

        /// <summary>
        /// Box2D ray-cast callback. Returning 0 ends the cast at a static fixture and records the
        /// hit; returning 1 passes over any other fixture and continues.
        /// </summary>
        public float raycastCallback(Fixture f, Vector2 point, Vector2 normal, float fraction)
        {
            if (f.GetBody().GetType() == BodyType.Static)
            {
                m_hitStatic = true;
                return 0f;
            }
            else
                return 1f;
        }

        public void update(double dt)
        {
            // Swaps only when the wanted state differs from the current body, that is ducking on
            // the standing body or standing on the ducking body; after a swap the new m_body is
            // active and the other inactive.
            if (!m_isSwitched)
            {
                if (m_ducking)
                {
                    Body temp = m_copyBody;
                    m_copyBody = m_body;
                    m_body = temp;

                    m_isSwitched = true;

                    m_copyBody.SetActive(false);
                    m_body.SetActive(true);
                }
            }
            else
            {
                if (!m_ducking)
                {
                    Body temp = m_copyBody;
                    m_copyBody = m_body;
                    m_body = temp;

                    m_isSwitched = false;

                    m_copyBody.SetActive(false);
                    m_body.SetActive(true);
                }
            }

            float delta = (float)dt;

            

            // The position component follows the active body, read before this update's velocity
            // is set.
            m_position.setPosition(new Vector3(m_body.GetPosition(), 0));

            Vector2 velocity = Vector2.Zero;
            // While ducking, casts a ray from the feet up to where the standing body's top would
            // be, and any static fixture on that line blocks standing up; e.g. pos.Y 5, bottom 1
            // and hHeight 1 cast from y 6 to y 4.
            if (m_ducking)
            {
                Vector3 pos = m_position.getPosition();

                m_hitStatic = false;
                getGameResource().getPhysicsManager().getWorld().RayCast(m_raycastCallback, new Vector2(pos.X, pos.Y+m_bottom), new Vector2(pos.X, pos.Y+m_bottom- 2*m_hHeight));

                if (m_hitStatic)
                    m_canGetUp = false;
                else
                    m_canGetUp = true;
            }
            else
                m_canGetUp = true;

            // Animation priority: jumping first, then grounded duck or walk, then airborne wall
            // slide or fall.
            if (m_jumping)
            {
                m_animation.setAnimation("jump");
            }
            else if (m_canJump)
            {
                m_timeInAir = 0;
                if (m_ducking)
                {
                    // duck_walk needs the stick beyond 0.2 while the body's speed is at most twice
                    // the stick value, e.g. stick 0.5 allows up to 1.0.
                    if (Math.Abs(m_controlX) > 0.2f && Math.Abs(m_controlX*2) >= Math.Abs(m_body.GetLinearVelocity().X)) 
                        m_animation.setAnimation("duck_walk");
                    else
                        m_animation.setAnimation("duck");
                }
                else
                {
                    if (Math.Abs(m_controlX) > 0.0f)
                        m_animation.setAnimation("walk");
                    else
                        m_animation.setAnimation("stand");
                }
            }
            else
            {
                m_timeInAir += delta;

                // The two wall-slide names swap with the animation's flip state, so the same wall
                // side maps to opposite names when flipped.
                if (m_hitLeft || m_hitRight)
                {
                    if (m_animation.isFlipped())
                    {
                        if (m_hitRight)
                            m_animation.setAnimation("wall_slide");
                        else
                            m_animation.setAnimation("wall_slide_i");
                    }
                    else
                    {
                        if (m_hitRight)
                            m_animation.setAnimation("wall_slide_i");
                        else
                            m_animation.setAnimation("wall_slide");
                    }
                    
                }
                else
                {
                    if(m_timeInAir > 0.25 || m_body.GetLinearVelocity().Y < 0) //0.25 is a hack. Without the delay the character slides on the ground
                        m_animation.setAnimation("jump");
                }
                
            }

            float maxSpeed = s_maxSpeed;
            if (m_ducking)
                maxSpeed = s_maxSpeedDucking;

            // E.g. full stick gives 12 when standing; when ducking it gives 2, halved below to 1.
            float targetSpeed = m_controlX * maxSpeed;

            // In the air, pushing into a touched wall yields zero target speed.
            if (!m_canJump)
            {
                if (targetSpeed < 0f && m_hitLeft)
                    targetSpeed = 0f;

                if (targetSpeed > 0f && m_hitRight)
                    targetSpeed = 0f;
            }

            if (m_ducking) //Halfway down the slope is crappy - so halve player speed.
                targetSpeed *= 0.5f;

            // In the air, the airborne acceleration wins even while ducking.
            float acceleration = s_maxAcceleration;
            if (!m_onGround)
                acceleration = s_maxAccelerationInAir;
            else if (m_ducking)
                acceleration = s_maxAccelerationDucking;

            // Moves m_walkVelocity toward the target by at most delta*acceleration without
            // overshooting; e.g. on the ground at dt 1/60 it moves 2 per update, so 0 to 12 takes
            // 6 updates, and in the air 0.4.
            float speedDiff = targetSpeed - m_walkVelocity;

            float maxChange = delta * acceleration;

            float change = Math.Min(Math.Abs(speedDiff), maxChange) * Math.Sign(speedDiff);

            m_walkVelocity += change;

            // Airborne vertical speed is m_gravity plus m_jumpVelocity. While the jump part is
            // negative (rising), gravity decays it and the gravity just added to m_gravity is
            // taken back, so gravity counts once. When the jump part passes zero, the leftover
            // moves into m_gravity.
            if (!m_onGround)
            {
                m_groundNormal.Y = 1;
                m_gravity += PhysicsManager.s_gravity * delta;
                if (m_jumpVelocity < 0.0f)
                {
                    m_jumpVelocity += PhysicsManager.s_gravity * delta;
                    m_gravity -= PhysicsManager.s_gravity * delta;
                }

                if (m_jumpVelocity > 0.0f)
                {
                    m_gravity += m_jumpVelocity;
                    m_jumpVelocity = 0.0f;
                }


                velocity = new Vector2(m_walkVelocity, m_gravity);
            }
            else
            {
                m_gravity = 0;
                // On the ground, the walk speed goes along the tangent (-n.Y, n.X); flat ground
                // with normal (0,-1) gives (w, 0).
                velocity = new Vector2(-m_groundNormal.Y * m_walkVelocity, m_groundNormal.X * m_walkVelocity);
                if (!m_jumping)
                    m_jumpVelocity = 0f;
            }


            // On the ground this is zero unless a jump is in progress.
            velocity.Y += m_jumpVelocity;

            // The velocity is set directly each update, replacing the solver's result.
            m_body.SetLinearVelocity(velocity);

            //adjust velocity for body animation
            if (m_animation.isFlipped())
                velocity.X = velocity.X * -1;

            // Magnitude capped at s_maxSpeed with the sign kept; the vertical part is dropped.
            m_animation.setBodyVelocity(new Vector2(Math.Min(Math.Abs(velocity.X), s_maxSpeed)*Math.Sign(velocity.X), 0));

            // Jump input is ignored while ducking under a static obstacle.
            if (m_controlJump && m_canGetUp)
            {
                if (m_canJump || m_jumping)
                {
                    // Holding past s_jumpCancelableTime ends the jump state; the upward velocity
                    // already given keeps decaying under gravity.
                    if (m_jumpTime > s_jumpCancelableTime)
                    {
                        m_jumping = false;
                        m_jumpTime = 0.0f;
                    }
                    else
                    {
                        // Only a fresh press starts a jump; a trigger still held from before keeps
                        // counting m_jumpTime instead.
                        if (!m_jumping && m_newJump)
                        {
                            m_jumping = true;
                            m_canJump = false;
                            m_jumpVelocity = s_jumpVelocity;
                            m_gravity = 0f;
                            m_jumpTime = 0.0f;
                        }
                        m_jumpTime += delta;
                    }

                }

                // Wall jump: airborne, fresh press and touching a wall give jump velocity and full
                // speed away from the wall, e.g. a wall on the right gives walk -12.
                if (!m_onGround && m_newJump && (m_hitRight || m_hitLeft))
                {
                    m_jumpVelocity = s_jumpVelocity;
                    m_canJump = false;
                    m_jumpTime = 0f;
                    if (m_hitRight)
                        m_walkVelocity = -s_maxSpeed;
                    else
                        m_walkVelocity = s_maxSpeed;
                }
            }
            else
            {
                // Releasing the trigger, or losing headroom, cuts a rising jump. Because m_jumping
                // is cleared here, the cut applies on one update only; e.g. at dt 1/60 it adds 5
                // to -27.26.
                if (m_jumping)
                {
                    m_jumping = false;
                    m_jumpTime = 0.0f;
                    if(m_jumpVelocity < 0.0f )
                        m_jumpVelocity += s_jumpCancelForce * delta;
                }
            }

            // Ducking starts only on the ground when not jumping. With duck held in the air,
            // standing up needs headroom on two updates in a row through m_getUpNextFrame.
            if (m_controlDuck)
            {
                if (m_onGround && !m_jumping)
                {
                    m_ducking = true;
                    m_getUpNextFrame = false;
                }
                else
                {
                    if (m_canGetUp)
                    {
                        if (m_getUpNextFrame)
                        {
                            m_ducking = false;
                        }
                         m_getUpNextFrame = true;
                    }
                }
            }
            else
            {
                // Without duck input the character stands up as soon as there is headroom; the
                // body swap happens at the start of the next update.
                if (m_canGetUp)
                {
                    m_ducking = false;
                }
            }

            // Keeps the inactive body in step, so a later swap starts from the same place and
            // speed.
            m_copyBody.Position = m_body.Position;
            m_copyBody.SetLinearVelocity(m_body.GetLinearVelocity());

            // Contact flags last one update: cleared here and set again by MessageContact before
            // the next update.
            m_canJump = false;
            m_onGround = false;
            m_hitRight = false;
            m_hitLeft = false;
            
        }

        public override void sendMessage(Message msg)
        {
            MessageContact contact = msg as MessageContact;

            if (contact != null)
            {
                // Only contacts that are touching and carry an impulse count.
                if (!contact.isTouching())
                    return;

                if (!contact.hasImpulse())
                    return;

                Vector2 normal = contact.getWorldNormal();

                if (normal.Y < 0)
                {
                    // A normal more than halfway upward (Y below -0.5) counts as ground.
                    if (normal.Y < -0.5f)
                    {
                        m_canJump = true;
                        m_onGround = true;
                        m_groundNormal = normal;

                        // Normalized so that the tangent velocity in update has the walk speed's
                        // magnitude; a zero normal is left as it is.
                        if (m_groundNormal.Length() > 0)
                            m_groundNormal.Normalize();

                        GameObject other = (GameObject)(contact.getOther());

                        // The safe position is recorded only when standing on these object types;
                        // getSafePosition returns the latest one.
                        if (other.getTypeName() == "ground__" ||
                            other.getTypeName() == "static_ground" || 
                            other.getTypeName() == "block")
                        {
                            m_lastSafePlace = m_position.getPosition();
                            m_hasLastSafePlace = true;
                        }

                    }
                }

                // A downward-pointing normal (a ceiling) cancels any upward jump velocity.
                if (normal.Y > 0)
                {
                    if (m_jumpVelocity <= 0f)
                        m_jumpVelocity = 0f;
                }

                // Normals beyond 0.5 in X mark a wall on the right (normal toward negative X) or
                // on the left; one contact can set both ground and wall flags.
                if (normal.X < -0.5f)
                {
                    m_hitRight = true;
                }

                if (normal.X > 0.5f)
                {
                    m_hitLeft = true;
                }

                return;
            }
            
            MessageControlInfo controlInfoMessage = msg as MessageControlInfo;

            if (controlInfoMessage != null)
            {
                IControlInfo controlInfo = controlInfoMessage.getControlInfo();

                m_controlX = controlInfo.getStickStatus(0).X;

                // True only when trigger 0 rose above its previous value; holding it steady gives
                // false.
                m_newJump = (controlInfo.getTriggerStatus(0) > 0.0f &&
                    controlInfo.getTriggerStatus(0) > controlInfo.getTriggerStatusPrev(0));

                m_controlJump = (controlInfo.getTriggerStatus(0) > 0.0f);
                // Stick Y below -0.3 requests ducking.
                m_controlDuck = (controlInfo.getStickStatus(0).Y < -0.3f);
                

                return;           
            }

            MessageSetCollisionGroup groupMessage = msg as MessageSetCollisionGroup;

            // Writes group-1 as the Box2D group index on the first fixture of both bodies, each
            // created with a single fixture; e.g. group 0 gives -1, and in Box2D fixtures sharing
            // a negative group never collide with each other.
            if (groupMessage != null)
            {
                Fixture fixture = m_body.GetFixtureList();
                Filter filter = new Filter();

                fixture.GetFilterData(ref filter);

                filter.groupIndex = (short)(groupMessage.getGroup()-1);
                fixture.SetFilterData(ref filter);

                 fixture = m_copyBody.GetFixtureList();

                fixture.GetFilterData(ref filter);

                filter.groupIndex =(short)(groupMessage.getGroup()-1);
                fixture.SetFilterData(ref filter);

            }

            // Moves only the active body and clears all three velocity parts; the copy catches up
            // at the end of the next update.
            if(msg is MessageTeleport)
            {
                MessageTeleport tele = (MessageTeleport)msg;

                Vector3 pos = tele.getPosition();

                m_body.Position = new Vector2(pos.X, pos.Y);
                m_body.Rotation = tele.getAngle();

                m_body.SetLinearVelocity(Vector2.Zero);

                m_walkVelocity = 0;
                m_jumpVelocity = 0;
                m_gravity = 0;
            }

            if(msg is MessagePush)
            {
                MessagePush push = (MessagePush)msg;
                // The offset is converted from body space to a world point before the impulse is
                // applied to the active body.
                m_body.ApplyLinearImpulse(push.getVelocity(), m_body.GetWorldPoint(push.getOffset()));
            }

        }

        public bool hasSafePosition()
        {
            return m_hasLastSafePlace;
        }

        public Vector3 getSafePosition()
        {
            return m_lastSafePlace;
        }

        /// <summary>
        /// Sets the collision mask on both bodies' fixtures and returns the active body's previous
        /// mask, so a caller can restore it later.
        /// </summary>
        public ushort setFilterMask(ushort newMask)
        {
            Fixture fixture = m_body.GetFixtureList();
            Filter filter = new Filter();

            fixture.GetFilterData(ref filter);

            ushort oldMask = filter.maskBits;
            filter.maskBits = newMask;
            fixture.SetFilterData(ref filter);

            fixture = m_copyBody.GetFixtureList();

            fixture.GetFilterData(ref filter);

            filter.maskBits = newMask;
            fixture.SetFilterData(ref filter);
            return oldMask;
        }

    }
}
