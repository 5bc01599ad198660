/*
 * Gives the object's renderer, or its particle system's renderer, its own material using the
 * configured render queue, and destroys that material with the object.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour
{
	Material mMat;
    public int renderQueue = 3000;

	// Use this for initialization
	void Start ()
	{
        updateSetting();
	}
	
	void FixUpdate ()
	{
        updateSetting();
	}

    void updateSetting()
    {
        Renderer renderer = this.renderer;
        if (renderer == null)
        {
            var particle = GetComponent<ParticleSystem>();
            if (particle != null)
            {
                renderer = particle.renderer;
            }
        }
        if (renderer != null)
        {
            // A fresh copy each call, so the shared material and other objects using it keep their
            // queue.
            mMat = new Material(renderer.sharedMaterial);
            mMat.renderQueue = renderQueue;
            renderer.material = mMat;
        }
    }

	void OnDestroy()
	{
		if (mMat != null)
		{
			Destroy(mMat);
		}
	}
}
