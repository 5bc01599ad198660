/*
 * Bakes this object's local scale into the positions and sizes of its child sprites and the font
 * sizes of its labels, then resets the scale to one.
 */
using UnityEngine;

public class ScaleSprite : MonoBehaviour {
	
	[ContextMenu ("Scale")]
	void scale() {
		
		float scaleX = transform.localScale.x;
		float scaleY = transform.localScale.y;
		
		foreach(UISprite j in GetComponentsInChildren<UISprite>()) {
			j.transform.localPosition = new Vector3(j.transform.localPosition.x * scaleX, j.transform.localPosition.y*scaleY, j.transform.localPosition.z);
			// Sizes are truncated to int; for example, width 101 at scale 0.5 becomes 50.
			j.width = (int)(j.width * scaleX);
			j.height = (int)(j.height * scaleY);
		}
		
		foreach(UILabel j in GetComponentsInChildren<UILabel>()) {
			// Font size uses only the x scale.
			j.fontSize = (int)(j.fontSize * scaleX);
		}
		
		transform.localScale = new Vector3(1, 1, 1);
	}
	
}
