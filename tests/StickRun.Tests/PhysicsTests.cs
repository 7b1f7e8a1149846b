/*
 * Checks the Box2D.XNA physics rules the game relies on; each test builds its own World with
 * gravity along positive Y. A Recorder listener logs every contact callback in order, along with
 * the contacts that began and each PostSolve's world normal. The tests compare those logs and body
 * positions after fixed 1/60 s steps. FreeFall gives the exact position that step scheme yields
 * for a body falling freely, so falls can be checked to three decimals. The cases cover resting
 * contact, collision filtering, sensors, ray casts and splitting a concave outline into convex
 * fixtures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Box2D.XNA;
using Box2D.XNA.Contributions.Utilities.ConvexDecomposition;
using Microsoft.Xna.Framework;
using Xunit;

namespace StickRun.Tests
{
    /// <summary>
    /// The rules of the Box2D.XNA stand-in (stubs/Box2D) that the game rests on. As in the game, Y
    /// grows downward and gravity is positive Y.
    /// </summary>
    public class PhysicsTests
    {
        private const float Gravity = 32.076f;
        private const float Dt = 1 / 60f;

        /// <summary>
        /// Events keeps the order of all four callback kinds, while Begun and PostSolved keep the
        /// contact objects, so tests can see which body is fixture A.
        /// </summary>
        private class Recorder : IContactListener
        {
            public readonly List<string> Events = new List<string>();
            public readonly List<Contact> Begun = new List<Contact>();
            public readonly List<Vector2> PostSolveNormals = new List<Vector2>();
            public readonly List<Contact> PostSolved = new List<Contact>();

            public void BeginContact(Contact contact)
            {
                Events.Add("begin");
                Begun.Add(contact);
            }

            public void EndContact(Contact contact)
            {
                Events.Add("end");
            }

            public void PreSolve(Contact contact, ref Manifold oldManifold)
            {
                Events.Add("presolve");
            }

            public void PostSolve(Contact contact, ref ContactImpulse impulse)
            {
                Events.Add("postsolve");
                WorldManifold manifold;
                contact.GetWorldManifold(out manifold);
                // In Box2D the world normal points from fixture A to fixture B, which the resting
                // test checks against each stored contact.
                PostSolveNormals.Add(manifold._normal);
                PostSolved.Add(contact);
            }
        }

        private static World NewWorld(Recorder recorder)
        {
            World world = new World(new Vector2(0, Gravity), true);
            world.ContactListener = recorder;
            return world;
        }

        /// <summary>
        /// Creates one body with a single box fixture of density 1, centred on the given position,
        /// with its four corners listed in order around the box.
        /// </summary>
        private static Body AddBox(World world, BodyType type, Vector2 position, float halfWidth, float halfHeight, bool sensor = false)
        {
            BodyDef def = new BodyDef();
            def.type = type;
            def.position = position;
            Body body = world.CreateBody(def);
            PolygonShape shape = new PolygonShape();
            Vector2[] corners =
            {
                new Vector2(-halfWidth, -halfHeight), new Vector2(halfWidth, -halfHeight),
                new Vector2(halfWidth, halfHeight), new Vector2(-halfWidth, halfHeight),
            };
            shape.Set(corners, corners.Length);
            FixtureDef fixtureDef = new FixtureDef();
            fixtureDef.shape = shape;
            fixtureDef.density = 1;
            fixtureDef.isSensor = sensor;
            body.CreateFixture(fixtureDef);
            return body;
        }

        /// <summary>
        /// Where semi-implicit Euler under gravity puts a body that started at rest, after n steps.
        /// </summary>
        private static float FreeFall(float startY, int steps)
        {
            // Semi-implicit Euler sets v_k = k·g·dt and then y_k = y_(k−1) + v_k·dt, so the drop
            // is g·dt²·(1+…+n) = g·dt²·n(n+1)/2; for 20 steps that is 32.076/3600 · 210 ≈ 1.871.
            return startY + Gravity * Dt * Dt * steps * (steps + 1) / 2;
        }

        [Fact]
        public void BodyFallsAndRestsOnStaticBox_PostSolveEveryStep_NormalFromAToB()
        {
            Recorder recorder = new Recorder();
            World world = NewWorld(recorder);
            // The ground spans y 9 to 11, so the box, with half height 0.5, rests when its centre
            // is at 8.5.
            Body ground = AddBox(world, BodyType.Static, new Vector2(0, 10), 10, 1);
            Body box = AddBox(world, BodyType.Dynamic, new Vector2(0, 5), 0.5f, 0.5f);

            int stepsTouching = 0;
            for (int i = 1; i <= 180; i++)
            {
                int before = recorder.PostSolved.Count;
                world.Step(Dt, 10, 10);
                // After 20 steps the box centre is near 6.871 and its bottom near 7.371, above the
                // ground top at 9, so its position must still equal free fall.
                if (i == 20)
                {
                    Assert.Equal(FreeFall(5, 20), box.Position.Y, 3);
                }
                // Once contact has begun, each step must report exactly one PostSolve for this
                // single pair.
                if (recorder.Begun.Count > 0)
                {
                    stepsTouching++;
                    Assert.Equal(before + 1, recorder.PostSolved.Count);
                }
            }

            Assert.True(Math.Abs(box.Position.Y - 8.5f) < 0.02f);
            Assert.True(box.GetLinearVelocity().Length() < 0.05f);
            // One begin and no end mean the box settles without ever bouncing clear of the ground.
            Assert.Equal(1, recorder.Events.Count(e => e == "begin"));
            Assert.DoesNotContain("end", recorder.Events);
            // Contact must last for most of the 180 steps.
            Assert.True(stepsTouching > 100);
            for (int i = 0; i < recorder.PostSolved.Count; i++)
            {
                // The expected normal points up (−Y) when the ground is A and down when the box is
                // A.
                bool groundIsA = recorder.PostSolved[i].GetFixtureA().GetBody() == ground;
                Vector2 expected = groundIsA ? new Vector2(0, -1) : new Vector2(0, 1);
                Assert.True(Vector2.Distance(expected, recorder.PostSolveNormals[i]) < 0.01f);
            }
        }

        /// <summary>
        /// Each row gives the ground's category, mask and group, then the box's, then whether they
        /// collide. A shared nonzero group decides alone: −2/−2 never collide, and 3/3 collide even
        /// with masks of 0. Otherwise each category must hit the other's mask: a box mask of 0x0007
        /// misses ground category 0x0008, and a ground mask of 0x0006 misses box category 0x0001.
        /// Groups −1 and −2 differ, so the full masks apply and the bodies collide.
        /// </summary>
        [Theory]
        [InlineData(0x0008, 0xFFFF, 0, 0x0001, 0xFFFF, 0, true)]
        [InlineData(0x0008, 0xFFFF, 0, 0x0001, 0x0007, 0, false)]
        [InlineData(0x0008, 0x0006, 0, 0x0001, 0xFFFF, 0, false)]
        [InlineData(0x0008, 0xFFFF, -2, 0x0001, 0xFFFF, -2, false)]
        [InlineData(0x0008, 0x0000, 3, 0x0001, 0x0000, 3, true)]
        [InlineData(0x0008, 0xFFFF, -1, 0x0001, 0xFFFF, -2, true)]
        public void GroupAndMaskFiltering(int groundCategory, int groundMask, int groundGroup, int boxCategory, int boxMask, int boxGroup, bool collide)
        {
            Recorder recorder = new Recorder();
            World world = NewWorld(recorder);
            Body ground = AddBox(world, BodyType.Static, new Vector2(0, 10), 10, 1);
            Body box = AddBox(world, BodyType.Dynamic, new Vector2(0, 7), 0.5f, 0.5f);
            SetFilter(ground, groundCategory, groundMask, groundGroup);
            SetFilter(box, boxCategory, boxMask, boxGroup);

            for (int i = 0; i < 60; i++)
            {
                world.Step(Dt, 10, 10);
            }

            // A box that collides rests at 8.5; one that passes through falls to about 23.3 after
            // 60 steps, well past 9.
            Assert.Equal(collide, box.Position.Y < 9);
            Assert.Equal(collide ? 1 : 0, recorder.Events.Count(e => e == "begin"));
        }

        private static void SetFilter(Body body, int category, int mask, int group)
        {
            Fixture fixture = body.GetFixtureList();
            Filter filter = new Filter();
            // Reading the current filter first keeps any filter field not set below.
            fixture.GetFilterData(ref filter);
            filter.categoryBits = (ushort)category;
            filter.maskBits = (ushort)mask;
            filter.groupIndex = (short)group;
            fixture.SetFilterData(ref filter);
        }

        [Fact]
        public void SensorReportsBeginAndEndOnly_AndDoesNotStopTheBody()
        {
            Recorder recorder = new Recorder();
            World world = NewWorld(recorder);
            // The sensor spans y 4 to 6; the small box falls straight through it within 60 steps,
            // reaching about 16.3.
            Body sensor = AddBox(world, BodyType.Static, new Vector2(0, 5), 1, 1, sensor: true);
            Body box = AddBox(world, BodyType.Dynamic, new Vector2(0, 0), 0.25f, 0.25f);

            for (int i = 0; i < 60; i++)
            {
                world.Step(Dt, 10, 10);
            }

            // A sensor contact must give only begin and end, never presolve or postsolve.
            Assert.Equal(new[] { "begin", "end" }, recorder.Events);
            Contact contact = recorder.Begun[0];
            Assert.True(contact.GetFixtureA().GetBody() == sensor || contact.GetFixtureB().GetBody() == sensor);
            // The sensor exerts no force, so the box's fall must match free fall exactly.
            Assert.Equal(FreeFall(0, 60), box.Position.Y, 3);
        }

        [Fact]
        public void RayCastStopsAtStaticFixtureWhenCallbackReturnsZero()
        {
            // No listener is set and no step is run, so the ray sees the bodies where they were
            // placed.
            World world = new World(new Vector2(0, Gravity), true);
            Body moving = AddBox(world, BodyType.Dynamic, new Vector2(3, 0), 0.5f, 0.5f);
            Body wall = AddBox(world, BodyType.Static, new Vector2(6, 0), 0.5f, 0.5f);
            AddBox(world, BodyType.Static, new Vector2(9, 0), 0.5f, 0.5f);
            List<Tuple<Body, Vector2, Vector2, float>> reported = new List<Tuple<Body, Vector2, Vector2, float>>();

            world.RayCast((fixture, point, normal, fraction) =>
            {
                reported.Add(Tuple.Create(fixture.GetBody(), point, normal, fraction));
                // Returning 1 lets the ray pass the dynamic box; returning 0 at the first static
                // fixture ends the cast, so the box at x 9 is never reported.
                return fixture.GetBody().GetType() == BodyType.Static ? 0 : 1;
            }, new Vector2(0, 0), new Vector2(12, 0));

            Assert.Equal(2, reported.Count);
            Assert.Same(moving, reported[0].Item1);
            Assert.Same(wall, reported[1].Item1);
            // The ray must hit the wall's left face at x 5.5 with normal (−1,0), at fraction
            // 5.5/12 ≈ 0.458 along the 12-long ray.
            Assert.True(Vector2.Distance(new Vector2(5.5f, 0), reported[1].Item2) < 1e-4f);
            Assert.True(Vector2.Distance(new Vector2(-1, 0), reported[1].Item3) < 1e-4f);
            Assert.Equal(5.5f / 12, reported[1].Item4, 4);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ConcaveOutlineBecomesConvexFixturesThatCollide(bool reversed)
        {
            // A cup: two walls from y 0 to 4 and a floor whose top is at y 3 (Y grows downward).
            Vector2[] outline =
            {
                new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 3), new Vector2(4, 3),
                new Vector2(4, 0), new Vector2(5, 0), new Vector2(5, 4), new Vector2(0, 4),
            };
            // Running both windings checks that the decomposition accepts either point order.
            if (reversed)
            {
                Array.Reverse(outline);
            }
            Recorder recorder = new Recorder();
            World world = NewWorld(recorder);
            BodyDef def = new BodyDef();
            def.type = BodyType.Static;
            Body cup = world.CreateBody(def);
            FixtureDef fixtureDef = new FixtureDef();
            fixtureDef.friction = 0.5f;
            // Splits the concave outline and adds the convex pieces to the cup body as its
            // fixtures.
            Polygon.DecomposeConvexAndAddTo(new Polygon(outline), cup, fixtureDef);
            Body inside = AddBox(world, BodyType.Dynamic, new Vector2(2.5f, 1), 0.25f, 0.25f);
            // This box starts above the left wall, whose top is at y 0.
            Body onWall = AddBox(world, BodyType.Dynamic, new Vector2(0.5f, -2), 0.25f, 0.25f);

            for (int i = 0; i < 120; i++)
            {
                world.Step(Dt, 10, 10);
            }

            int fixtures = 0;
            for (Fixture f = cup.GetFixtureList(); f != null; f = f.GetNext())
            {
                fixtures++;
            }
            // The 8 outline points must give 6 fixtures, as many as the triangles of an 8-point
            // polygon.
            Assert.Equal(outline.Length - 2, fixtures);
            // The inside box lands on the floor top at 3, so its centre is at 3 − 0.25 = 2.75; the
            // wall box rests at 0 − 0.25 = −0.25.
            Assert.True(Math.Abs(inside.Position.Y - 2.75f) < 0.02f);
            Assert.True(Math.Abs(onWall.Position.Y - -0.25f) < 0.02f);
        }
    }
}
