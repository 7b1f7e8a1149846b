// Small stand-in replacement for the Box2D.XNA physics library: splitting a simple outline into convex fixtures.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.XNA.Contributions.Utilities.ConvexDecomposition
{
    /// <summary>
    /// A simple outline (its edges do not cross), convex or concave, in either winding.
    /// </summary>
    public class Polygon
    {
        private readonly Vector2[] _points;

        public Polygon(Vector2[] points)
        {
            _points = (Vector2[])points.Clone();
        }

        /// <summary>
        /// Splits the outline into triangles by ear clipping and adds one fixture per triangle to the
        /// body, each with the def's density, friction, restitution, sensor flag and filter.
        /// </summary>
        public static void DecomposeConvexAndAddTo(Polygon polygon, Body body, FixtureDef def)
        {
            foreach (Vector2[] triangle in polygon.Triangulate())
            {
                PolygonShape shape = new PolygonShape();
                shape.Set(triangle, triangle.Length);
                FixtureDef piece = new FixtureDef();
                piece.shape = shape;
                piece.density = def.density;
                piece.friction = def.friction;
                piece.restitution = def.restitution;
                piece.isSensor = def.isSensor;
                piece.filter = def.filter;
                body.CreateFixture(piece);
            }
        }

        /// <summary>
        /// Repeatedly cuts off the best-shaped ear (a convex corner whose triangle holds no other
        /// vertex). Corners that make no turn are dropped, as they add no area.
        /// </summary>
        internal List<Vector2[]> Triangulate()
        {
            List<Vector2> ring = new List<Vector2>();
            foreach (Vector2 point in _points)
            {
                if (ring.Count == 0 || Vector2.DistanceSquared(ring[ring.Count - 1], point) > 1e-12f)
                {
                    ring.Add(point);
                }
            }
            while (ring.Count > 1 && Vector2.DistanceSquared(ring[0], ring[ring.Count - 1]) <= 1e-12f)
            {
                ring.RemoveAt(ring.Count - 1);
            }
            if (SignedArea(ring) < 0)
            {
                ring.Reverse();
            }

            List<Vector2[]> triangles = new List<Vector2[]>();
            while (ring.Count >= 3)
            {
                int straight = FindStraight(ring);
                if (straight >= 0)
                {
                    ring.RemoveAt(straight);
                    continue;
                }
                if (ring.Count == 3)
                {
                    triangles.Add(ring.ToArray());
                    break;
                }
                int ear = FindBestEar(ring);
                if (ear < 0)
                {
                    // Only an outline that crosses itself has no ear; cut its sharpest convex corner.
                    ear = FindSharpestTurn(ring);
                }
                int n = ring.Count;
                Vector2 previous = ring[(ear + n - 1) % n];
                Vector2 next = ring[(ear + 1) % n];
                if (Turn(previous, ring[ear], next) > 0)
                {
                    triangles.Add(new Vector2[] { previous, ring[ear], next });
                }
                ring.RemoveAt(ear);
            }
            return triangles;
        }

        private static float SignedArea(List<Vector2> ring)
        {
            float area = 0;
            for (int i = 0; i < ring.Count; i++)
            {
                area += MathUtils.Cross(ring[i], ring[(i + 1) % ring.Count]);
            }
            return area / 2;
        }

        /// <summary>
        /// Positive at a convex corner of a positively wound outline.
        /// </summary>
        private static float Turn(Vector2 previous, Vector2 corner, Vector2 next)
        {
            return MathUtils.Cross(corner - previous, next - corner);
        }

        private static int FindStraight(List<Vector2> ring)
        {
            int n = ring.Count;
            for (int i = 0; i < n; i++)
            {
                Vector2 previous = ring[(i + n - 1) % n];
                Vector2 next = ring[(i + 1) % n];
                Vector2 corner = ring[i];
                float scale = (corner - previous).Length() * (next - corner).Length();
                if (Math.Abs(Turn(previous, corner, next)) <= 1e-6f * scale)
                {
                    return i;
                }
            }
            return -1;
        }

        private static int FindBestEar(List<Vector2> ring)
        {
            int n = ring.Count;
            int best = -1;
            float bestQuality = 0;
            for (int i = 0; i < n; i++)
            {
                Vector2 a = ring[(i + n - 1) % n];
                Vector2 b = ring[i];
                Vector2 c = ring[(i + 1) % n];
                float turn = Turn(a, b, c);
                if (turn <= 0)
                {
                    continue;
                }
                bool empty = true;
                for (int j = 0; j < n && empty; j++)
                {
                    if (j != i && j != (i + n - 1) % n && j != (i + 1) % n && InTriangle(ring[j], a, b, c))
                    {
                        empty = false;
                    }
                }
                if (!empty)
                {
                    continue;
                }
                // Twice the area over the longest side squared: slivers score low.
                float longest = Math.Max((b - a).LengthSquared(), Math.Max((c - b).LengthSquared(), (a - c).LengthSquared()));
                float quality = turn / longest;
                if (best < 0 || quality > bestQuality)
                {
                    best = i;
                    bestQuality = quality;
                }
            }
            return best;
        }

        private static int FindSharpestTurn(List<Vector2> ring)
        {
            int n = ring.Count;
            int best = 0;
            float bestTurn = float.MinValue;
            for (int i = 0; i < n; i++)
            {
                float turn = Turn(ring[(i + n - 1) % n], ring[i], ring[(i + 1) % n]);
                if (turn > bestTurn)
                {
                    bestTurn = turn;
                    best = i;
                }
            }
            return best;
        }

        /// <summary>
        /// Inside or on the border of the positively wound triangle a, b, c.
        /// </summary>
        private static bool InTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
        {
            return MathUtils.Cross(b - a, p - a) >= 0 && MathUtils.Cross(c - b, p - b) >= 0 && MathUtils.Cross(a - c, p - c) >= 0;
        }
    }
}
