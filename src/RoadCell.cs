using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One cell of the road: the pooled tile placed in the world, the path a runner follows across it,
/// and the cells laid after it.
/// Headings: north is +z, east +x, south -z, west -x (yaw 0, 90, 180, 270). A cell is
/// roadDistancePerCell * zScale long and its position is its centre, which is also where an L or T
/// tile turns. Progress runs from 0 at the entry edge to 1 at the exit edge, so 0.5 is the centre;
/// values outside 0..1 carry on along the entry or exit heading.
/// </summary>
[System.Serializable]
public class RoadCell
{
	/// <summary>
	/// The number of a type indexes RoadController's chance table; the random pick weights 0-6,
	/// 15, 16 and 21-25, so only tiles RoadController keeps a pool for sit there.
	/// </summary>
	public enum cellType
	{
		I_Tile = 0,
		I_Tile_Broken = 1,
		I_Tile_Switch = 2,
		I_Tile_Jump = 3,
		L_Tile = 4,
		I_Tile_Duck = 5,
		T_Tile = 6,
		Opening_Tile = 7,
		I_Tile_Tunnel_Entrance = 8,
		I_Tile_TunnelInterior_before = 9,
		I_Tile_TunnelInterior_after = 10,
		I_Tile_Tunnel_Exit = 11,
		I_Tile_Half_Wide_L = 15,
		I_Tile_Half_Wide_R = 16,
		I_Tile_Half_R = 17,
		I_Tile_Half_Front_R = 18,
		I_Tile_Half_Rear_R = 19,
		I_Tile_Half_Rear_L = 20,
		I_Tile_JumpDuck = 21,
		I_Tile_Half_Mid_L = 22,
		I_Tile_Half_Mid_R = 23,
		I_Tile_Side_L = 24,
		I_Tile_Side_R = 25
	}

	/// <summary>
	/// Straight headings, turns named entering_leaving, and T junctions named by the entering
	/// heading (they leave to its left or right).
	/// </summary>
	public enum cellDirection
	{
		north,
		east,
		south,
		west,
		north_east,
		east_south,
		south_west,
		west_north,
		north_west,
		east_north,
		south_east,
		west_south,
		north_T,
		east_T,
		south_T,
		west_T,
		invalid
	}

	public cellType type;
	public cellDirection direction;
	public float zScale = 1f;
	public int num;
	public bool inUse;
	public bool visited;
	public bool current;
	public CellQueueType queueType;
	public Vector3 position;
	public RoadThemeSubSet roadThemeSubSet;
	public GameObject mesh;
	public bool isTunnelInterior;
	public CellCollider cellCollider;

	[System.NonSerialized]
	private RoadCell _previous;
	[System.NonSerialized]
	private List<RoadCell> _next = new List<RoadCell>();

	/// <summary>
	/// Takes the fetched tile, places it at pos facing the entering heading, and links the cell
	/// after previous.
	/// </summary>
	public void initialise(int _num, GameObject _mesh, Vector3 pos, cellDirection dir, cellType _type,
		RoadThemeSubSet subSet, RoadCell previous, CellQueueType _queueType, float _zScale)
	{
		num = _num;
		mesh = _mesh;
		position = pos;
		direction = dir;
		type = _type;
		roadThemeSubSet = subSet;
		queueType = _queueType;
		zScale = _zScale;

		inUse = true;
		visited = false;
		current = false;
		isTunnelInterior = type == cellType.I_Tile_TunnelInterior_before || type == cellType.I_Tile_TunnelInterior_after;

		_previous = previous;
		if (previous != null)
		{
			previous._next.Add(this);
		}

		mesh.transform.position = position;
		mesh.transform.rotation = getRotation(getEntryDir(direction));

		cellCollider = mesh.GetComponentInChildren<CellCollider>();
		if (cellCollider != null)
		{
			cellCollider.hasStumbled1 = false;
			cellCollider.hasStumbled2 = false;
		}
	}

	/// <summary>
	/// Frees the cell and unlinks it. Type and zScale are kept, so a free straight of the same
	/// length can be picked again.
	/// </summary>
	public void reset()
	{
		if (_previous != null)
		{
			_previous._next.Remove(this);
		}
		_previous = null;
		for (int i = 0; i < _next.Count; i++)
		{
			_next[i]._previous = null;
		}
		_next.Clear();

		inUse = false;
		visited = false;
		current = false;
		isTunnelInterior = false;
		mesh = null;
		cellCollider = null;
	}

	/// <summary>
	/// The following cell entered with this heading (a T tile has one per branch), or null.
	/// </summary>
	public RoadCell getNext(cellDirection dir)
	{
		for (int i = 0; i < _next.Count; i++)
		{
			if (getEntryDir(_next[i].direction) == dir)
			{
				return _next[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The heading at this progress: the entering heading before the centre, the leaving one from
	/// 0.5 on. On a T tile that is pendingDir when it is one of the branches, else the first branch.
	/// </summary>
	public cellDirection _getCellProgressDirection(float progress, cellDirection pendingDir)
	{
		if (progress < 0.5f)
		{
			return getEntryDir(direction);
		}
		if (direction >= cellDirection.north_T && direction <= cellDirection.west_T)
		{
			cellDirection d1, d2;
			getAvailableDirectionT(direction, out d1, out d2);
			return pendingDir == d2 ? d2 : d1;
		}
		return getResultDir(direction, true);
	}

	/// <summary>
	/// Whether a runner heading dir may leave this cell: the leaving heading, or either branch of
	/// a T tile.
	/// </summary>
	public bool isValidTurnDirection(cellDirection dir)
	{
		if (direction >= cellDirection.north_T && direction <= cellDirection.west_T)
		{
			cellDirection d1, d2;
			getAvailableDirectionT(direction, out d1, out d2);
			return dir == d1 || dir == d2;
		}
		return dir == getResultDir(direction, true);
	}

	/// <summary>
	/// The runner's path. Until the runner has turned it goes straight on along the entering
	/// heading; once turned it lies on the line of the leaving heading through the centre, at any
	/// progress, so a turn taken early or late stays where the runner stood.
	/// </summary>
	public Vector3 getCellProgressPosition(float progress, cellDirection pendingDir, float _zScale, bool turned)
	{
		cellDirection heading = turned ? _getCellProgressDirection(1f, pendingDir) : getEntryDir(direction);
		return position + getDirectionVector(heading) * (GlobalSettings.GetInstance().roadDistancePerCell * _zScale * (progress - 0.5f));
	}

	public Quaternion getCellProgressRotation(float progress, cellDirection pendingDir, bool turned)
	{
		return getRotation(turned ? _getCellProgressDirection(1f, pendingDir) : getEntryDir(direction));
	}

	/// <summary>
	/// The road's own path: along the entering heading to the centre, then along the leaving one.
	/// </summary>
	public Vector3 _getCellProgressPosition(float progress, cellDirection pendingDir, float _zScale)
	{
		cellDirection heading = _getCellProgressDirection(progress, pendingDir);
		return position + getDirectionVector(heading) * (GlobalSettings.GetInstance().roadDistancePerCell * _zScale * (progress - 0.5f));
	}

	public Quaternion _getCellProgressRotation(float progress, cellDirection pendingDir)
	{
		return getRotation(_getCellProgressDirection(progress, pendingDir));
	}

	#region Static

	public static bool IsTurn(cellType t)
	{
		return t == cellType.L_Tile || t == cellType.T_Tile;
	}

	/// <summary>
	/// Tiles with something to jump, duck or lean past.
	/// </summary>
	public static bool IsObstacle(cellType t)
	{
		return t == cellType.I_Tile_Broken || t == cellType.I_Tile_Switch || t == cellType.I_Tile_Jump
			|| t == cellType.I_Tile_JumpDuck || t == cellType.I_Tile_Duck || IsHalfType(t)
			|| t == cellType.I_Tile_Side_L || t == cellType.I_Tile_Side_R;
	}

	public static bool IsHalfType(cellType t)
	{
		return t == cellType.I_Tile_Half_R || t == cellType.I_Tile_Half_Front_R || t == cellType.I_Tile_Half_Rear_R
			|| t == cellType.I_Tile_Half_Rear_L || t == cellType.I_Tile_Half_Wide_L || t == cellType.I_Tile_Half_Wide_R
			|| t == cellType.I_Tile_Half_Mid_L || t == cellType.I_Tile_Half_Mid_R;
	}

	/// <summary>
	/// False for the opening tile and the tunnel interior, where the run is not played.
	/// </summary>
	public static bool IsGameplayCell(cellType t)
	{
		return t != cellType.Opening_Tile && t != cellType.I_Tile_TunnelInterior_before
			&& t != cellType.I_Tile_TunnelInterior_after;
	}

	/// <summary>
	/// The two branches of a T tile: d1 to the left of the entering heading, d2 to the right.
	/// </summary>
	public static void getAvailableDirectionT(cellDirection dir, out cellDirection d1, out cellDirection d2)
	{
		int entry = (int) getEntryDir(dir);
		d1 = (cellDirection) ((entry + 3)%4);
		d2 = (cellDirection) ((entry + 1)%4);
	}

	/// <summary>
	/// The heading a runner leaves a cell with; for a T tile the first (left) or second branch.
	/// </summary>
	public static cellDirection getResultDir(cellDirection dir, bool useD1)
	{
		switch (dir)
		{
			case cellDirection.west_north:
			case cellDirection.east_north:
				return cellDirection.north;
			case cellDirection.north_east:
			case cellDirection.south_east:
				return cellDirection.east;
			case cellDirection.east_south:
			case cellDirection.west_south:
				return cellDirection.south;
			case cellDirection.south_west:
			case cellDirection.north_west:
				return cellDirection.west;
			case cellDirection.north_T:
			case cellDirection.east_T:
			case cellDirection.south_T:
			case cellDirection.west_T:
				cellDirection d1, d2;
				getAvailableDirectionT(dir, out d1, out d2);
				return useD1 ? d1 : d2;
		}
		return dir;
	}

	/// <summary>
	/// Centre of a cell of zScale laid after last (which is not a T tile).
	/// </summary>
	public static Vector3 GetRelativeMeshPosition(RoadCell last, float zScale)
	{
		return last.position + getDirectionVector(getResultDir(last.direction, true))
			* (GlobalSettings.GetInstance().roadDistancePerCell * (last.zScale + zScale) * 0.5f);
	}

	/// <summary>
	/// Centre of a cell of zScale laid after the T tile last, on the branch it enters with dir.
	/// </summary>
	public static Vector3 GetRelativeMeshPositionT(RoadCell last, cellDirection dir, float zScale)
	{
		return last.position + getDirectionVector(getEntryDir(dir))
			* (GlobalSettings.GetInstance().roadDistancePerCell * (last.zScale + zScale) * 0.5f);
	}

	/// <summary>
	/// Cuts a straight tile to zScale of its length: the vertices of each mesh are scaled along z
	/// about the tile's centre. The uncut vertices are kept in a MeshVerts beside the mesh, which
	/// can restore them, and every later cut starts from them.
	/// </summary>
	public static void cutMesh(GameObject go, float zScale)
	{
		MeshFilter[] filters = go.GetComponentsInChildren<MeshFilter>(true);
		for (int i = 0; i < filters.Length; i++)
		{
			Mesh m = filters[i].mesh;
			MeshVerts meshVerts = filters[i].GetComponent<MeshVerts>();
			if (meshVerts == null)
			{
				meshVerts = filters[i].gameObject.AddComponent<MeshVerts>();
			}
			if (meshVerts.verts == null || meshVerts.verts.Length == 0)
			{
				meshVerts.verts = m.vertices;
			}
			meshVerts.zScale = zScale;

			Vector3[] cut = new Vector3[meshVerts.verts.Length];
			for (int v = 0; v < cut.Length; v++)
			{
				cut[v] = new Vector3(meshVerts.verts[v].x, meshVerts.verts[v].y, meshVerts.verts[v].z*zScale);
			}
			m.vertices = cut;
		}
	}

	private static cellDirection getEntryDir(cellDirection dir)
	{
		switch (dir)
		{
			case cellDirection.north_east:
			case cellDirection.north_west:
			case cellDirection.north_T:
				return cellDirection.north;
			case cellDirection.east_south:
			case cellDirection.east_north:
			case cellDirection.east_T:
				return cellDirection.east;
			case cellDirection.south_west:
			case cellDirection.south_east:
			case cellDirection.south_T:
				return cellDirection.south;
			case cellDirection.west_north:
			case cellDirection.west_south:
			case cellDirection.west_T:
				return cellDirection.west;
		}
		return dir;
	}

	private static Vector3 getDirectionVector(cellDirection heading)
	{
		switch (heading)
		{
			case cellDirection.north:
				return Vector3.forward;
			case cellDirection.east:
				return Vector3.right;
			case cellDirection.south:
				return Vector3.back;
			case cellDirection.west:
				return Vector3.left;
		}
		return Vector3.zero;
	}

	private static Quaternion getRotation(cellDirection heading)
	{
		return Quaternion.Euler(0f, 90f*(int) heading, 0f);
	}

	#endregion
}
