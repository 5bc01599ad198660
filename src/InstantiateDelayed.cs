/*
 * Waits time seconds after Start, then spawns obj as a sibling with this object's position and
 * rotation, then destroys this object.
 */
using UnityEngine;
using System.Collections;

public class InstantiateDelayed : MonoBehaviour {
	
	public Object obj;
	public float time;
	
	void Start() {
		StartCoroutine(inst());
	}
	
	IEnumerator inst() {
		
		yield return new WaitForSeconds(time);
		GameObject gameObj = Instantiate(obj) as GameObject;
		gameObj.transform.parent = transform.parent;
		gameObj.transform.position = transform.position;
		gameObj.transform.rotation = transform.rotation;
		Destroy(gameObject);
	}
	
}
