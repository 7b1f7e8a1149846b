// Small stand-in replacement for the Box2D.XNA physics library: convex polygon and circle shapes.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    /// <summary>
    /// A collision shape in body coordinates. A fixture keeps its own copy of the shape it was given.
    /// </summary>
    public abstract class Shape
    {
        /// <summary>
        /// The rounding of the shape: the circle's radius, 0 for polygons.
        /// </summary>
        internal abstract float Radius { get; }

        /// <summary>
        /// The distance from the shape's centre to its nearest side, used to decide when a body moves
        /// far enough in one step to need a swept test.
        /// </summary>
        internal abstract float InnerRadius { get; }

        internal abstract Shape Clone();

        /// <summary>
        /// Mass, centre of mass and rotational inertia about the body origin for the given density.
        /// </summary>
        internal abstract void ComputeMass(float density, out float mass, out Vector2 center, out float inertia);

        internal abstract void ComputeAABB(ref Transform xf, out Vector2 lower, out Vector2 upper);

        /// <summary>
        /// Where the segment p1-p2 first enters the shape, as a fraction of the segment, with the
        /// surface normal there. A segment starting inside the shape does not hit it.
        /// </summary>
        internal abstract bool RayCast(Vector2 p1, Vector2 p2, ref Transform xf, out float fraction, out Vector2 normal);
    }

    /// <summary>
    /// A circle centred on the body origin.
    /// </summary>
    public class CircleShape : Shape
    {
        public float _radius;

        internal override float Radius { get { return _radius; } }

        internal override float InnerRadius { get { return _radius; } }

        internal override Shape Clone()
        {
            CircleShape copy = new CircleShape();
            copy._radius = _radius;
            return copy;
        }

        internal override void ComputeMass(float density, out float mass, out Vector2 center, out float inertia)
        {
            mass = density * (float)Math.PI * _radius * _radius;
            center = Vector2.Zero;
            inertia = 0.5f * mass * _radius * _radius;
        }

        internal override void ComputeAABB(ref Transform xf, out Vector2 lower, out Vector2 upper)
        {
            Vector2 r = new Vector2(_radius, _radius);
            lower = xf.Position - r;
            upper = xf.Position + r;
        }

        internal override bool RayCast(Vector2 p1, Vector2 p2, ref Transform xf, out float fraction, out Vector2 normal)
        {
            fraction = 0;
            normal = Vector2.Zero;
            // Solve |s + t d| = r for the smaller t in [0, 1].
            Vector2 s = p1 - xf.Position;
            Vector2 d = p2 - p1;
            float a = Vector2.Dot(d, d);
            float b = Vector2.Dot(s, d);
            float c = Vector2.Dot(s, s) - _radius * _radius;
            if (c < 0 || a < 1e-12f)
            {
                return false;
            }
            float discriminant = b * b - a * c;
            if (discriminant < 0)
            {
                return false;
            }
            float t = (-b - (float)Math.Sqrt(discriminant)) / a;
            if (t < 0 || t > 1)
            {
                return false;
            }
            fraction = t;
            normal = Vector2.Normalize(s + t * d);
            return true;
        }
    }

    /// <summary>
    /// A convex polygon. Its vertices are kept counter-clockwise in the maths sense (positive signed
    /// area), each edge's normal pointing out of the polygon.
    /// </summary>
    public class PolygonShape : Shape
    {
        internal Vector2[] _vertices = new Vector2[0];
        internal Vector2[] _normals = new Vector2[0];
        internal Vector2 _centroid;
        private float _innerRadius;

        internal override float Radius { get { return 0; } }

        internal override float InnerRadius { get { return _innerRadius; } }

        /// <summary>
        /// Takes the first count vertices of a convex outline in either winding. Repeated points are
        /// dropped; fewer than three distinct points, or no area, is an error.
        /// </summary>
        public void Set(Vector2[] vertices, int count)
        {
            List<Vector2> points = new List<Vector2>(count);
            for (int i = 0; i < count; i++)
            {
                if (points.Count == 0 || Vector2.DistanceSquared(points[points.Count - 1], vertices[i]) > 1e-12f)
                {
                    points.Add(vertices[i]);
                }
            }
            while (points.Count > 1 && Vector2.DistanceSquared(points[0], points[points.Count - 1]) <= 1e-12f)
            {
                points.RemoveAt(points.Count - 1);
            }
            if (points.Count < 3)
            {
                throw new ArgumentException("A polygon needs at least three distinct vertices.");
            }
            if (SignedArea(points) < 0)
            {
                points.Reverse();
            }
            float area = SignedArea(points);
            if (area <= 1e-12f)
            {
                throw new ArgumentException("A polygon needs a non-zero area.");
            }

            int n = points.Count;
            _vertices = points.ToArray();
            _normals = new Vector2[n];
            Vector2 centroid = Vector2.Zero;
            for (int i = 0; i < n; i++)
            {
                Vector2 a = _vertices[i];
                Vector2 b = _vertices[(i + 1) % n];
                Vector2 edge = b - a;
                _normals[i] = Vector2.Normalize(new Vector2(edge.Y, -edge.X));
                centroid += MathUtils.Cross(a, b) * (a + b);
            }
            _centroid = centroid / (6 * area);
            _innerRadius = float.MaxValue;
            for (int i = 0; i < n; i++)
            {
                _innerRadius = Math.Min(_innerRadius, Vector2.Dot(_normals[i], _vertices[i] - _centroid));
            }
        }

        private static float SignedArea(List<Vector2> points)
        {
            float area = 0;
            for (int i = 0; i < points.Count; i++)
            {
                area += MathUtils.Cross(points[i], points[(i + 1) % points.Count]);
            }
            return area / 2;
        }

        internal override Shape Clone()
        {
            PolygonShape copy = new PolygonShape();
            copy._vertices = (Vector2[])_vertices.Clone();
            copy._normals = (Vector2[])_normals.Clone();
            copy._centroid = _centroid;
            copy._innerRadius = _innerRadius;
            return copy;
        }

        internal override void ComputeMass(float density, out float mass, out Vector2 center, out float inertia)
        {
            // Sum of the triangles (origin, v[i], v[i+1]), signed so the polygon may lie anywhere.
            float area = 0;
            float polar = 0;
            int n = _vertices.Length;
            for (int i = 0; i < n; i++)
            {
                Vector2 a = _vertices[i];
                Vector2 b = _vertices[(i + 1) % n];
                float triangleArea = MathUtils.Cross(a, b) / 2;
                area += triangleArea;
                polar += triangleArea * (Vector2.Dot(a, a) + Vector2.Dot(a, b) + Vector2.Dot(b, b)) / 6;
            }
            mass = density * area;
            center = _centroid;
            inertia = density * polar;
        }

        internal override void ComputeAABB(ref Transform xf, out Vector2 lower, out Vector2 upper)
        {
            lower = upper = xf.Apply(_vertices[0]);
            for (int i = 1; i < _vertices.Length; i++)
            {
                Vector2 v = xf.Apply(_vertices[i]);
                lower = Vector2.Min(lower, v);
                upper = Vector2.Max(upper, v);
            }
        }

        internal override bool RayCast(Vector2 p1, Vector2 p2, ref Transform xf, out float fraction, out Vector2 normal)
        {
            fraction = 0;
            normal = Vector2.Zero;
            // Clip the segment against each edge's half-plane, in the shape's frame.
            Vector2 start = xf.ApplyInverse(p1);
            Vector2 d = xf.R.MultiplyTransposed(p2 - p1);
            float lower = 0;
            float upper = 1;
            int entryEdge = -1;
            for (int i = 0; i < _vertices.Length; i++)
            {
                float distance = Vector2.Dot(_normals[i], _vertices[i] - start);
                float approach = Vector2.Dot(_normals[i], d);
                if (approach == 0)
                {
                    if (distance < 0)
                    {
                        return false;
                    }
                }
                else if (approach < 0 && distance < lower * approach)
                {
                    lower = distance / approach;
                    entryEdge = i;
                }
                else if (approach > 0 && distance < upper * approach)
                {
                    upper = distance / approach;
                }
                if (upper < lower)
                {
                    return false;
                }
            }
            if (entryEdge < 0)
            {
                return false;
            }
            fraction = lower;
            normal = xf.R.Multiply(_normals[entryEdge]);
            return true;
        }
    }
}
