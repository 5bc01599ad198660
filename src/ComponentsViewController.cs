using System;
using UnityEngine;

public class ComponentsViewController : MonoBehaviour
{
	public UIGrid grid;
	public UnityEngine.Object item;
	public UILabel countLabel;

	void Awake ()
	{
		// These lambdas cannot be removed later, so they stay subscribed for the whole lifetime.
		MenuController.OnViewAdded += (type) => {
			if (type == UIViewType.Component)
			{
				setElements();
			}
		};
		MenuController.OnViewOpened += (type) => {
			if (type == UIViewType.Component)
			{
				setElements();
			}
		};
	}

	private void setElements ()
	{
		// The count is shown against a fixed total of 22, the same as the number of rows the sim
		// helper creates.
		countLabel.text = AccountController.GetInstance().getAllOwnedComps ().Count + "/22";
	}

	[ContextMenu("S")]
	void sim ()
	{
		for (int i = 1; i <= 22; i++)
		{
			GameObject newObj = Instantiate (item) as GameObject;
			newObj.name = i + " Item_Component_List";
			newObj.transform.parent = grid.transform;
			newObj.transform.localScale = new Vector3 (1, 1, 1);
			newObj.transform.rotation = Quaternion.identity;
			newObj.GetComponent<ComponentItemViewController>().num = i;
		}
	}
}
