// Small stand-in replacement for the Box2D.XNA physics library: contacts, manifolds and the contact listener.
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    /// <summary>
    /// Told about contacts during World.Step. Sensor contacts get only BeginContact and EndContact.
    /// </summary>
    public interface IContactListener
    {
        void BeginContact(Contact contact);
        void EndContact(Contact contact);
        void PreSolve(Contact contact, ref Manifold oldManifold);
        void PostSolve(Contact contact, ref ContactImpulse impulse);
    }

    internal enum ManifoldType
    {
        /// <summary>Two circles: the local point is A's centre, the contact point B's centre.</summary>
        Circles,
        /// <summary>A face of A against points of B, given in B's frame.</summary>
        FaceA,
        /// <summary>A face of B against points of A, given in A's frame.</summary>
        FaceB,
    }

    internal struct ManifoldPoint
    {
        /// <summary>The point in the incident body's frame (B's for Circles and FaceA, A's for FaceB).</summary>
        public Vector2 LocalPoint;
        /// <summary>The impulses the solver ended the last step with; the next step starts from them.</summary>
        public float NormalImpulse;
        public float TangentImpulse;
    }

    /// <summary>
    /// Up to two contact points between two fixtures, kept in body coordinates so they follow the
    /// bodies while the solver moves them.
    /// </summary>
    public struct Manifold
    {
        internal ManifoldType _type;
        /// <summary>The reference face's normal, in the reference body's frame.</summary>
        internal Vector2 _localNormal;
        /// <summary>A point of the reference face (or A's circle centre), in the reference body's frame.</summary>
        internal Vector2 _localPoint;
        internal ManifoldPoint _point0;
        internal ManifoldPoint _point1;
        internal int _pointCount;
        /// <summary>Points within this distance touch; the solver keeps them a slop closer.</summary>
        internal float _margin;

        internal ManifoldPoint GetPoint(int index)
        {
            return (index == 0) ? _point0 : _point1;
        }

        internal void SetPoint(int index, ManifoldPoint point)
        {
            if (index == 0)
            {
                _point0 = point;
            }
            else
            {
                _point1 = point;
            }
        }

        internal void AddPoint(Vector2 localPoint)
        {
            SetPoint(_pointCount, new ManifoldPoint { LocalPoint = localPoint });
            _pointCount++;
        }

        /// <summary>
        /// Takes over the impulses of the previous manifold's points that are still about where they
        /// were on the same face, so a resting contact does not have to be solved again from zero.
        /// </summary>
        internal void KeepImpulses(ref Manifold previous)
        {
            if (previous._pointCount == 0 || previous._type != _type ||
                Vector2.DistanceSquared(previous._localNormal, _localNormal) > 1e-6f)
            {
                return;
            }
            for (int i = 0; i < _pointCount; i++)
            {
                ManifoldPoint point = GetPoint(i);
                for (int j = 0; j < previous._pointCount; j++)
                {
                    ManifoldPoint old = previous.GetPoint(j);
                    if (Vector2.DistanceSquared(old.LocalPoint, point.LocalPoint) < Settings.WarmStartDistance * Settings.WarmStartDistance)
                    {
                        point.NormalImpulse = old.NormalImpulse;
                        point.TangentImpulse = old.TangentImpulse;
                        SetPoint(i, point);
                        break;
                    }
                }
            }
        }
    }

    public struct WorldManifold
    {
        /// <summary>
        /// The contact normal in world coordinates, pointing from fixture A to fixture B.
        /// </summary>
        public Vector2 _normal;
    }

    /// <summary>
    /// The impulses the solver applied to a contact in one step, summed over its points.
    /// </summary>
    public struct ContactImpulse
    {
        public float normalImpulse;
        public float tangentImpulse;
    }

    /// <summary>
    /// A pair of fixtures whose bounding boxes overlap. It is touching while the shapes are within
    /// the contact margin of each other.
    /// </summary>
    public class Contact
    {
        internal Fixture _fixtureA;
        internal Fixture _fixtureB;
        internal Manifold _manifold;
        internal bool _touching;
        internal bool _destroyed;
        internal int _stamp;

        internal Contact(Fixture fixtureA, Fixture fixtureB)
        {
            _fixtureA = fixtureA;
            _fixtureB = fixtureB;
        }

        public Fixture GetFixtureA()
        {
            return _fixtureA;
        }

        public Fixture GetFixtureB()
        {
            return _fixtureB;
        }

        public bool IsTouching()
        {
            return _touching;
        }

        /// <summary>
        /// The normal of the contact as the bodies are now; zero when there are no contact points.
        /// </summary>
        public void GetWorldManifold(out WorldManifold worldManifold)
        {
            worldManifold = new WorldManifold();
            if (_manifold._pointCount == 0)
            {
                return;
            }
            Vector2 point;
            float separation;
            Collision.Evaluate(ref _manifold, 0, _fixtureA, _fixtureB, out worldManifold._normal, out point, out separation);
        }

        internal bool IsSensor()
        {
            return _fixtureA._isSensor || _fixtureB._isSensor;
        }

        internal bool Involves(Body body)
        {
            return _fixtureA._body == body || _fixtureB._body == body;
        }
    }
}
