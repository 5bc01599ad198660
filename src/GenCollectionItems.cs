/*
 * A context-menu tool that clones gen fifteen times under this object, once for each value from 8
 * to 22. It sets each clone's name, MenuBtn string parameter and label text from a letter picked
 * for that value.
 */
using UnityEngine;

public class GenCollectionItems : MonoBehaviour {

	public GameObject gen;
	
	[ContextMenu ("gen")]
	void g() {
		for (int i = 8; i <= 22; i ++) {
			string comp = "A";
			switch (i) {
				case 8: comp = "H"; break;
				case 9: comp = "I"; break;
				case 10: comp = "K"; break;
				case 11: comp = "L"; break;
				case 12: comp = "M"; break;
				case 13: comp = "N"; break;
				case 14: comp = "O"; break;
				case 15: comp = "P"; break;
				case 16: comp = "Q"; break;
				case 17: comp = "R"; break;
				case 18: comp = "S"; break;
				case 19: comp = "T"; break;
				case 20: comp = "U"; break;
				case 21: comp = "V"; break;
				case 22: comp = "W"; break;
			}
			GameObject gO = Instantiate(gen) as GameObject;
			gO.name = "Comp_" + comp;
			gO.GetComponent<MenuBtn>().hasParameterFromInspector = true;
			gO.GetComponent<MenuBtn>().parameterFromInspectorType = MenuBtnPrmType._string;
			gO.GetComponent<MenuBtn>().parameterFromInspector = comp;
			gO.GetComponentInChildren<UILabel>().text = "Component " + comp;
			gO.transform.parent = this.transform;
		}
	}
	
}
