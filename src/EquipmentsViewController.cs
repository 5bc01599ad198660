/*
 * Builds the equipment list. Awake clears the grid and creates one row for each slot number from 1
 * to Values.EquTotalNum(), linking each row to the scroll view. The class also subscribes to the
 * equipments-view add and open events and the draw event, which all call setElements.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentsViewController : MonoBehaviour 
{
	public UIGrid grid;
	public Object item;
	public UIScrollView scrollView;

	void ev_viewAdded(UIViewType type)
	{
		if(type == UIViewType.Equipments)
		{
			setElements();
		}
	}

	void ev_drawn(int num)
	{
		setElements();
	}

	void Awake()
	{
		populate();
		MenuController.OnViewAdded += ev_viewAdded;
		MenuController.OnViewOpened += ev_viewAdded;
		DrawEquipmentsController.OnDrawnEqu += ev_drawn;
	}

	void OnDestroy()
	{
		MenuController.OnViewAdded -= ev_viewAdded;
		MenuController.OnViewOpened -= ev_viewAdded;
		DrawEquipmentsController.OnDrawnEqu -= ev_drawn;
	}

	void setElements()
	{
	}

	[ContextMenu("P")]
	void populate()
	{
		// Children are collected first and destroyed afterwards, so the transform's child list
		// does not change while it is being enumerated.
		List<GameObject> children = new List<GameObject>();
		
		foreach(Transform childTransform in grid.transform)
		{
			children.Add(childTransform.gameObject);
		}
		
		for(int i=0;i<children.Count;i++)
		{
			DestroyImmediate(children[i]);
		}

		// Slot numbers start at 1. A row's Awake runs inside Instantiate, before num is set below,
		// and the row only draws later when one of its events calls init.
		for(int i = 1;i <= Values.EquTotalNum(); i++)
		{
			GameObject btn = Instantiate(item) as GameObject;
			btn.name = i + ". " + Strings.EquNameFromNum(i);
			btn.transform.parent = grid.transform;
			btn.transform.localPosition = new Vector3(0,0,0);
			btn.transform.localScale = new Vector3(1, 1, 1);
			btn.transform.rotation = Quaternion.identity;

			EquipmentItemViewController script = btn.GetComponent<EquipmentItemViewController>();
			script.num = i;
			script.drag.scrollView = scrollView;
			// Anchoring both sides of the background to the scroll view makes each row follow the
			// view's width.
			script.bgSpr.leftAnchor.target = scrollView.transform;
			script.bgSpr.rightAnchor.target = scrollView.transform;
		}
		
		// Tells the grid to lay out the new rows on its next update.
		grid.repositionNow = true;
	}
}
