/*
 * Offsets the depth of widgets under this object: the context-menu action adds addDepth after a
 * fresh search, while AD adds its argument to the list cached in Awake.
 */
using UnityEngine;

public class AddDepth : MonoBehaviour {
	
	public int addDepth;
	
	public UIWidget[] children;
	
	void Awake() {
		children = GetComponentsInChildren<UIWidget>(true);
	}
	
	[ContextMenu ("Add Depth")]
	void ad() {
		foreach (var i in GetComponentsInChildren<UIWidget>(true)) {
			i.depth += addDepth;
		}
	}
	
	public void AD(int d) {
		for (int i = 0; i < children.Length; i ++) {
			children[i].depth += d;
		}
	}
}
