/*
 * Wraps a Box2D world and acts as its contact listener. update advances the simulation. During
 * that step, BeginContact and PostSolve give each touching body's user data, when it is a
 * GameObject, a MessageContact naming the other body's user data. EndContact and PreSolve do
 * nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Microsoft.Xna.Framework;
using Box2D.XNA;

namespace StickRun
{
    class PhysicsManager : IContactListener
    {
        /// <summary>
        /// Positive Y, so gravity pulls toward larger Y, which is downward in screen coordinates.
        /// </summary>
        public const float s_gravity = 32.076f * 1.0f;

        private World world;

        /// <summary>
        /// Each category is a separate bit, so categories can be combined into collision masks.
        /// </summary>
        public static ushort s_staticCategory = 0X0008;
        public static ushort s_particleCategory = 0X0004;
        public static ushort s_bulletCategory = 0X0002;
        public static ushort s_worldCategory = 0X0001;

        public PhysicsManager()
        {
            // The second argument enables body sleeping.
            world = new World(new Vector2(0.0f, s_gravity), true);
            world.ContactListener = this;
        }

        public void update(double dt)
        {
            // Uses ten velocity iterations and ten position iterations per step.
            this.world.Step((float)dt, 10, 10);
        }

        public World getWorld()
        {
            return this.world;
        }

        public static Matrix getOrientationMatrix(Body body)
        {
            Transform t;
            body.GetTransform(out t);
            Mat22 m = t.R;
            // Yields the XNA row-vector form of the body rotation, the same as
            // Matrix.CreateRotationZ of its angle. At 90 degrees col1 is (0,1) and col2 is (-1,0),
            // which gives M12 = 1 and M21 = -1.
            return new Matrix(m.col1.X, -m.col2.X, 0, 0,
                        -m.col1.Y, m.col2.Y, 0, 0,
                        0, 0, 1, 0,
                        0, 0, 0, 1);
        }

        public void BeginContact(Contact contact)
        {
            Object userDataA = contact.GetFixtureA().GetBody().GetUserData();
            Object userDataB = contact.GetFixtureB().GetBody().GetUserData();
            GameObject objA = userDataA as GameObject;
            if (objA != null)
            {
                objA.sendMessage(new MessageContact(userDataB,  contact));
            }

            GameObject objB = userDataB as GameObject;

            if (objB != null)
            {
                objB.sendMessage(new MessageContact(userDataA, contact));
            }

        }

        public void EndContact(Contact contact)
        {
        }

        public void PreSolve(Contact contact, ref Manifold oldManifold)
        {
            
        }

        public void PostSolve(Contact contact, ref ContactImpulse impulse)
        {
            Fixture A = contact.GetFixtureA();
            Fixture B = contact.GetFixtureB();
            if (A == null || B == null)
            {
                return;
            }
            Object userDataA = A.GetBody().GetUserData();
            Object userDataB = B.GetBody().GetUserData();

            // Each message names the other body. mesB, flagged true, goes to A; mesA, flagged
            // false, goes to B; both share the same impulse.
            MessageContact mesB = new MessageContact(userDataB, contact, ref impulse, true);
            MessageContact mesA = new MessageContact(userDataA, contact, ref impulse, false);

            GameObject objA = userDataA as GameObject;
            if (objA != null)
            {
                objA.sendMessage( mesB );
            }

            GameObject objB = userDataB as GameObject;

            if (objB != null)
            {
                objB.sendMessage( mesA);
            }


        }
    }
}
