/*
 * Holds a shape as a flat list of points in which each consecutive pair is one line segment. The
 * list is filled from data nodes holding outlines, circles and polygons, and named points can be
 * looked up with an optional transform. The same pairs are turned into screen lines by render,
 * into flying debris particles by breakUp, and into an axis-aligned bound by getCorner.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace StickRun
{
	class LineShape
	{
		GameResource m_gameResource;
		
		public LineShape(GameResource resource)
		{
			m_gameResource = resource;
		}

		/// <summary>
		/// Segment endpoints in pairs: points 0 and 1 form the first segment, points 2 and 3 the
		/// next, and so on.
		/// </summary>
		List<Vector3> m_points = new List<Vector3>();
		Dictionary<string,Vector3> m_namedPoints = new Dictionary<string,Vector3>();

		public const float	s_lineThickness = 3.0f;

		public LineShape(GameResource resource,DataNode data)
		{
			Vector3 partPosition = data.getVector();
			m_gameResource = resource;

			for (int i = 0, mx = data.getNodeCount();i < mx;i++)
			{
				DataNode current = data.getNode(i);

				// "points" is tested separately from the circle/poly chain, and only the outline
				// points are offset by the part position.
				if (current.getName() == "points")
					addPoints(current, partPosition);

				if(current.getName() == "circle")
					addCircle(current);
				else if(current.getName() == "poly")
					addPoly(current);
			}
		}


		public void	addCircle(DataNode node)
		{
			Vector3 partPosition = node.getVector();
			float rad = node.getNode("radius").getValueF();
			int detail = 10;
			if(node.getNode("detail") != null)
				detail = node.getNode("detail").getValueI();

			for (int i = 0; i < detail; i++)
			{
				// Each step adds both ends of one chord. With detail 4 and radius 1, i = 0 gives
				// (0, -1) to (1, 0), so the circle starts at negative Y and moves toward positive
				// X.
				float angleA = MathHelper.ToRadians((i / (float)detail) * 360.0f);
				float angleB = MathHelper.ToRadians(((i+1) / (float)detail) * 360.0f);

				addPoint(partPosition + new Vector3((float)Math.Sin(angleA) * rad,-(float)Math.Cos(angleA) * rad,0.0f));
				addPoint(partPosition + new Vector3((float)Math.Sin(angleB) * rad,-(float)Math.Cos(angleB) * rad,0.0f));
			}
		}

		public void addPoly(DataNode node)
		{
			for (int i = 0, mx = node.getNodeCount();i < mx;i++)
			{
				DataNode current = node.getNode(i);

				// Poly points are added once each, so consecutive points pair into segments: p0 to
				// p1, p2 to p3.
				if(current.getName() == "point")
					addPoint(current.getVector());

				// Any child with a "name" node is stored, whether or not it is a "point".
				if(current.getNode("name") != null)
					m_namedPoints[current.getNode("name").getValue()] = current.getVector();
			}
		}

		public void	addPoints(DataNode node, Vector3 partPosition)
		{
			Vector2 myPosition = new Vector2(partPosition.X,partPosition.Y);
			Vector2[][] loaded = ComponentOutline.loadPoints(node);

			foreach (Vector2[] points in loaded)
			{
				int numPoints = points.Length;
				// Points are moved into part-local space in place, so the loaded arrays are
				// changed.
				points[0] = points[0] - myPosition;
				addPoint(points[0]);

				for (int i = 1; i < numPoints; i++)
				{
					points[i] = points[i] - myPosition;
					// Each inner point is added twice to close one segment and open the next; with
					// A, B and C the list becomes A,B,B,C,C,A, that is AB, BC and CA.
					addPoint(points[i]);
					addPoint(points[i]);
				}

				addPoint(points[0]);
			}
		}

		public void	addPoint(Vector2 point)
		{
			m_points.Add(new Vector3(point,0));
		}

		public void	addPoint(Vector3 point)
		{
			m_points.Add(point);
		}

		public Vector3	getNamedPoint(string point, Matrix transform)
		{
			return Vector3.Transform(m_namedPoints[point], transform);
		}

        public Vector3 getNamedPoint(string point)
        {
            return m_namedPoints[point];
        }

		public void	breakUp(Matrix transform, Vector3 maxVel, float maxAngularVel, ComponentParticleManager cpm, System.Windows.Media.Color color)
		{
			if (m_points.Count == 0)
				return;

			Vector3 pointLast = m_points[m_points.Count - 1];
			bool useThis = false;

			int numParts = 0;
			foreach (Vector3 point in m_points)
			{
				if (useThis)
				{
					Vector3 thisOne = Vector3.Transform(point, transform);
					Vector3 thatOne = Vector3.Transform(pointLast, transform);

					cpm.addParticle(new Vector3(thisOne.X,thisOne.Y,0), new Vector3(thatOne.X,thatOne.Y,0), s_lineThickness, 1.0f, cpm.getRandVelocity(maxVel), cpm.getRandAngularVelocity(maxAngularVel), color, null, Vector2.Zero, 0.0f);
					numParts++;
				}

				// The flag toggles, so a particle is made only at odd indexes, pairing each point
				// with the one before it: (0,1), (2,3).
				useThis = !useThis;

				pointLast = point;
			}
		}

		public void	render(AnimationState astate)
		{
			if (m_points.Count == 0)
				return;

			// A new list replaces any earlier one on the animation state each call.
			astate.m_lineList = new List<System.Windows.Shapes.Line>();

			// The point count must be even, or m_points[i + 1] is out of range on the last step.
			for (int i = 0, mx = m_points.Count;i < mx;i += 2)
			{
				Vector3 point0 = m_points[i];
				Vector3 point1 = m_points[i + 1];

                var line = new System.Windows.Shapes.Line() {
                    Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White),
                    StrokeThickness = 0.25f,
                    StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                    StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                    StrokeLineJoin = System.Windows.Media.PenLineJoin.Round
                };

                line.X1 = point1.X;
                line.Y1 = point1.Y;
                line.X2 = point0.X;
                line.Y2 = point0.Y;

                astate.m_lineList.Add(line);
			}
		}

		public Vector3 getCorner(VectorCharacter.Corners whichCorner, Matrix transform)
		{
			// The list must not be empty. Each axis is taken separately, so the result may not be
			// any one point; any value other than MinCorner gives the maximum.
			Vector3 corner = Vector3.Transform(m_points[0], transform);
			
			foreach (Vector3 v in m_points)
			{
				Vector3 transformedPoint = Vector3.Transform(v,transform);

				if (whichCorner == VectorCharacter.Corners.MinCorner)
				{
					if (transformedPoint.X < corner.X)
						corner.X = transformedPoint.X;
					if (transformedPoint.Y < corner.Y)
						corner.Y = transformedPoint.Y;
					if (transformedPoint.Z < corner.Z)
						corner.Z = transformedPoint.Z;
				}
				else
				{
					if (transformedPoint.X > corner.X)
						corner.X = transformedPoint.X;
					if (transformedPoint.Y > corner.Y)
						corner.Y = transformedPoint.Y;
					if (transformedPoint.Z > corner.Z)
						corner.Z = transformedPoint.Z;
				}
			}

			return corner;
		}
	}
}
