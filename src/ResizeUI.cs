/*
 * Shrinks this object uniformly, on wake and on enable, when the screen is taller than 1.5 times
 * its width.
 */
using UnityEngine;

public class ResizeUI : MonoBehaviour {

	public float camOrthographicSize = 1.0f;
	void Awake(){
		initRatio ();
	}
	private void initRatio(){
		float height = Screen.height;
		float width = Screen.width;
		float ui_height = 1.5f;
		float rate = height / width;
		// For 1080x2160, rate is 2 and scale is 0.75; wider screens clamp to 1.
		float scale = Mathf.Clamp (ui_height / rate, 0.0f, 1.0f);
		this.gameObject.transform.localScale = new Vector3 (scale, scale, 1);
	}
    void OnEnable()
    {
        initRatio();
    }
	
}
