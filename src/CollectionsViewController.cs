/*
 * Editor helper: the "S" context-menu command spawns 22 collection entries under the grid,
 * numbered 1 to 22, each with its num set.
 */
using UnityEngine;

public class CollectionsViewController : MonoBehaviour
{
	public UIGrid grid;
	public GameObject item;

	[ContextMenu("S")]
	void sim ()
	{
		for (int i = 1; i <= 22; i++)
		{
			GameObject newObj = Instantiate (item) as GameObject;
			newObj.name = i + " Collection_List";
			// Scale and rotation are reset after reparenting.
			newObj.transform.parent = grid.transform;
			newObj.transform.localScale = new Vector3 (1, 1, 1);
			newObj.transform.rotation = Quaternion.identity;
			newObj.GetComponent<CollectionItemViewController>().num = i;
		}
	}
}
