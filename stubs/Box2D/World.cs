// Small stand-in replacement for the Box2D.XNA physics library: the world, its step, contact bookkeeping and ray casts.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    /// <summary>
    /// Told about each fixture a ray crosses. Return -1 to ignore the fixture, 0 to end the cast, a
    /// fraction to clip the ray there, or 1 to go on.
    /// </summary>
    public delegate float RayCastCallback(Fixture fixture, Vector2 point, Vector2 normal, float fraction);

    internal static class Settings
    {
        /// <summary>Shapes this close count as touching, so resting contacts persist from step to step.</summary>
        public const float ContactMargin = 0.01f;
        /// <summary>Overlap of the contact margin left uncorrected, so resting bodies stay touching.</summary>
        public const float LinearSlop = 0.005f;
        /// <summary>Share of the remaining overlap removed by each position iteration.</summary>
        public const float Baumgarte = 0.2f;
        /// <summary>The largest push apart of one contact point in one position iteration.</summary>
        public const float MaxCorrection = 0.2f;
        /// <summary>Approach speeds below this do not bounce.</summary>
        public const float RestitutionThreshold = 1.0f;
        /// <summary>
        /// A moving polygon's face is taken as the reference against a static polygon only when it
        /// finds them this much further apart than the static polygon's best face.
        /// </summary>
        public const float StaticFacePreference = 0.1f;
        /// <summary>The most positions tried along a fast body's path in one step.</summary>
        public const int MaxSweepSamples = 256;
        /// <summary>A contact point that moved less than this on its body keeps its impulses.</summary>
        public const float WarmStartDistance = 0.05f;
    }

    public class World
    {
        private sealed class ContactConstraint
        {
            public Contact Contact;
            public Body BodyA;
            public Body BodyB;
            public float InvMassA, InvIA, InvMassB, InvIB;
            public Vector2 Normal;
            public float Friction;
            public int Count;
            public ConstraintPoint[] Points = new ConstraintPoint[2];
        }

        private struct ConstraintPoint
        {
            public Vector2 RA, RB;
            public float NormalMass, TangentMass, VelocityBias;
            public float NormalImpulse, TangentImpulse;
        }

        private struct RayHit
        {
            public Fixture Fixture;
            public float Fraction;
            public Vector2 Normal;
            public int Order;
        }

        private readonly Vector2 _gravity;
        private Body _bodyList;
        private readonly Dictionary<long, Contact> _contacts = new Dictionary<long, Contact>();
        private int _fixtureCount;
        private int _stamp;
        private float _previousDt;
        private bool _locked;

        /// <summary>
        /// doSleep is accepted for the callers; bodies here sleep only when told to.
        /// </summary>
        public World(Vector2 gravity, bool doSleep)
        {
            _gravity = gravity;
        }

        public IContactListener ContactListener { get; set; }

        /// <summary>
        /// True while Step runs, including inside the contact listener.
        /// </summary>
        public bool IsLocked
        {
            get { return _locked; }
        }

        /// <summary>
        /// Bodies can be created here while Step is running; Box2D instead asserts and returns null
        /// when the world is locked.
        /// </summary>
        public Body CreateBody(BodyDef def)
        {
            Body body = new Body(this, def);
            body._next = _bodyList;
            if (_bodyList != null)
            {
                _bodyList._prev = body;
            }
            _bodyList = body;
            return body;
        }

        /// <summary>
        /// Removes the body; its touching contacts end first.
        /// </summary>
        public void DestroyBody(Body body)
        {
            // Nothing here checks whether the world is locked, so a body can be removed from
            // inside a listener call during Step. Box2D asserts and returns without removing the
            // body while the world is locked.
            if (body._world != this)
            {
                return;
            }
            DestroyContacts(body);
            if (body._prev != null)
            {
                body._prev._next = body._next;
            }
            if (body._next != null)
            {
                body._next._prev = body._prev;
            }
            if (_bodyList == body)
            {
                _bodyList = body._next;
            }
            body._prev = null;
            body._next = null;
            body._world = null;
        }

        public Body GetBodyList()
        {
            return _bodyList;
        }

        /// <summary>
        /// Advances the world by dt: contacts are found and reported, gravity and contact impulses
        /// change the velocities, the bodies move, and remaining overlaps are pushed apart.
        /// The listener may change bodies from inside its calls; the step works on the bodies and
        /// contacts it found at its start and skips those that went away.
        /// </summary>
        public void Step(float dt, int velocityIterations, int positionIterations)
        {
            // A zero or negative dt returns before any contact is updated, so the listener is not
            // called. Box2D still updates contacts and reports begin and end with a zero dt, and
            // skips only the solve.
            if (dt <= 0)
            {
                return;
            }
            _locked = true;
            try
            {
                List<Body> bodies = new List<Body>();
                for (Body body = _bodyList; body != null; body = body._next)
                {
                    if (body._active)
                    {
                        body._stepIndex = bodies.Count;
                        bodies.Add(body);
                    }
                }
                List<Contact> contacts = UpdateContacts(bodies);
                Solve(bodies, contacts, dt, velocityIterations, positionIterations);
            }
            finally
            {
                _locked = false;
            }
        }

        /// <summary>
        /// Reports each fixture of an active body that the segment from point1 to point2 enters, in
        /// order along the segment, with the entry point, the surface normal and the fraction.
        /// </summary>
        public void RayCast(RayCastCallback callback, Vector2 point1, Vector2 point2)
        {
            // Every fixture of every active body is tested directly, and the hits are sorted by
            // fraction before any callback runs. Box2D queries its broad-phase tree and calls back
            // in tree order, with no sorting along the segment.
            List<RayHit> hits = new List<RayHit>();
            for (Body body = _bodyList; body != null; body = body._next)
            {
                if (!body._active)
                {
                    continue;
                }
                for (Fixture fixture = body._fixtureList; fixture != null; fixture = fixture._next)
                {
                    float fraction;
                    Vector2 normal;
                    if (fixture._shape.RayCast(point1, point2, ref body._xf, out fraction, out normal))
                    {
                        hits.Add(new RayHit { Fixture = fixture, Fraction = fraction, Normal = normal, Order = hits.Count });
                    }
                }
            }
            hits.Sort((a, b) => (a.Fraction != b.Fraction) ? a.Fraction.CompareTo(b.Fraction) : a.Order.CompareTo(b.Order));
            float maxFraction = 1;
            foreach (RayHit hit in hits)
            {
                if (hit.Fraction > maxFraction)
                {
                    break;
                }
                Vector2 point = point1 + hit.Fraction * (point2 - point1);
                float answer = callback(hit.Fixture, point, hit.Normal, hit.Fraction);
                if (answer == 0)
                {
                    return;
                }
                if (answer > 0)
                {
                    maxFraction = Math.Min(maxFraction, answer);
                }
            }
        }

        internal int NextFixtureId()
        {
            return ++_fixtureCount;
        }

        /// <summary>
        /// Ends every contact of the body, telling the listener about those that were touching.
        /// </summary>
        internal void DestroyContacts(Body body)
        {
            List<Contact> involved = new List<Contact>();
            foreach (Contact contact in _contacts.Values)
            {
                if (contact.Involves(body))
                {
                    involved.Add(contact);
                }
            }
            foreach (Contact contact in involved)
            {
                DestroyContact(contact);
            }
        }

        private void DestroyContact(Contact contact)
        {
            if (contact._destroyed)
            {
                return;
            }
            contact._destroyed = true;
            _contacts.Remove(Key(contact._fixtureA, contact._fixtureB));
            if (contact._touching)
            {
                contact._touching = false;
                if (ContactListener != null)
                {
                    ContactListener.EndContact(contact);
                }
            }
        }

        private static long Key(Fixture a, Fixture b)
        {
            int low = Math.Min(a._id, b._id);
            int high = Math.Max(a._id, b._id);
            return ((long)low << 32) | (uint)high;
        }

        /// <summary>
        /// Active, awake and able to move: such bodies look for contacts.
        /// </summary>
        private bool IsMoving(Body body)
        {
            return body._world == this && body._active && body._awake && body._type != BodyType.Static;
        }

        private bool IsPresent(Body body)
        {
            return body._world == this && body._active;
        }

        /// <summary>
        /// Finds the pairs whose boxes overlap, ends the contacts that are gone, then updates each
        /// pair's manifold and tells the listener. Returns the contacts updated this step.
        /// </summary>
        private List<Contact> UpdateContacts(List<Body> bodies)
        {
            _stamp++;
            List<Fixture> fixtures = new List<Fixture>();
            List<Fixture> movers = new List<Fixture>();
            foreach (Body body in bodies)
            {
                bool moving = IsMoving(body);
                for (Fixture fixture = body._fixtureList; fixture != null; fixture = fixture._next)
                {
                    fixture.UpdateAABB();
                    fixtures.Add(fixture);
                    if (moving)
                    {
                        movers.Add(fixture);
                    }
                }
            }

            List<Contact> current = new List<Contact>();
            // Pairs are found by testing each fixture of a moving body against every fixture, so
            // the cost grows with the square of the fixture count. Box2D finds candidate pairs
            // through a dynamic tree of enlarged boxes.
            foreach (Fixture fixture in movers)
            {
                Body body = fixture._body;
                foreach (Fixture other in fixtures)
                {
                    Body otherBody = other._body;
                    if (otherBody == body)
                    {
                        continue;
                    }
                    // A pair of two moving bodies is taken once, from the body found first.
                    if (IsMoving(otherBody) && otherBody._stepIndex < body._stepIndex)
                    {
                        continue;
                    }
                    if (body._type != BodyType.Dynamic && otherBody._type != BodyType.Dynamic)
                    {
                        continue;
                    }
                    if (!Fixture.AABBOverlap(fixture, other) || !Fixture.ShouldCollide(fixture, other))
                    {
                        continue;
                    }
                    long key = Key(fixture, other);
                    Contact contact;
                    if (!_contacts.TryGetValue(key, out contact))
                    {
                        contact = (fixture._id < other._id) ? new Contact(fixture, other) : new Contact(other, fixture);
                        _contacts.Add(key, contact);
                    }
                    if (contact._stamp != _stamp)
                    {
                        contact._stamp = _stamp;
                        current.Add(contact);
                    }
                }
            }

            // Pairs not found again end, unless neither body moves (asleep), which keeps them as they were.
            List<Contact> gone = new List<Contact>();
            foreach (Contact contact in _contacts.Values)
            {
                if (contact._stamp == _stamp)
                {
                    continue;
                }
                Body a = contact._fixtureA._body;
                Body b = contact._fixtureB._body;
                bool resting = IsPresent(a) && IsPresent(b) && !IsMoving(a) && !IsMoving(b) &&
                    Fixture.ShouldCollide(contact._fixtureA, contact._fixtureB);
                if (!resting)
                {
                    gone.Add(contact);
                }
            }
            foreach (Contact contact in gone)
            {
                DestroyContact(contact);
            }

            IContactListener listener = ContactListener;
            foreach (Contact contact in current)
            {
                if (contact._destroyed)
                {
                    continue;
                }
                Manifold oldManifold = contact._manifold;
                bool wasTouching = contact._touching;
                Collision.Collide(contact._fixtureA, contact._fixtureB, out contact._manifold);
                contact._manifold.KeepImpulses(ref oldManifold);
                contact._touching = contact._manifold._pointCount > 0;
                if (listener != null)
                {
                    if (contact._touching && !wasTouching)
                    {
                        listener.BeginContact(contact);
                    }
                    else if (!contact._touching && wasTouching)
                    {
                        listener.EndContact(contact);
                    }
                }
                if (contact._destroyed || !contact._touching || contact.IsSensor())
                {
                    continue;
                }
                if (listener != null)
                {
                    listener.PreSolve(contact, ref oldManifold);
                }
                WakeTouched(contact._fixtureA._body, contact._fixtureB._body);
                WakeTouched(contact._fixtureB._body, contact._fixtureA._body);
            }
            return current;
        }

        /// <summary>
        /// A moving body touching an asleep dynamic body wakes it.
        /// </summary>
        private void WakeTouched(Body body, Body other)
        {
            if (body._type == BodyType.Dynamic && !body._awake && IsPresent(body) && IsMoving(other))
            {
                body._awake = true;
            }
        }

        private void Solve(List<Body> bodies, List<Contact> contacts, float dt, int velocityIterations, int positionIterations)
        {
            // The impulses kept from the last step are scaled to this step's length.
            float dtRatio = (_previousDt > 0) ? dt / _previousDt : 0;
            _previousDt = dt;
            // Gravity is the only change to velocity before the contacts are solved. This stub
            // applies no linear or angular damping, no per-step translation limit and no joints,
            // all of which Box2D applies while solving its islands.
            List<Body> moving = new List<Body>();
            foreach (Body body in bodies)
            {
                if (IsMoving(body))
                {
                    moving.Add(body);
                    if (body._type == BodyType.Dynamic && body._gravity)
                    {
                        body._linearVelocity += dt * _gravity;
                    }
                }
            }

            List<ContactConstraint> constraints = new List<ContactConstraint>();
            foreach (Contact contact in contacts)
            {
                Body a = contact._fixtureA._body;
                Body b = contact._fixtureB._body;
                if (contact._destroyed || !contact._touching || contact.IsSensor() || !IsPresent(a) || !IsPresent(b))
                {
                    continue;
                }
                if (!IsMoving(a) && !IsMoving(b))
                {
                    continue;
                }
                constraints.Add(CreateConstraint(contact, dtRatio));
            }

            foreach (ContactConstraint constraint in constraints)
            {
                WarmStart(constraint);
            }
            for (int i = 0; i < velocityIterations; i++)
            {
                foreach (ContactConstraint constraint in constraints)
                {
                    SolveVelocity(constraint);
                }
            }
            foreach (ContactConstraint constraint in constraints)
            {
                StoreImpulses(constraint);
            }

            Dictionary<Body, Vector2> starts = new Dictionary<Body, Vector2>();
            foreach (Body body in moving)
            {
                starts[body] = body._center;
                float omega = body._fixedRotation ? 0 : body._angularVelocity;
                body.MoveCenter(body._center + dt * body._linearVelocity, body._angle + dt * omega);
            }
            // Fast bodies are handled by sampling their straight translation at the final angle
            // and bisecting to the last clear position. Box2D instead computes a time of impact,
            // which also follows rotation, and re-solves at that time.
            SweepFastBodies(bodies, moving, starts);

            for (int i = 0; i < positionIterations; i++)
            {
                bool resolved = true;
                foreach (ContactConstraint constraint in constraints)
                {
                    resolved &= SolvePosition(constraint);
                }
                if (resolved)
                {
                    break;
                }
            }

            IContactListener listener = ContactListener;
            if (listener == null)
            {
                return;
            }
            foreach (ContactConstraint constraint in constraints)
            {
                if (constraint.Contact._destroyed)
                {
                    continue;
                }
                ContactImpulse impulse = new ContactImpulse();
                for (int i = 0; i < constraint.Count; i++)
                {
                    impulse.normalImpulse += constraint.Points[i].NormalImpulse;
                    impulse.tangentImpulse += constraint.Points[i].TangentImpulse;
                }
                listener.PostSolve(constraint.Contact, ref impulse);
            }
        }

        private ContactConstraint CreateConstraint(Contact contact, float dtRatio)
        {
            Fixture fixtureA = contact._fixtureA;
            Fixture fixtureB = contact._fixtureB;
            Body a = fixtureA._body;
            Body b = fixtureB._body;
            ContactConstraint constraint = new ContactConstraint();
            constraint.Contact = contact;
            constraint.BodyA = a;
            constraint.BodyB = b;
            bool dynamicA = IsMoving(a) && a._type == BodyType.Dynamic;
            bool dynamicB = IsMoving(b) && b._type == BodyType.Dynamic;
            constraint.InvMassA = dynamicA ? a._invMass : 0;
            constraint.InvIA = dynamicA ? a._invI : 0;
            constraint.InvMassB = dynamicB ? b._invMass : 0;
            constraint.InvIB = dynamicB ? b._invI : 0;
            constraint.Friction = (float)Math.Sqrt(fixtureA._friction * fixtureB._friction);
            float restitution = Math.Max(fixtureA._restitution, fixtureB._restitution);
            constraint.Count = contact._manifold._pointCount;

            for (int i = 0; i < constraint.Count; i++)
            {
                Vector2 normal, point;
                float separation;
                Collision.Evaluate(ref contact._manifold, i, fixtureA, fixtureB, out normal, out point, out separation);
                constraint.Normal = normal;
                Vector2 tangent = new Vector2(normal.Y, -normal.X);
                ref ConstraintPoint p = ref constraint.Points[i];
                p.RA = point - a._center;
                p.RB = point - b._center;
                p.NormalMass = EffectiveMass(constraint, p.RA, p.RB, normal);
                p.TangentMass = EffectiveMass(constraint, p.RA, p.RB, tangent);
                float approach = Vector2.Dot(RelativeVelocity(constraint, p.RA, p.RB), normal);
                p.VelocityBias = (approach < -Settings.RestitutionThreshold) ? -restitution * approach : 0;
                ManifoldPoint kept = contact._manifold.GetPoint(i);
                p.NormalImpulse = dtRatio * kept.NormalImpulse;
                p.TangentImpulse = dtRatio * kept.TangentImpulse;
            }
            return constraint;
        }

        /// <summary>
        /// The effective mass of the pair along a direction at the given contact offsets: the impulse
        /// that changes their relative speed along it by one.
        /// </summary>
        private static float EffectiveMass(ContactConstraint c, Vector2 rA, Vector2 rB, Vector2 direction)
        {
            float rnA = MathUtils.Cross(rA, direction);
            float rnB = MathUtils.Cross(rB, direction);
            float k = c.InvMassA + c.InvMassB + c.InvIA * rnA * rnA + c.InvIB * rnB * rnB;
            return (k > 0) ? 1 / k : 0;
        }

        private static Vector2 RelativeVelocity(ContactConstraint c, Vector2 rA, Vector2 rB)
        {
            Body a = c.BodyA;
            Body b = c.BodyB;
            return b._linearVelocity + MathUtils.Cross(b._angularVelocity, rB) - a._linearVelocity - MathUtils.Cross(a._angularVelocity, rA);
        }

        private static void ApplyImpulse(ContactConstraint c, Vector2 rA, Vector2 rB, Vector2 impulse)
        {
            Body a = c.BodyA;
            Body b = c.BodyB;
            a._linearVelocity -= c.InvMassA * impulse;
            a._angularVelocity -= c.InvIA * MathUtils.Cross(rA, impulse);
            b._linearVelocity += c.InvMassB * impulse;
            b._angularVelocity += c.InvIB * MathUtils.Cross(rB, impulse);
        }

        /// <summary>
        /// Applies the impulses the contact starts from.
        /// </summary>
        private static void WarmStart(ContactConstraint c)
        {
            Vector2 tangent = new Vector2(c.Normal.Y, -c.Normal.X);
            for (int i = 0; i < c.Count; i++)
            {
                ConstraintPoint p = c.Points[i];
                ApplyImpulse(c, p.RA, p.RB, p.NormalImpulse * c.Normal + p.TangentImpulse * tangent);
            }
        }

        private static void StoreImpulses(ContactConstraint c)
        {
            for (int i = 0; i < c.Count; i++)
            {
                ManifoldPoint point = c.Contact._manifold.GetPoint(i);
                point.NormalImpulse = c.Points[i].NormalImpulse;
                point.TangentImpulse = c.Points[i].TangentImpulse;
                c.Contact._manifold.SetPoint(i, point);
            }
        }

        /// <summary>
        /// One pass of sequential impulses: friction within the friction cone, then the normal
        /// impulse that stops the approach (or bounces), never pulling.
        /// </summary>
        private static void SolveVelocity(ContactConstraint c)
        {
            Vector2 normal = c.Normal;
            Vector2 tangent = new Vector2(normal.Y, -normal.X);
            for (int i = 0; i < c.Count; i++)
            {
                ref ConstraintPoint p = ref c.Points[i];
                float slide = Vector2.Dot(RelativeVelocity(c, p.RA, p.RB), tangent);
                float maxFriction = c.Friction * p.NormalImpulse;
                float total = MathHelper.Clamp(p.TangentImpulse - p.TangentMass * slide, -maxFriction, maxFriction);
                float lambda = total - p.TangentImpulse;
                p.TangentImpulse = total;
                ApplyImpulse(c, p.RA, p.RB, lambda * tangent);
            }
            for (int i = 0; i < c.Count; i++)
            {
                ref ConstraintPoint p = ref c.Points[i];
                float approach = Vector2.Dot(RelativeVelocity(c, p.RA, p.RB), normal);
                float total = Math.Max(p.NormalImpulse - p.NormalMass * (approach - p.VelocityBias), 0);
                float lambda = total - p.NormalImpulse;
                p.NormalImpulse = total;
                ApplyImpulse(c, p.RA, p.RB, lambda * normal);
            }
        }

        /// <summary>
        /// Pushes the bodies apart along the normal by a share of their overlap beyond the slop.
        /// Returns true when the contact is already about resolved.
        /// </summary>
        private static bool SolvePosition(ContactConstraint c)
        {
            bool resolved = true;
            Body a = c.BodyA;
            Body b = c.BodyB;
            for (int i = 0; i < c.Count; i++)
            {
                Vector2 normal, point;
                float separation;
                Collision.Evaluate(ref c.Contact._manifold, i, c.Contact._fixtureA, c.Contact._fixtureB, out normal, out point, out separation);
                float error = separation - c.Contact._manifold._margin + Settings.LinearSlop;
                if (error < -Settings.LinearSlop)
                {
                    resolved = false;
                }
                float correction = MathHelper.Clamp(Settings.Baumgarte * error, -Settings.MaxCorrection, 0);
                Vector2 rA = point - a._center;
                Vector2 rB = point - b._center;
                Vector2 impulse = -correction * EffectiveMass(c, rA, rB, normal) * normal;
                if (c.InvMassA > 0 || c.InvIA > 0)
                {
                    a.MoveCenter(a._center - c.InvMassA * impulse, a._angle - c.InvIA * MathUtils.Cross(rA, impulse));
                }
                if (c.InvMassB > 0 || c.InvIB > 0)
                {
                    b.MoveCenter(b._center + c.InvMassB * impulse, b._angle + c.InvIB * MathUtils.Cross(rB, impulse));
                }
            }
            return resolved;
        }

        /// <summary>
        /// A dynamic body that moved further than its own inner size in this step is swept along its
        /// path in small steps; at the first overlap with a solid fixture it was clear of at the start,
        /// it is stopped just short of it, keeping its velocity, so the next step's contact handles the
        /// hit instead of the body passing through.
        /// </summary>
        private void SweepFastBodies(List<Body> bodies, List<Body> moving, Dictionary<Body, Vector2> starts)
        {
            List<Body> fast = new List<Body>();
            foreach (Body body in moving)
            {
                if (body._type == BodyType.Dynamic && Vector2.Distance(starts[body], body._center) > body._innerRadius)
                {
                    fast.Add(body);
                }
            }
            if (fast.Count == 0)
            {
                return;
            }
            List<Fixture> solids = new List<Fixture>();
            foreach (Body body in bodies)
            {
                if (!IsPresent(body))
                {
                    continue;
                }
                for (Fixture fixture = body._fixtureList; fixture != null; fixture = fixture._next)
                {
                    if (!fixture._isSensor)
                    {
                        fixture.UpdateAABB();
                        solids.Add(fixture);
                    }
                }
            }

            foreach (Body body in fast)
            {
                Vector2 start = starts[body];
                Vector2 end = body._center;
                Vector2 travel = end - start;
                float angle = body._angle;
                List<KeyValuePair<Fixture, Fixture>> pairs = new List<KeyValuePair<Fixture, Fixture>>();
                for (Fixture fixture = body._fixtureList; fixture != null; fixture = fixture._next)
                {
                    if (fixture._isSensor)
                    {
                        continue;
                    }
                    fixture.UpdateAABB();
                    Vector2 lower = Vector2.Min(fixture._aabbLower, fixture._aabbLower - travel);
                    Vector2 upper = Vector2.Max(fixture._aabbUpper, fixture._aabbUpper - travel);
                    foreach (Fixture other in solids)
                    {
                        if (other._body != body && Fixture.ShouldCollide(fixture, other) &&
                            lower.X <= other._aabbUpper.X && other._aabbLower.X <= upper.X &&
                            lower.Y <= other._aabbUpper.Y && other._aabbLower.Y <= upper.Y)
                        {
                            pairs.Add(new KeyValuePair<Fixture, Fixture>(fixture, other));
                        }
                    }
                }
                if (pairs.Count == 0)
                {
                    continue;
                }
                body.MoveCenter(start, angle);
                pairs.RemoveAll(pair => Collision.Separation(pair.Key, pair.Value) < 0);
                if (pairs.Count == 0)
                {
                    body.MoveCenter(end, angle);
                    continue;
                }

                int samples = Math.Min((int)Math.Ceiling(travel.Length() / (0.5f * body._innerRadius)), Settings.MaxSweepSamples);
                float clear = 0;
                float hit = -1;
                for (int k = 1; k <= samples && hit < 0; k++)
                {
                    float t = (float)k / samples;
                    body.MoveCenter(start + t * travel, angle);
                    if (AnyOverlap(pairs))
                    {
                        hit = t;
                    }
                    else
                    {
                        clear = t;
                    }
                }
                if (hit < 0)
                {
                    continue;
                }
                for (int k = 0; k < 12; k++)
                {
                    float t = (clear + hit) / 2;
                    body.MoveCenter(start + t * travel, angle);
                    if (AnyOverlap(pairs))
                    {
                        hit = t;
                    }
                    else
                    {
                        clear = t;
                    }
                }
                body.MoveCenter(start + clear * travel, angle);
            }
        }

        private static bool AnyOverlap(List<KeyValuePair<Fixture, Fixture>> pairs)
        {
            foreach (KeyValuePair<Fixture, Fixture> pair in pairs)
            {
                if (Collision.Separation(pair.Key, pair.Value) < 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
