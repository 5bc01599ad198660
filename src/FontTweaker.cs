/*
 * Context-menu tools that swap fonts on the listed labels. Each action changes only labels whose
 * current bitmap or TrueType font equals the source font.
 */
using UnityEngine;

public class FontTweaker : MonoBehaviour {
	
	public UIFont fromFont;
	public UIFont toFont;
	public Font fromFont_ttf;
	public Font toFont_ttf;
	
	public UILabel[] labels;
	
	
	[ContextMenu ("change font")]
	void change() {
		foreach (var i in labels) {
			if (i.ambigiousFont == fromFont)
				i.ambigiousFont = toFont;
		}
	}
	
	[ContextMenu ("change ttf font")]
	void change_ttf() {
		foreach (var i in labels) {
			if (i.trueTypeFont == fromFont_ttf) {
				i.trueTypeFont = toFont_ttf;
			}
		}
	}
}
