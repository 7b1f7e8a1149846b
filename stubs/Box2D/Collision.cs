// Small stand-in replacement for the Box2D.XNA physics library: narrow phase for convex polygons and circles.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    internal static class Collision
    {
        /// <summary>
        /// The contact points of two fixtures at their bodies' current transforms: the points within
        /// the manifold's margin of touching, none when the shapes are further apart.
        /// </summary>
        internal static void Collide(Fixture fixtureA, Fixture fixtureB, out Manifold manifold)
        {
            float margin = Settings.ContactMargin;
            PolygonShape polygonA = fixtureA._shape as PolygonShape;
            PolygonShape polygonB = fixtureB._shape as PolygonShape;
            ref Transform xfA = ref fixtureA._body._xf;
            ref Transform xfB = ref fixtureB._body._xf;
            if (polygonA != null && polygonB != null)
            {
                CollidePolygons(polygonA, ref xfA, fixtureA._body._type == BodyType.Static, polygonB, ref xfB, fixtureB._body._type == BodyType.Static, margin, out manifold);
            }
            else if (polygonA != null)
            {
                CollidePolygonCircle(polygonA, ref xfA, (CircleShape)fixtureB._shape, ref xfB, margin, out manifold);
            }
            else if (polygonB != null)
            {
                // The polygon's face is the reference, and the polygon is B here.
                CollidePolygonCircle(polygonB, ref xfB, (CircleShape)fixtureA._shape, ref xfA, margin, out manifold);
                manifold._type = ManifoldType.FaceB;
            }
            else
            {
                CollideCircles((CircleShape)fixtureA._shape, ref xfA, (CircleShape)fixtureB._shape, ref xfB, margin, out manifold);
            }
        }

        /// <summary>
        /// Normal (from A to B), world point and separation of one manifold point at the bodies'
        /// current transforms. A negative separation is a penetration.
        /// </summary>
        internal static void Evaluate(ref Manifold manifold, int index, Fixture fixtureA, Fixture fixtureB, out Vector2 normal, out Vector2 point, out float separation)
        {
            ref Transform xfA = ref fixtureA._body._xf;
            ref Transform xfB = ref fixtureB._body._xf;
            float radiusA = fixtureA._shape.Radius;
            float radiusB = fixtureB._shape.Radius;
            switch (manifold._type)
            {
                case ManifoldType.Circles:
                {
                    Vector2 centerA = xfA.Apply(manifold._localPoint);
                    Vector2 centerB = xfB.Apply(manifold._point0.LocalPoint);
                    Vector2 delta = centerB - centerA;
                    float distance = delta.Length();
                    normal = (distance > 1e-6f) ? delta / distance : new Vector2(0, 1);
                    separation = distance - radiusA - radiusB;
                    point = 0.5f * (centerA + radiusA * normal + centerB - radiusB * normal);
                    break;
                }
                case ManifoldType.FaceA:
                {
                    normal = xfA.R.Multiply(manifold._localNormal);
                    Vector2 plane = xfA.Apply(manifold._localPoint);
                    Vector2 clip = xfB.Apply(manifold.GetPoint(index).LocalPoint);
                    separation = Vector2.Dot(clip - plane, normal) - radiusA - radiusB;
                    point = clip - normal * (radiusB + separation / 2);
                    break;
                }
                default:
                {
                    Vector2 faceNormal = xfB.R.Multiply(manifold._localNormal);
                    Vector2 plane = xfB.Apply(manifold._localPoint);
                    Vector2 clip = xfA.Apply(manifold.GetPoint(index).LocalPoint);
                    separation = Vector2.Dot(clip - plane, faceNormal) - radiusA - radiusB;
                    point = clip - faceNormal * (radiusA + separation / 2);
                    normal = -faceNormal;
                    break;
                }
            }
        }

        /// <summary>
        /// Signed distance between two fixtures at their bodies' current transforms; negative when
        /// they overlap. For two polygons it is the separating-axis distance, which is exact when they
        /// overlap and never more than the true distance otherwise.
        /// </summary>
        internal static float Separation(Fixture fixtureA, Fixture fixtureB)
        {
            PolygonShape polygonA = fixtureA._shape as PolygonShape;
            PolygonShape polygonB = fixtureB._shape as PolygonShape;
            ref Transform xfA = ref fixtureA._body._xf;
            ref Transform xfB = ref fixtureB._body._xf;
            int edge;
            if (polygonA != null && polygonB != null)
            {
                return Math.Max(MaxSeparation(polygonA, ref xfA, polygonB, ref xfB, out edge), MaxSeparation(polygonB, ref xfB, polygonA, ref xfA, out edge));
            }
            if (polygonA != null)
            {
                return PolygonCircleSeparation(polygonA, ref xfA, (CircleShape)fixtureB._shape, ref xfB);
            }
            if (polygonB != null)
            {
                return PolygonCircleSeparation(polygonB, ref xfB, (CircleShape)fixtureA._shape, ref xfA);
            }
            float radii = ((CircleShape)fixtureA._shape)._radius + ((CircleShape)fixtureB._shape)._radius;
            return Vector2.Distance(xfA.Position, xfB.Position) - radii;
        }

        private static void CollideCircles(CircleShape circleA, ref Transform xfA, CircleShape circleB, ref Transform xfB, float margin, out Manifold manifold)
        {
            manifold = new Manifold();
            float reach = circleA._radius + circleB._radius + margin;
            if (Vector2.DistanceSquared(xfA.Position, xfB.Position) > reach * reach)
            {
                return;
            }
            manifold._type = ManifoldType.Circles;
            manifold._margin = margin;
            manifold._localPoint = Vector2.Zero;
            manifold.AddPoint(Vector2.Zero);
        }

        /// <summary>
        /// The polygon's face or nearest vertex is the reference (FaceA), the circle's centre the point.
        /// </summary>
        private static void CollidePolygonCircle(PolygonShape polygon, ref Transform xfP, CircleShape circle, ref Transform xfC, float margin, out Manifold manifold)
        {
            manifold = new Manifold();
            Vector2 center = xfP.ApplyInverse(xfC.Position);
            float reach = circle._radius + margin;
            Vector2[] vertices = polygon._vertices;
            int count = vertices.Length;
            int best = 0;
            float bestSeparation = float.MinValue;
            for (int i = 0; i < count; i++)
            {
                float s = Vector2.Dot(polygon._normals[i], center - vertices[i]);
                if (s > reach)
                {
                    return;
                }
                if (s > bestSeparation)
                {
                    bestSeparation = s;
                    best = i;
                }
            }
            Vector2 v1 = vertices[best];
            Vector2 v2 = vertices[(best + 1) % count];
            Vector2 normal = polygon._normals[best];
            Vector2 facePoint = v1;
            if (bestSeparation > 1e-6f)
            {
                // Outside the face: beyond either end, the nearest vertex gives the normal.
                if (Vector2.Dot(center - v1, v2 - v1) <= 0)
                {
                    if (Vector2.DistanceSquared(center, v1) > reach * reach)
                    {
                        return;
                    }
                    normal = Vector2.Normalize(center - v1);
                }
                else if (Vector2.Dot(center - v2, v1 - v2) <= 0)
                {
                    if (Vector2.DistanceSquared(center, v2) > reach * reach)
                    {
                        return;
                    }
                    normal = Vector2.Normalize(center - v2);
                    facePoint = v2;
                }
            }
            manifold._type = ManifoldType.FaceA;
            manifold._margin = margin;
            manifold._localNormal = normal;
            manifold._localPoint = facePoint;
            manifold.AddPoint(Vector2.Zero);
        }

        private static float PolygonCircleSeparation(PolygonShape polygon, ref Transform xfP, CircleShape circle, ref Transform xfC)
        {
            Vector2 center = xfP.ApplyInverse(xfC.Position);
            Vector2[] vertices = polygon._vertices;
            int count = vertices.Length;
            float bestSeparation = float.MinValue;
            for (int i = 0; i < count; i++)
            {
                bestSeparation = Math.Max(bestSeparation, Vector2.Dot(polygon._normals[i], center - vertices[i]));
            }
            if (bestSeparation <= 0)
            {
                return bestSeparation - circle._radius;
            }
            // Outside: the distance to the nearest edge.
            float nearest = float.MaxValue;
            for (int i = 0; i < count; i++)
            {
                Vector2 a = vertices[i];
                Vector2 edge = vertices[(i + 1) % count] - a;
                float t = MathHelper.Clamp(Vector2.Dot(center - a, edge) / edge.LengthSquared(), 0, 1);
                nearest = Math.Min(nearest, Vector2.Distance(center, a + t * edge));
            }
            return nearest - circle._radius;
        }

        /// <summary>
        /// The edge of polygon 1 that polygon 2 lies furthest outside of, and that distance.
        /// </summary>
        private static float MaxSeparation(PolygonShape polygon1, ref Transform xf1, PolygonShape polygon2, ref Transform xf2, out int edge)
        {
            edge = 0;
            float best = float.MinValue;
            Vector2[] vertices1 = polygon1._vertices;
            Vector2[] vertices2 = polygon2._vertices;
            for (int i = 0; i < vertices1.Length; i++)
            {
                Vector2 normal = xf1.R.Multiply(polygon1._normals[i]);
                Vector2 origin = xf1.Apply(vertices1[i]);
                float deepest = float.MaxValue;
                for (int j = 0; j < vertices2.Length; j++)
                {
                    deepest = Math.Min(deepest, Vector2.Dot(xf2.Apply(vertices2[j]) - origin, normal));
                }
                if (deepest > best)
                {
                    best = deepest;
                    edge = i;
                }
            }
            return best;
        }

        /// <summary>
        /// Separating axes pick the reference face; the other polygon's most opposed edge is clipped
        /// to the reference face's sides, giving up to two points.
        /// </summary>
        private static void CollidePolygons(PolygonShape polygonA, ref Transform xfA, bool staticA, PolygonShape polygonB, ref Transform xfB, bool staticB, float margin, out Manifold manifold)
        {
            manifold = new Manifold();
            int edgeA, edgeB;
            float separationA = MaxSeparation(polygonA, ref xfA, polygonB, ref xfB, out edgeA);
            if (separationA > margin)
            {
                return;
            }
            float separationB = MaxSeparation(polygonB, ref xfB, polygonA, ref xfA, out edgeB);
            if (separationB > margin)
            {
                return;
            }

            // A's face is preferred when both are about as good, so the choice does not flicker, and
            // a static polygon's face is preferred clearly: its faces are the level's surfaces.
            float preferA = 0.1f * Settings.LinearSlop;
            if (staticA != staticB)
            {
                preferA = staticA ? Settings.StaticFacePreference : -Settings.StaticFacePreference;
            }
            bool flip = separationB > separationA + preferA;
            PolygonShape reference = flip ? polygonB : polygonA;
            PolygonShape incident = flip ? polygonA : polygonB;
            Transform xfRef = flip ? xfB : xfA;
            Transform xfInc = flip ? xfA : xfB;
            int referenceEdge = flip ? edgeB : edgeA;
            // A corner of a static piece near a moving body's face may be an inner corner of the
            // outline the piece was cut from, which nothing can really hit: it must overlap to count.
            if (staticA != staticB && (flip ? staticA : staticB))
            {
                margin = 0;
            }
            manifold._margin = margin;

            Vector2 normal = xfRef.R.Multiply(reference._normals[referenceEdge]);
            int incidentEdge = 0;
            float mostOpposed = float.MaxValue;
            for (int i = 0; i < incident._normals.Length; i++)
            {
                float d = Vector2.Dot(xfInc.R.Multiply(incident._normals[i]), normal);
                if (d < mostOpposed)
                {
                    mostOpposed = d;
                    incidentEdge = i;
                }
            }
            Vector2 i1 = xfInc.Apply(incident._vertices[incidentEdge]);
            Vector2 i2 = xfInc.Apply(incident._vertices[(incidentEdge + 1) % incident._vertices.Length]);
            Vector2 r1 = xfRef.Apply(reference._vertices[referenceEdge]);
            Vector2 r2 = xfRef.Apply(reference._vertices[(referenceEdge + 1) % reference._vertices.Length]);
            Vector2 tangent = Vector2.Normalize(r2 - r1);
            if (!ClipSegment(ref i1, ref i2, -tangent, -Vector2.Dot(tangent, r1) + margin) ||
                !ClipSegment(ref i1, ref i2, tangent, Vector2.Dot(tangent, r2) + margin))
            {
                return;
            }

            manifold._type = flip ? ManifoldType.FaceB : ManifoldType.FaceA;
            manifold._localNormal = reference._normals[referenceEdge];
            manifold._localPoint = reference._vertices[referenceEdge];
            if (Vector2.Dot(i1 - r1, normal) <= margin)
            {
                manifold.AddPoint(xfInc.ApplyInverse(i1));
            }
            if (Vector2.Dot(i2 - r1, normal) <= margin && Vector2.DistanceSquared(i1, i2) > 1e-10f)
            {
                manifold.AddPoint(xfInc.ApplyInverse(i2));
            }
        }

        /// <summary>
        /// Keeps the part of segment p1-p2 where Dot(normal, p) is at most offset; false when none is
        /// left.
        /// </summary>
        private static bool ClipSegment(ref Vector2 p1, ref Vector2 p2, Vector2 normal, float offset)
        {
            float d1 = Vector2.Dot(normal, p1) - offset;
            float d2 = Vector2.Dot(normal, p2) - offset;
            if (d1 > 0 && d2 > 0)
            {
                return false;
            }
            if (d1 > 0)
            {
                p1 += (p2 - p1) * (d1 / (d1 - d2));
            }
            else if (d2 > 0)
            {
                p2 += (p1 - p2) * (d2 / (d2 - d1));
            }
            return true;
        }
    }
}
