using UnityEngine;

/// <summary>
/// One copy of a static model held by a StaticModel_Pool, free or handed out.
/// </summary>
public class StaticModel_PoolItem : IPoolItem
{
	private GameObject _prefabInstance;

	/// <summary>
	/// True while the copy sits in the pool, false while a fetch holds it.
	/// </summary>
	public bool isFree = true;

	public GameObject prefabInstance
	{
		get { return _prefabInstance; }
	}

	public StaticModel_PoolItem(GameObject instance)
	{
		_prefabInstance = instance;
	}
}
