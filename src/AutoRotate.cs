using UnityEngine;

public class AutoRotate : MonoBehaviour {
	public float speed = 1;

	// Update is called once per frame
	void Update () {
		// Adds speed degrees around z every frame, so spin speed depends on frame rate.
		gameObject.transform.eulerAngles = new Vector3 (gameObject.transform.eulerAngles.x, gameObject.transform.eulerAngles.y, gameObject.transform.eulerAngles.z + speed);
	}
}
