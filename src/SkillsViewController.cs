/*
 * Builds the skills list once in Awake. Old grid children are destroyed, and one
 * SkillItemViewController row is created per skill slot, each wired to the scroll view. The
 * ContextMenu attribute also lets populate run from the inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillsViewController : MonoBehaviour
{
	public UIGrid grid;
	public UnityEngine.Object item;
	public UIScrollView scrollView;

    //events
	private void ev_viewAdd(UIViewType type)
	{
		if(type == UIViewType.Skills)
		{
			setElements();
		}
	}

		//private
	private void Awake ()
	{
		populate();
		MenuController.OnViewAdded += ev_viewAdd;
		MenuController.OnViewOpened += ev_viewAdd;
	}

	private void OnDestroy()
	{
		MenuController.OnViewAdded -= ev_viewAdd;
		MenuController.OnViewOpened -= ev_viewAdd;
	}
	
	//functionality
	private	void setElements()
	{

	}

	[ContextMenu("P")]
	void populate()
	{
		List<GameObject> childList = new List<GameObject>();
		
		foreach(Transform child in grid.transform)
		{
			childList.Add(child.gameObject);
		}
		
		for(int i=0;i<childList.Count;i++)
		{
			DestroyImmediate(childList[i]);
		}
		for(int i=101;i<=208;i++)
		{
			// Slots run from 101 to 107 and from 201 to 208, giving fifteen rows; the numbers in
			// between are skipped.
			if(i > 107 && i < 201)
			{
				continue;
			}
			
			GameObject obj = Instantiate(item) as GameObject;
			
			obj.name = i + ". " + Strings.SkillNameFromNum(i);
			obj.transform.parent = grid.transform;
			obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			obj.transform.rotation = Quaternion.identity;
			
			SkillItemViewController skillItemCtrl = obj.GetComponent<SkillItemViewController>();
			skillItemCtrl.num = i;
			
			skillItemCtrl.drag.scrollView = scrollView;
			// Anchoring both sides of the background to the scroll view makes each row's width
			// follow it.
			skillItemCtrl.bgSpr.leftAnchor.target = scrollView.transform;
			skillItemCtrl.bgSpr.rightAnchor.target = scrollView.transform;
		}
		
		grid.repositionNow = true;
	}
}
