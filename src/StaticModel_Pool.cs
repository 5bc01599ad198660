using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A fixed set of copies of one model (a road tile). Copies are made once, inactive; fetch hands
/// out a free one and shows it, release hides it and makes it free again.
/// </summary>
public class StaticModel_Pool
{
	public List<IPoolItem> items = new List<IPoolItem>();

	public int itemsFree = 0;

	public void initialise(int count, GameObject prefab)
	{
		for (int i = 0; i < count; i++)
		{
			GameObject instance = UnityEngine.Object.Instantiate(prefab) as GameObject;
			instance.SetActive(false);
			items.Add(new StaticModel_PoolItem(instance));
		}
		itemsFree += count;
	}

	/// <summary>
	/// Returns the first free copy, now active, or null when every copy is out.
	/// </summary>
	public IPoolItem fetch()
	{
		for (int i = 0; i < items.Count; i++)
		{
			StaticModel_PoolItem item = (StaticModel_PoolItem) items[i];
			if (item.isFree)
			{
				item.isFree = false;
				itemsFree--;
				item.prefabInstance.SetActive(true);
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Hides the copy and puts it back; a copy that is already free is left as it is.
	/// </summary>
	public void release(IPoolItem poolItem)
	{
		StaticModel_PoolItem item = (StaticModel_PoolItem) poolItem;
		if (item.isFree)
		{
			return;
		}
		item.isFree = true;
		itemsFree++;
		item.prefabInstance.SetActive(false);
	}

	public void releaseAll()
	{
		for (int i = 0; i < items.Count; i++)
		{
			release(items[i]);
		}
	}

	/// <summary>
	/// Destroys every copy; the pool is empty afterwards.
	/// </summary>
	public void destroy()
	{
		for (int i = 0; i < items.Count; i++)
		{
			UnityEngine.Object.Destroy(items[i].prefabInstance);
		}
		items.Clear();
		itemsFree = 0;
	}
}
