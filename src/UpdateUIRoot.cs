/*
 * Sets the sibling UIRoot's manual height from the screen size against a 480x854 reference. This
 * runs at start, from the context menu, and on the first Update after a level load.
 */
using UnityEngine;

public class UpdateUIRoot : MonoBehaviour
{
	private bool pendUpdate;
	public Mode mode;
	
	public enum Mode
	{
		Fill,
		Fit
	}
		
	// Use this for initialization
	void Start ()
	{
		ur ();
	}
	
	void OnLevelWasLoaded ()
	{
		// Only flags the update here, so it runs on the next frame.
		pendUpdate = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (pendUpdate) {
			pendUpdate = false;
			ur ();
		}
	}
	
	[ContextMenu("Update root")]
	void ur ()
	{
		float maxWidth = 480;
		float maxHeight = 854;
		float wRatio = Screen.width / maxWidth;
		float hRatio = Screen.height / maxHeight;
		// For 720x1708, wRatio is 1.5 and hRatio is 2. Fill uses the larger ratio, giving 1708,
		// and Fit uses the smaller, giving 1281.
		if (mode == Mode.Fill) {
			// Fill
			GetComponent<UIRoot> ().manualHeight = (int)(maxHeight * ((hRatio > wRatio) ? hRatio : wRatio));
		} else {
			// Fit
			GetComponent<UIRoot> ().manualHeight = (int)(maxHeight * ((hRatio > wRatio) ? wRatio : hRatio));
		}
	}
}
