/*
 * When the gem view is added, calls VirtualStore.Restore and shows the offer panel only when
 * Takeovers reports an "offers" takeover.
 */
using UnityEngine;
using Muneris.VirtualStore;
using Muneris.Takeover;

public class GemsViewController : MonoBehaviour 
{

	public GameObject offerPanel;

	void ev_addView(UIViewType type)
	{
		if(type == UIViewType.Gem)
		{
			VirtualStore.Restore();

			offerPanel.SetActive(Takeovers.HasTakeover("offers"));
		}
	}

	void Awake()
	{
		MenuController.OnViewAdded += ev_addView;
	}

	void OnDestroy()
	{
		MenuController.OnViewAdded -= ev_addView;
	}
}
