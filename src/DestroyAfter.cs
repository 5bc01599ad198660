/*
 * Destroys its game object lifeTime seconds after it starts.
 */
using UnityEngine;

public class DestroyAfter : MonoBehaviour {
	public float lifeTime;	// set when instantiated

    private void Start()
    {
        Destroy(gameObject, lifeTime);
    }
}
