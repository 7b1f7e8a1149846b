// Small stand-in replacement for the Box2D.XNA physics library: vector helpers, rotations and transforms.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    public static class MathUtils
    {
        /// <summary>
        /// The 2D cross product a.X * b.Y - a.Y * b.X.
        /// </summary>
        public static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        /// <summary>
        /// The cross product of an angular speed w with a vector: the velocity of a point at r.
        /// </summary>
        internal static Vector2 Cross(float w, Vector2 r)
        {
            return new Vector2(-w * r.Y, w * r.X);
        }
    }

    /// <summary>
    /// A rotation matrix: col1 = (cos, sin), col2 = (-sin, cos).
    /// </summary>
    public struct Mat22
    {
        public Vector2 col1;
        public Vector2 col2;

        internal Mat22(float angle)
        {
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            col1 = new Vector2(c, s);
            col2 = new Vector2(-s, c);
        }

        internal Vector2 Multiply(Vector2 v)
        {
            return new Vector2(col1.X * v.X + col2.X * v.Y, col1.Y * v.X + col2.Y * v.Y);
        }

        internal Vector2 MultiplyTransposed(Vector2 v)
        {
            return new Vector2(Vector2.Dot(v, col1), Vector2.Dot(v, col2));
        }
    }

    /// <summary>
    /// A body's origin and rotation.
    /// </summary>
    public struct Transform
    {
        public Vector2 Position;
        public Mat22 R;

        internal Transform(Vector2 position, float angle)
        {
            Position = position;
            R = new Mat22(angle);
        }

        internal Vector2 Apply(Vector2 local)
        {
            return Position + R.Multiply(local);
        }

        internal Vector2 ApplyInverse(Vector2 world)
        {
            return R.MultiplyTransposed(world - Position);
        }
    }
}
