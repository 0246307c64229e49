using UnityEngine;
using System.Collections.Generic;

// class that defines a connection between two points.
// Jump connections are end-to-end, walk connections will auto-generate
// extra nodes in-between points on creation.
[System.Serializable]
public class PointConnection
{
	/// <summary>
	/// Editor-authored link between two scene transforms. Walk links are split into nodes about 1
	/// unit apart, while Jump links stay a single edge.
	/// </summary>
	[System.Serializable]
	public enum ConnType { Walk, Jump }			// type of connection between nodes
	public ConnType type;						// what type of connection
	public Transform A;							// transform A of connection
	public Transform B;							// transform B of connection
}

// A path, complete organized list of adjacent nodes (thus complete edges) to destination
public class NavPath
{
	private int current;						// current node on path
	
	public Vector3 endPoint = Vector3.zero;
	public List<PathNode> path = new List<PathNode>(128);

	public bool finished = true;
	
	public void Reset()
	{
		// start at the top (current-1) on new path
		current = path.Count - 1;
		finished = false;
	}
	
	// call when current target is reached.
	public void nodeReached()
	{
		current--;	
	}
	
	// fetch current target node
	public Vector3 targetNode()
	{
		if (current < 0)
			return endPoint;
		
		return path[current].Position;
	}
	// "peek" forward and look at the next node
	public Vector3 peek()
	{
		// When at or past the last node, peek returns endPoint.
		if (current <= 0)
			return endPoint;
		
		return path[current-1].Position;
	}
		// fetch current edge type, walk, jump, etc...
	public PathEdge.EdgeType edgeType()
	{
		if (current <= 0)
			return PathEdge.EdgeType.Walk;
		
		return path[current].GetConnection(path[current-1]).type;
	}
	
	/// <summary>
	/// Returns the type of the edge after the current one; with fewer than two nodes left it
	/// reports Walk.
	/// </summary>
	public PathEdge.EdgeType NextEdgeType()
	{
		if (current < 2)
			return PathEdge.EdgeType.Walk;
		
		return path[current-1].GetConnection(path[current-2]).type;
	}
}

// class that defines agent navigation graph
[System.Serializable]
public class NavigationGraph : MonoBehaviour
{
	public readonly bool LOG_NAVPATHS = false;
	
	// properties
	public float nodeRadius { get { return _nodeRadius; } }
	
	// raw list of edges that define the graph
	public List<PointConnection> connections = new List<PointConnection>();
	
	// bounding box of nav field
	public Bounds bounds = new Bounds();	
	
	private List<PathNode> _nodes = new List<PathNode>();			// raw list of nodes that define the graph

	private List<PathNode> _escapeNodes = new List<PathNode>();		// dead end nodes. agents will use these when their move destination is bad. maybe
	
	private float _nodeRadius = 0.5f;								// node proximity radius when used to find nearest node.

	// pathfinding vars

	private List<PathNode> _openList = new List<PathNode>(); 		// holds are untested nodes

	/// <summary>
	/// Starts at 1 because 0 is the default queryId of a fresh node, so every new node counts as
	/// unvisited by the first query.
	/// </summary>
	private int _queryCount = 1;									// query counter. keep query number count to track which queries nodes belong.

	// called at launch
	void Awake()
	{
		BuildPathNodeGraph();
	}
	
	// find nearest node to a passed in position.
	public PathNode GetNearestNode(Vector3 point, float maxDistance = 1.0f)
	{		
		// Squared distances are compared, which avoids a square root; a null result means no node
		// lies within maxDistance.
		float goodDistance = maxDistance * maxDistance;
		float bestDistance = float.MaxValue;
		
		PathNode bestNode = null;
		
		for (int i = 0; i < _nodes.Count; i++)
		{
			float dist = (_nodes[i].Position - point).sqrMagnitude;
			if ( dist < bestDistance )
			{
				bestDistance = dist;
				bestNode = _nodes[i];
			}
		}
		
		if ( bestDistance > goodDistance )
			return null;
		
		return bestNode;
	}

	// get a node off the map for escaping when targeted destination is unreachable
	public PathNode GetEscapeNode(Vector3 point)
	{
		// get the farthest escape node away from the point
		float maxDistance = float.MinValue;
		PathNode bestNode = null;
		
		foreach (var node in _escapeNodes)
		{
			float dist = (node.Position - point).sqrMagnitude;
			if ( dist > maxDistance )
			{
				maxDistance = dist;
				bestNode = node;
			}
		}
		
		return bestNode;
	}
	
	// get random node from nav field (debug use)
	public PathNode GetRandomNode()
	{
		// Throws when the graph has no nodes.
		int idx = Random.Range(0, _nodes.Count);
		return _nodes[idx];
	}
	
	// find path
	public bool FindPath(PathNode begin, PathNode end, ref List<PathNode> _path)
	{
		// A new id per search invalidates the per-node open and visited flags without clearing
		// every node.
		int queryId = _queryCount++;
		_openList.Clear();								
		_path.Clear();
		
		begin.query.queryId = queryId;
		begin.query.atOpenList = true;
		begin.parent = null;
		_openList.Add(begin);							// add first node to open list

		_openList[0].H = Heurestic(begin.Position, end.Position);		// calculate H with start node
		_openList[0].CalculateG();										// calculate G with next node

		while ( _openList.Count != 0 )
		{
			PathNode current = FindLowestF(ref _openList);		// start with the best node
			
			// test right away for finish condition
			if ( current == end )
			{
				// trace back the path
				for(; current != null; current = current.parent)
				{
					_path.Add(current);
				}
				
				return true;
			}
			
			// move from open to closed
			_openList.Remove(current);
			current.query.atOpenList = false;
			
			// go through adjacent nodes
			for(int i=0; i < current.ConnectionCount(); ++i)
			{
				PathNode adj = current.GetConnection(i).toNode;
				
				// The step cost is the squared distance; for example, a step of 1 unit costs 1 and
				// a step of 3 units costs 9.
				int adj_g = current.G + Mathf.RoundToInt((adj.Position - current.Position).sqrMagnitude);
				int adj_h = Heurestic(adj.Position, end.Position);
				
				// if node has been visited already, test if current is a better match
				if (adj.query.queryId == queryId)
				{
					// already visited. if not still in open list, just ignore now that we don't do closed list separately
					if (!adj.query.atOpenList)
						continue;

					// in the open list. test against current attempt.
					if (adj.G > adj_g)
					{
						adj.parent = current;
						adj.H = adj_h;
						adj.CalculateG();
					}
				}
				else
				{
					// set values and put of open list
					adj.query.queryId = queryId;
					adj.query.atOpenList = true;
					adj.parent = current;
					adj.H = adj_h;
					adj.CalculateG();
					_openList.Add(adj);
				}
			}
		}
		
		return false;							// couldn't find a path
	}
	
	/// <summary>
	/// Horizontal distance is weighted ten times the vertical, so that dx=2, dy=5 gives 25.
	/// </summary>
	int Heurestic(Vector3 begin, Vector3 end)
	{
		Vector3 toend = end - begin;
		
		float dist = 10 * Mathf.Abs(toend.x) + Mathf.Abs(toend.y);
		
		return Mathf.RoundToInt(dist);
	}
	
	PathNode FindLowestF(ref List<PathNode> nodes)
	{
		int best = int.MaxValue;
		int index = 0;
		
		for(int i=0; i < nodes.Count; ++i)
		{
			// G is recomputed from the parent's G on every scan, so an improved parent passes its
			// new cost on.
			nodes[i].CalculateG();
			if (nodes[i].F < best)
			{
				best = nodes[i].F;
				index = i;
			}
		}
		
		return nodes[index];
	}
	
	void BuildPathNodeGraph()
	{
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		
		// loop through connections and build path nodes
		foreach (var pc in connections)
		{
			// Nodes are matched by exact position, so connections that share a transform also
			// share a node.
			PathNode A = _nodes.Find(n => n.Position == pc.A.position);
			PathNode B = _nodes.Find(n => n.Position == pc.B.position);
			
			if ( A == null )
			{
				if (LOG_NAVPATHS)
					Debug.Log ("node A not found, creating it...");
				A = new PathNode(pc.A.position);
				_nodes.Add (A);
				
			}
			
			if ( B == null)
			{
				if (LOG_NAVPATHS)
					Debug.Log ("node B not found, creating it...");
				B = new PathNode(pc.B.position);
				_nodes.Add (B);
			}
			
			min = Vector3.Min(A.Position, min);
			min = Vector3.Min(B.Position, min);
			max = Vector3.Max(A.Position, max);
			max = Vector3.Max(B.Position, max);
			
			PathEdge.EdgeType edgeType = pc.type == PointConnection.ConnType.Walk ? PathEdge.EdgeType.Walk : PathEdge.EdgeType.Jump;

			if ( A.ConnectsTo(B) )
				Debug.LogError("wtf, connection from " + A.Position + " to " + B.Position + " already exists!");
			
			if ( edgeType == PathEdge.EdgeType.Jump )
			{
				A.AddConnection( B, edgeType );
				B.AddConnection( A, edgeType );
			}
			else
				BuildIntermediateWalkNodes(A,B);
		}
		
		// The bounds are padded by 2 on x and y, and z is fixed to the range -10 to 10.
		min.x -= 2.0f;
		min.y -= 2.0f;
		max.x += 2.0f;
		max.y += 2.0f;
		max.z = 10.0f;
		min.z = -10.0f;
		
		bounds.SetMinMax(min, max);
		
		// Escape nodes are the nodes nearest the two bound corners within 25 units; a corner with
		// no node that close adds none.
		PathNode en1 = GetNearestNode(min, 25.0f);
		PathNode en2 = GetNearestNode(max, 25.0f);
		
		if (en1 != null)
			_escapeNodes.Add (en1);
		if (en2 != null)
			_escapeNodes.Add (en2);
	}
	
	void BuildIntermediateWalkNodes(PathNode a, PathNode b)
	{
		float radius = 1.0f;
		Vector3 diff = b.Position - a.Position;
		Vector3 normal = diff.normalized;
		float total = diff.magnitude;
		// For example, a length of 3.6 gives count 3, which places nodes at 1 and 2, and the last
		// one links to b, 1.6 units away.
		int count = Mathf.FloorToInt( total / radius );
		
		Vector3 temp = a.Position;
		PathNode last = a;
		PathNode _new = null;
		
		// note count-1, we already have start, so only need to create a-1 intermediate nodes
		for(int i=1; i < count; ++i)
		{
			_new = new PathNode(temp + (normal*radius*i));
			last.AddConnection(_new, PathEdge.EdgeType.Walk);
			_new.AddConnection(last, PathEdge.EdgeType.Walk);
			_nodes.Add (_new);
			last = _new;
		}
		
		last.AddConnection(b, PathEdge.EdgeType.Walk);
		b.AddConnection(last, PathEdge.EdgeType.Walk);
	}
	
	// debug draw all the connections and nodes
	void OnDrawGizmos()
	{
		foreach (PointConnection pc in connections)
		{
			Gizmos.color = pc.type == PointConnection.ConnType.Walk ? Color.blue : Color.red;

			if ( pc.A == null || pc.B == null )
			{
				// The loop returns immediately after Remove, since changing the list invalidates
				// the foreach enumerator.
				connections.Remove(pc);
				return;
			}
			
			float radius = 1.0f;
			
			Gizmos.DrawLine(pc.A.position, pc.B.position);
			
			if ( pc.type == PointConnection.ConnType.Walk )
			{
				Vector3 diff = pc.B.position - pc.A.position;
				Vector3 normal = diff.normalized;
				float total = diff.magnitude;
				int count = Mathf.FloorToInt( total / radius );
				Gizmos.color = Color.cyan;
				
				for(int i=1; i < count; ++i)
				{
					Gizmos.DrawWireSphere(pc.A.position + (normal*radius*i), 0.5f);
				}
			}
		}
		
		foreach(PathNode node in _nodes)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireCube(node.Position, new Vector3(0.5f,0.5f,0.5f));
			
			for(int i=0; i < node.ConnectionCount(); ++i)
			{
				PathEdge pe = node.GetConnection(i);
				Gizmos.color = Color.magenta;
				Gizmos.DrawLine(pe.fromNode.Position, pe.toNode.Position);
			}
		}
		
		Gizmos.color = Color.blue;
		foreach (PathNode node in _escapeNodes)
		{
			Gizmos.DrawSphere(node.Position, 0.25f);
		}
	}
}

public class PathNode
{
	// property accessors
	public int F
	{
		get { return G + H; }
	}
	public Vector3 Position { get { return _position; } }
	
	public class PathQuery
	{
		public int queryId;					// query identifier. allows tracking which query it passed through, to know if this is a repeat or new query. 0 is default, belonging to no query.
		public bool visited;				// have we visited you?
		public bool atOpenList;				// are we currently in your open list?
		
	}
	
	public PathNode parent;
	
	public int G;
	public int H;
	
	public PathQuery query = new PathQuery();				// structure holding pathfinding query information. like id, if a node is open or visited etc.
	
	private Vector3 _position = new Vector3();

	List<PathEdge> _edges = new List<PathEdge>();
	
	public PathNode(Vector3 position)
	{
		_position = position;
		parent = null;
		G = H = 0;
	}

	public int ConnectionCount()
	{
		return _edges.Count;
	}
	public PathEdge GetConnection(int index)
	{
		return _edges[index];
	}

	public PathEdge GetConnection(PathNode node)
	{
		return _edges.Find(n => n.toNode == node);
	}
	
	public void AddConnection(PathNode node, PathEdge.EdgeType type)
	{
		PathEdge edge = new PathEdge(this, node, type);
		_edges.Add(edge);
	}
	
	public bool ConnectsTo(PathNode node)
	{
		PathEdge edge = _edges.Find(n => n.toNode == node);
		return edge != null;
	}
	
	// always use this directly after calculating heuristic
	public void CalculateG()
	{
		G = 0;
		
		if (parent != null)
		{
			// first we need to check dist of current node to parent
			G = Mathf.RoundToInt((parent.Position - Position).sqrMagnitude);
			
			// the parent's G already holds the cost of the path up to it
			G += parent.G;
		}
	}
}

// a connection between two path nodes. has requirements and extra data, like type of edge (walk, jump, etc), requirements to use this edge.
// should be a class and stored as a pointer in pathnodes.
public class PathEdge
{
	public enum EdgeType { Walk, Jump }

	public EdgeType type;
	public PathNode fromNode;
	public PathNode toNode;
	
	public PathEdge(PathNode fromNode, PathNode toNode, EdgeType edgeType)
	{
		this.fromNode = fromNode;
		this.toNode = toNode;
		type = edgeType;
	}
}
