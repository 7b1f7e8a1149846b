// Small stand-in replacement for the Box2D.XNA physics library: fixtures, their definitions and collision filters.
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    /// <summary>
    /// Collision filter. Two fixtures with the same non-zero group collide only if the group is
    /// positive; otherwise each one's category bits must meet the other's mask bits.
    /// </summary>
    public struct Filter
    {
        public ushort categoryBits;
        public ushort maskBits;
        public short groupIndex;
    }

    public class FixtureDef
    {
        public Shape shape;
        public float density;
        public float friction = 0.2f;
        public float restitution;
        public bool isSensor;
        public Filter filter = new Filter { categoryBits = 0x0001, maskBits = 0xFFFF, groupIndex = 0 };
    }

    /// <summary>
    /// A shape attached to a body, with its material and filter.
    /// </summary>
    public class Fixture
    {
        internal Body _body;
        internal Fixture _next;
        internal Shape _shape;
        internal float _density;
        internal float _friction;
        internal float _restitution;
        internal bool _isSensor;
        internal Filter _filter;
        internal int _id;
        internal Vector2 _aabbLower;
        internal Vector2 _aabbUpper;

        internal Fixture(Body body, FixtureDef def, int id)
        {
            _body = body;
            _shape = def.shape.Clone();
            _density = def.density;
            _friction = def.friction;
            _restitution = def.restitution;
            _isSensor = def.isSensor;
            _filter = def.filter;
            _id = id;
        }

        public Body GetBody()
        {
            return _body;
        }

        public Fixture GetNext()
        {
            return _next;
        }

        public void GetFilterData(ref Filter filter)
        {
            filter = _filter;
        }

        /// <summary>
        /// Takes effect at the next step: contacts the new filter forbids end there.
        /// </summary>
        public void SetFilterData(ref Filter filter)
        {
            _filter = filter;
        }

        public bool IsSensor()
        {
            return _isSensor;
        }

        internal static bool ShouldCollide(Fixture a, Fixture b)
        {
            if (a._filter.groupIndex == b._filter.groupIndex && a._filter.groupIndex != 0)
            {
                return a._filter.groupIndex > 0;
            }
            return (a._filter.maskBits & b._filter.categoryBits) != 0 && (a._filter.categoryBits & b._filter.maskBits) != 0;
        }

        /// <summary>
        /// Recomputes the bounding box from the body's current transform, widened by the contact
        /// margin.
        /// </summary>
        internal void UpdateAABB()
        {
            _shape.ComputeAABB(ref _body._xf, out _aabbLower, out _aabbUpper);
            Vector2 margin = new Vector2(Settings.ContactMargin, Settings.ContactMargin);
            _aabbLower -= margin;
            _aabbUpper += margin;
        }

        internal static bool AABBOverlap(Fixture a, Fixture b)
        {
            return a._aabbLower.X <= b._aabbUpper.X && b._aabbLower.X <= a._aabbUpper.X &&
                   a._aabbLower.Y <= b._aabbUpper.Y && b._aabbLower.Y <= a._aabbUpper.Y;
        }
    }
}
