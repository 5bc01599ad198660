/*
 * Holds an Inspector-assignable prefab array; it defines no behavior.
 */
using UnityEngine;

public class ApplyPrefabs : MonoBehaviour {
	
	public GameObject[] prefabs;
	
}
