/*
 * Fills one collection entry's name, icon and rarity sprite from num when the Collection_info view
 * is added, and gives num to its MenuBtn as the press parameter.
 */
using UnityEngine;

public class CollectionItemViewController : MonoBehaviour
{
	public UILabel nameLbl;
	public UISprite icon;
	public UISprite rarity;

	/// <summary>
	/// Set per entry when the entries are spawned, 1 to 22 there.
	/// </summary>
	public int num;

	void ev_viewAdded(UIViewType type)
	{
		if (type == UIViewType.Collection_info)
		{
			init();
		}
	}

	void Awake()
	{
		MenuController.OnViewAdded += ev_viewAdded;
	}

	void OnDestroy()
	{
		MenuController.OnViewAdded -= ev_viewAdded;
	}
	
	public void init ()
	{
		nameLbl.text = Strings.CompNameFromNum (num);
		icon.spriteName = Strings.SpriteNames.Comp (num);
		rarity.spriteName = Strings.SpriteNames.CompGrade (Values.CompGradeFromNum (num));
		GetComponent<MenuBtn>().parameter = num;
	}
}
