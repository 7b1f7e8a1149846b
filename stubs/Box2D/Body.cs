// Small stand-in replacement for the Box2D.XNA physics library: rigid bodies and their definitions.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    public enum BodyType
    {
        Static,
        Dynamic,
    }

    public class BodyDef
    {
        public BodyType type;
        public Vector2 position;
        /// <summary>
        /// Kept for the callers; bodies here never fall asleep by themselves, only through SetAwake.
        /// </summary>
        public bool allowSleep = true;
        public bool fixedRotation;
    }

    /// <summary>
    /// A rigid body. Its position is the body origin; velocities are those of its centre of mass.
    /// </summary>
    public class Body
    {
        internal World _world;
        internal Body _prev;
        internal Body _next;
        internal Fixture _fixtureList;
        private Fixture _fixtureLast;

        internal BodyType _type;
        internal Transform _xf;
        internal float _angle;
        internal Vector2 _localCenter;
        internal Vector2 _center;
        internal Vector2 _linearVelocity;
        internal float _angularVelocity;
        internal float _invMass;
        internal float _invI;
        internal float _innerRadius;
        internal int _stepIndex;
        internal bool _fixedRotation;
        internal bool _gravity = true;
        internal bool _awake = true;
        internal bool _active = true;
        private object _userData;

        internal Body(World world, BodyDef def)
        {
            _world = world;
            _type = def.type;
            _fixedRotation = def.fixedRotation;
            _xf = new Transform(def.position, 0);
            _center = def.position;
            _invMass = (_type == BodyType.Dynamic) ? 1 : 0;
        }

        /// <summary>
        /// Hides object.GetType: the game compares the result with BodyType.Static.
        /// </summary>
        public new BodyType GetType()
        {
            return _type;
        }

        public Body GetNext()
        {
            return _next;
        }

        public World GetWorld()
        {
            return _world;
        }

        public Fixture CreateFixture(FixtureDef def)
        {
            Fixture fixture = new Fixture(this, def, _world.NextFixtureId());
            if (_fixtureLast == null)
            {
                _fixtureList = fixture;
            }
            else
            {
                _fixtureLast._next = fixture;
            }
            _fixtureLast = fixture;
            ResetMass();
            return fixture;
        }

        public Fixture GetFixtureList()
        {
            return _fixtureList;
        }

        public object GetUserData()
        {
            return _userData;
        }

        public void SetUserData(object data)
        {
            _userData = data;
        }

        public void GetTransform(out Transform xf)
        {
            xf = _xf;
        }

        public void SetTransform(Vector2 position, float angle)
        {
            _angle = angle;
            _xf = new Transform(position, angle);
            _center = _xf.Apply(_localCenter);
        }

        public Vector2 GetPosition()
        {
            return _xf.Position;
        }

        public Vector2 Position
        {
            get { return _xf.Position; }
            set { SetTransform(value, _angle); }
        }

        public float Rotation
        {
            get { return _angle; }
            set { SetTransform(_xf.Position, value); }
        }

        /// <summary>
        /// Whether the world's gravity acts on this body.
        /// </summary>
        public void SetGravity(bool enabled)
        {
            _gravity = enabled;
        }

        /// <summary>
        /// An asleep body stays still, with no velocity, until it is woken by SetAwake(true), a
        /// non-zero velocity, an impulse or a moving body touching it.
        /// </summary>
        public void SetAwake(bool awake)
        {
            if (_type == BodyType.Static)
            {
                return;
            }
            _awake = awake;
            if (!awake)
            {
                _linearVelocity = Vector2.Zero;
                _angularVelocity = 0;
            }
        }

        /// <summary>
        /// An inactive body takes no part in stepping, contacts or ray casts; making it inactive
        /// ends its contacts at once.
        /// </summary>
        public void SetActive(bool active)
        {
            if (active == _active)
            {
                return;
            }
            _active = active;
            if (!active && _world != null)
            {
                _world.DestroyContacts(this);
            }
        }

        public bool IsActive()
        {
            return _active;
        }

        public void SetLinearVelocity(Vector2 velocity)
        {
            if (_type == BodyType.Static)
            {
                return;
            }
            if (velocity != Vector2.Zero)
            {
                _awake = true;
            }
            _linearVelocity = velocity;
        }

        public Vector2 GetLinearVelocity()
        {
            return _linearVelocity;
        }

        public void SetAngularVelocity(float omega)
        {
            if (_type == BodyType.Static || _fixedRotation)
            {
                return;
            }
            if (omega != 0)
            {
                _awake = true;
            }
            _angularVelocity = omega;
        }

        public float GetAngularVelocity()
        {
            return _angularVelocity;
        }

        /// <summary>
        /// Changes the velocity by impulse / mass, and the spin by the impulse's moment about the
        /// centre of mass; point is in world coordinates.
        /// </summary>
        public void ApplyLinearImpulse(Vector2 impulse, Vector2 point)
        {
            if (_type != BodyType.Dynamic)
            {
                return;
            }
            _awake = true;
            _linearVelocity += _invMass * impulse;
            _angularVelocity += _invI * MathUtils.Cross(point - _center, impulse);
        }

        public Vector2 GetWorldPoint(Vector2 localPoint)
        {
            return _xf.Apply(localPoint);
        }

        /// <summary>
        /// Moves the centre of mass and turns the body, keeping the transform in step.
        /// </summary>
        internal void MoveCenter(Vector2 center, float angle)
        {
            _center = center;
            _angle = angle;
            _xf.R = new Mat22(angle);
            _xf.Position = center - _xf.R.Multiply(_localCenter);
        }

        /// <summary>
        /// Mass and inertia from the fixtures' densities; a dynamic body without mass weighs 1.
        /// </summary>
        private void ResetMass()
        {
            _innerRadius = float.MaxValue;
            for (Fixture f = _fixtureList; f != null; f = f._next)
            {
                if (!f._isSensor)
                {
                    _innerRadius = Math.Min(_innerRadius, f._shape.InnerRadius);
                }
            }
            _invMass = 0;
            _invI = 0;
            _localCenter = Vector2.Zero;
            if (_type != BodyType.Dynamic)
            {
                _center = _xf.Position;
                return;
            }
            float mass = 0;
            float inertia = 0;
            Vector2 weightedCenter = Vector2.Zero;
            for (Fixture f = _fixtureList; f != null; f = f._next)
            {
                float m, i;
                Vector2 c;
                f._shape.ComputeMass(f._density, out m, out c, out i);
                mass += m;
                weightedCenter += m * c;
                inertia += i;
            }
            if (mass > 0)
            {
                _localCenter = weightedCenter / mass;
                _invMass = 1 / mass;
                // Inertia about the centre of mass rather than the origin.
                inertia -= mass * _localCenter.LengthSquared();
            }
            else
            {
                _invMass = 1;
                inertia = 0;
            }
            _invI = (inertia > 0 && !_fixedRotation) ? 1 / inertia : 0;
            _center = _xf.Apply(_localCenter);
        }
    }
}
