using UnityEngine;

/// <summary>
/// An entry of a model pool: the scene copy it hands out.
/// </summary>
public interface IPoolItem
{
	GameObject prefabInstance { get; }
}
