/*
 * Keeps the owned-components counter, owned count out of 22, current whenever the Component view
 * is added or opened; its "S" context command spawns the 22 list rows.
 */
using System;
using UnityEngine;

public class ComponentsViewController : MonoBehaviour
{
	public UIGrid grid;
	public UnityEngine.Object item;
	public UILabel countLabel;
	Action<UIViewType> _onViewAdded, _onViewOpened;

	void Awake ()
	{
		// These lambdas are kept so OnDestroy can remove them.
		MenuController.OnViewAdded += _onViewAdded = (type) => {
			if (type == UIViewType.Component)
			{
				setElements();
			}
		};
		MenuController.OnViewOpened += _onViewOpened = (type) => {
			if (type == UIViewType.Component)
			{
				setElements();
			}
		};
	}

	void OnDestroy ()
	{
		MenuController.OnViewAdded -= _onViewAdded;
		MenuController.OnViewOpened -= _onViewOpened;
	}

	private void setElements ()
	{
		// With 5 owned components this reads "5/22".
		countLabel.text = AccountController.GetInstance().getAllOwnedComps ().Count + "/22";
	}

	[ContextMenu("S")]
	void sim ()
	{
		for (int i = 1; i <= 22; i++)
		{
			// item is typed as UnityEngine.Object, so the clone is cast to GameObject before use.
			GameObject newObj = Instantiate (item) as GameObject;
			newObj.name = i + " Item_Component_List";
			newObj.transform.parent = grid.transform;
			newObj.transform.localScale = new Vector3 (1, 1, 1);
			newObj.transform.rotation = Quaternion.identity;
			newObj.GetComponent<ComponentItemViewController>().num = i;
		}
	}
}
