/*
 * Keeps its game object alive across scene loads from Awake.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour {

	void Awake () {
		DontDestroyOnLoad(transform.gameObject);
	}
}
