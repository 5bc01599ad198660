/*
 * Runs the consumable picker before a stage: prices, free counts and selection backgrounds for
 * each configured type, plus mission, player multiplier and heart display. Item and GA selection
 * events toggle types in selectedCS, and that list is handed to the start button as its parameter.
 * A repeating invoke, started on enable and cancelled on disable, updates the heart timer text
 * once a second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConsumablesSelectViewController : MonoBehaviour
{
	public MenuBtn mbtn_start_stage;

	public UISprite uis_desc_panel_selected_icon;
	public UILabel uil_desc_panel_selected_desc;
	public GameObject go_desc_panel_selection_grp;
	public GameObject go_desc_panel_non_selection_grp;

	/// <summary>
	/// Position in cs_types is the index into uis_cs_bgs, uis_cs_prices, uis_cs_frees and
	/// uil_cs_free_vals, so those arrays must be at least as long.
	/// </summary>
	public Values.CS_TYPE[] cs_types;

	public UISprite[] uis_cs_bgs;
	public UILabel[] uis_cs_prices;
	public UISprite[] uis_cs_frees;
	public UILabel[] uil_cs_free_vals;

	public UISprite[] energySpr;
	public UILabel energyLabel;

	public GameObject missionClearObj;
	public UILabel missionLbl;
	public UILabel playerMultiple;

	public GameObject quitBtn;

	/// <summary>
	/// While true, SetEnergyLabel leaves the label alone; OnEnable clears it.
	/// </summary>
	bool refreshingEnergy;

	List<Values.CS_TYPE> selectedCS = new List<Values.CS_TYPE>();
	Values.CS_TYPE selectedDesc = Values.CS_TYPE.Boost;

	void ev_viewOn(UIViewType type)
	{
		if (type == UIViewType.Item_select)
		{
			setElements_static();
		}
	}

	/// <summary>
	/// Both item and GA selections arrive here as ids; a consumable's id toggles its type. The ids of
	/// the abilities and boosters belong to ItemSelectViewController on the same view, and are left to it.
	/// </summary>
	void ev_selectedItem(string item)
	{
		if (!Array.Exists(cs_types, type => Values.CS_ID(type) == item)) return;
		Values.CS_TYPE csType = Values.CS_ID_TO_TYPE (item);
		toggleCS (csType);
		selectedDesc = csType;
	}

	void ev_dataUpdated ()
	{
		if (gameObject.activeInHierarchy)
		{
			setElements_static();
		}
	}

	void Awake ()
	{
		MenuController.OnViewAdded += ev_viewOn;
		MenuController.OnViewOpened += ev_viewOn;
		MenuController.OnSelectedItem += ev_selectedItem;
		MenuController.OnSelectedGA += ev_selectedItem;
		AccountController.OnRDataUpdated += ev_dataUpdated;
	}

	void OnDestroy ()
	{
		MenuController.OnViewAdded -= ev_viewOn;
		MenuController.OnViewOpened -= ev_viewOn;
		MenuController.OnSelectedItem -= ev_selectedItem;
		MenuController.OnSelectedGA -= ev_selectedItem;
		AccountController.OnRDataUpdated -= ev_dataUpdated;
	}

	void Start()
	{
		resetDescPanel ();
	}

	void OnEnable()
	{
		InvokeRepeating ("SetEnergyLabel", 0f, 1f);
		refreshingEnergy = false;
	}

	void OnDisable ()
	{
		CancelInvoke ("SetEnergyLabel");
	}

	void resetDescPanel ()
	{
		go_desc_panel_non_selection_grp.SetActive (true);
		go_desc_panel_selection_grp.SetActive (false);
	}

	void resetSelections ()
	{
		for (int i = 0; i < cs_types.Length; i++)
		{
			uis_cs_bgs [i].spriteName = Strings.SpriteNames.itemSelectionBG (false);
		}
		selectedCS.Clear ();
	}

	void toggleCSBG (int index, bool selected)
	{
		uis_cs_bgs [index].spriteName = Strings.SpriteNames.itemSelectionBG (selected);
	}

	void setElements_static ()
	{
	
		for (int i = 0; i < cs_types.Length; i++)
		{
			uis_cs_prices [i].text = PriceController.CS (cs_types[i]).gold.ToString ();
		
			// The free badge shows only for a count above zero.
			int free = AccountController.GetInstance ().getAvailableCS (cs_types[i]);
			if (free > 0)
			{
				uis_cs_frees[i].gameObject.SetActive (true);
				uil_cs_free_vals [i].text = free.ToString ();
			}
			else
				uis_cs_frees[i].gameObject.SetActive (false);

			// Backgrounds are rebuilt from selectedCS, so a redraw keeps the current selection
			// visible.
			toggleCSBG (i, selectedCS.Contains (cs_types[i]));
		}

		// Propellor mode has no mission; otherwise mission lines change only when a current
		// mission is set.
		if (GameController.GetInstance().mode == GameMode.Propellor)
		{
			missionClearObj.SetActive (false);
			missionLbl.text = "-";
		}
		else if (!string.IsNullOrEmpty (StageInfoController.GetInstance ().CurrentMission))
		{
			missionClearObj.SetActive (StageInfoController.GetInstance ().isCurrentMissionCleared ());
			missionLbl.text = Strings.StageDesc (StageInfoController.GetInstance().CurrentMission);
		}

		playerMultiple.text = (1f + Values.scoreFactorFromLvl (AccountController.GetInstance ().Data.lvl)).ToString ("N");
		int hearts = AccountController.GetInstance ().Data.hearts;
		// Five heart sprites: with 3 hearts, sprites 0 to 2 show and 3 to 4 hide.
		for (int i = 0; i < 5; i++) {
			energySpr[i].enabled = (i + 1 <= hearts);
		}
	}

	void setDescPanel (Values.CS_TYPE type)
	{
		go_desc_panel_non_selection_grp.SetActive (false);
		go_desc_panel_selection_grp.SetActive (true);
		uil_desc_panel_selected_desc.text = Strings.CSName (type);
		uis_desc_panel_selected_icon.spriteName = Strings.SpriteNames.CS (type);
	}

	void toggleCS (Values.CS_TYPE type)
	{
		int index = getCSIndex (type);
		// Toggle rules: a selected type is deselected; choosing All_in_one clears all others
		// first; choosing any other type drops All_in_one. Selecting Boost and then All_in_one
		// leaves only All_in_one.
		if (selectedCS.Contains (type))
		{
			selectedCS.Remove (type);
			resetDescPanel ();
			toggleCSBG (index, false);
		}
		else
		{
			if (type == Values.CS_TYPE.All_in_one)
			{
				resetSelections ();
			}
			else if (selectedCS.Contains (Values.CS_TYPE.All_in_one))
			{
				selectedCS.Remove (Values.CS_TYPE.All_in_one);
				toggleCSBG (getCSIndex (Values.CS_TYPE.All_in_one), false);
			}
			selectedCS.Add (type);
			setDescPanel (type);
			toggleCSBG (index, true);
		}
		updateStageStartParams ();
	}

	int getCSIndex (Values.CS_TYPE type)
	{
		for (int i = 0; i < cs_types.Length; i++)
		{
			if (cs_types[i] == type)
				return i;
		}
		// An unknown type falls back to index 0.
		return 0;
	}

	void updateStageStartParams ()
	{
		// The list itself is assigned, not a copy, so later toggles are visible through the
		// button's parameter too.
		mbtn_start_stage.parameter = selectedCS;
	}

	void SetEnergyLabel()
	{
		if (!refreshingEnergy)
		{
			// Below five hearts with a regen time set, shows time to the next heart as m:ss,
			// floored at zero: 125 seconds left reads "2:05".
			if ((AccountController.GetInstance().Data.hearts < 5)
			    && AccountController.GetInstance().Data.heartRegenTime != 0)
			{
				double currentTime = TimeController.Instance.getCurrentTimeFromCache(),
				buffer = AccountController.GetInstance().Data.heartRegenTime - currentTime,
				timeLeftUntilHeart = buffer < 0 ? 0 : buffer;
				
				String minutes = ((Int32)timeLeftUntilHeart / 60).ToString();
				String seconds = ((Int32)timeLeftUntilHeart % 60).ToString("00");
				
				energyLabel.text = minutes + ":" + seconds;
			}
			else
			{
				// Otherwise shows hearts above five: 7 hearts gives "2", and any count of five or
				// fewer gives "0".
				energyLabel.text = Mathf.Clamp(AccountController.GetInstance().Data.hearts - 5, 0,
				                               AccountController.GetInstance().Data.hearts - 5).ToString();
			}
		}
	}
}
