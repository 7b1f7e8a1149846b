using Microsoft.Xna.Framework;
namespace Box2D.XNA.Contributions.Utilities.ConvexDecomposition
{
	/// <summary>
	/// Used for reference when triangulating our outline.  Consists
	/// of a node and a linked list of connected nodes.
	/// </summary>
	class PolyNode
	{
		// this should be more than is practical
		private const int MAX_CONNECTED = 32;
		/// <summary>
		/// Squared distance below which two node positions count as the same point; compare against
		/// LengthSquared, not Length.
		/// </summary>
		public const float COLLAPSE_DIST_SQR = 1.4210855e-14f;

		public Vector2 position;
		/// <summary>
		/// Fixed capacity: adding a 33rd distinct connection throws IndexOutOfRangeException, since
		/// AddConnection does no bounds check.
		/// </summary>
		public PolyNode[] connected = new PolyNode[MAX_CONNECTED];
		public int nConnected;

		public bool visited; // a flag used at times by algorithms to test which nodes have been visited already

		/// <summary>
		/// True when direction A turns further right than B, given each as sine and cosine relative
		/// to the incoming direction. Negative sines beat any non-negative sine; within the same
		/// half the cosine decides.
		/// </summary>
		private static bool IsRighter(float sinA, float cosA, float sinB, float cosB)
		{
			if (sinA < 0.0f)   // A is in range of 0 to -180
			{
				if (sinB <= 0.0f) // B is also in range of 0 to -180
				{
					if (cosA <= cosB)
						return true;
					return false;
				}

				return true;
			}

			// Here A lies in 0 to 180, so a negative-sine B always wins and a larger cosine is
			// more to the right.
			if (sinB >= 0.0f)  // B is also in range of 0 to 180
			{
				if (cosA <= cosB)
					return false;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Constructor.  Set the position.
		/// </summary>
		/// <param name="pos">The position of this node</param>
		public PolyNode(Vector2 pos)
		{
			// Set the position.
			position = pos;

			// Initialize the connection count.
			nConnected = 0;

			visited = false;
		}

		public PolyNode()
		{
			nConnected = 0;
			visited = false;
		}


		/// <summary>
		/// Add a connection.
		/// </summary>
		/// <param name="toMe">The other node to add to our connections.</param>
		public void AddConnection(PolyNode toMe)
		{
			// If this already contains the new node, then just be done.
			for (int i = 0; i < nConnected; i++)
			{
				// Duplicates are ignored, so each neighbour appears at most once in the list.
				if (connected[i] == toMe)
					return;
			}

			// Add the new connection.
			connected[nConnected] = toMe;

			// Increment the count.
			nConnected++;
		}

		/// <summary>
		/// If fromMe is not connected, index stays -1 while the count still drops, so the list
		/// loses its last entry; only call this for a node known to be connected.
		/// </summary>
		public void RemoveConnection(PolyNode fromMe)
		{
			// First find the index.

			int index = -1;

			for (int i = 0; i < nConnected; i++)
			{
				if (fromMe == connected[i])
				{
					index = i;
					break;
				}
			}

			// The freed tail slot keeps its old reference; only the first nConnected entries are
			// meaningful.
			nConnected--;

			// Start at the caught node and slide the rest down
			for (int k = index; k < nConnected; k++)
				connected[k] = connected[k + 1];
		}

		/// <summary>
		/// No range check: index must be within 0 to nConnected-1.
		/// </summary>
		public void RemoveConnectionByIndex(int index)
		{
			// first decrement its number
			nConnected--;

			// start at the caught node and slide the rest down
			for (int i = index; i < nConnected; i++)
				connected[i] = connected[i + 1];
		}

		public bool IsConnectedTo(PolyNode me)
		{
			bool connect = false;

			for (int i = 0; i < nConnected; i++)
			{
				if (me == connected[i])
				{
					connect = true;
					break;
				}
			}

			return connect;
		}

		/// <summary>
		/// Returns the neighbour reached by turning furthest right when arriving from incoming.
		/// With one connection, incoming itself comes back, meaning a dead end to backtrack from.
		/// </summary>
		public PolyNode GetRightestConnection(PolyNode incoming)
		{
			if (nConnected == 0)
			{
				System.Diagnostics.Debug.Assert(false);
				return null;
			}
			else if (nConnected == 1)
				return incoming;

			Vector2 dirIn = position - incoming.position;
			float lenIn = dirIn.Length();
			// Coincident positions give zero length here and NaN directions; callers keep nodes
			// apart by COLLAPSE_DIST_SQR.
			dirIn = dirIn / lenIn;

			// find the connection that most accurately forms a straight line with the incoming
			// connection.
			PolyNode toRet = null;
			for (int i = 0; i < nConnected; i++)
			{
				// Never turn straight back the way we came while another choice exists.
				if (connected[i] == incoming)
					continue;

				Vector2 dir = connected[i].position - position;
				float len = dir.LengthSquared();
				dir.Normalize();

				float cos = Vector2.Dot(dirIn, dir);
				float sin = MathUtils.Cross(dirIn, dir);

				if (toRet != null)
				{
					// is it righter?

					if (IsRighter(sin, cos, MathUtils.Cross(dirIn, Vector2.Normalize(toRet.position - position)),
						Vector2.Dot(dirIn, Vector2.Normalize(toRet.position - position))))
						toRet = connected[i];
				}
				else
					toRet = connected[i];
			}

			return toRet;
		}


		/// <summary>
		/// Lets a walk start with only a direction: a fake predecessor is placed one incomingDir
		/// behind this node.
		/// </summary>
		public PolyNode GetRightestConnection(Vector2 incomingDir)
		{
			// create a "proxy" node to pass on
			Vector2 newPos = position - incomingDir;
			PolyNode incomingFake = new PolyNode(newPos);

			PolyNode toRet = GetRightestConnection(incomingFake);
			return toRet;
		}
	}
}
