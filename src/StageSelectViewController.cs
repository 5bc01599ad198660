/*
 * Builds and refreshes the stage-select button list. The static stages array is the one ordering
 * of stage keys. A key with a dot is a sub-stage, whose button id joins both parts with an
 * underscore after trimming leading zeros from the second part. gen, run from the inspector
 * context menu, creates the buttons in reverse array order and names them "<index>. Btn_<id>", so
 * _OnEnable and ev_reposition must recompute the same reversed index to find each button by name.
 * When Stage_select is added, _OnEnable toggles EX1, flags a grid layout and styles each button
 * from its stage status. After each layout, ev_reposition sets sub-stage buttons to a different x
 * than main ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageSelectViewController : MonoBehaviour {
	public Transform BtnParent;
	public UIGrid grid;
	public UIScrollView scrollView;

	public Object stageBtnPrefab;
	public Object subStageBtnPrefab;

	/// <summary>
	/// There are 40 keys, and a button's number is its position counted from the end: "19" is 0,
	/// "EX1" is 17 and "1" is 39. Inserting a key renumbers every key before it, and the existing
	/// buttons stop matching until gen runs again.
	/// </summary>
	private static string[] stages = new string[] {
		"1", "2", "3", "4", "4.01", "4.02", "5", "5.01", "6", "6.01",
		"7", "7.01", "7.02", "8", "8.01", "8.02", "9", "9.01", "9.02",
		"10", "10.01", "10.02", "EX1", "11", "11.01", "11.02", "12",
		"12.01", "12.02", "13", "13.01", "13.02", "14", "14.01", "14.02",
		"15", "16", "17", "18", "19"};

	void ev_viewAdded(UIViewType obj) {
		if (obj == UIViewType.Stage_select) _OnEnable();
	}
	
	void ev_reposition() {
		foreach (KeyValuePair<string, StageInfo> stage in StageInfoController.GetInstance().getAllStageInfos()) {
			string id = string.Empty;
			bool isSub = false;
			if (stage.Key.Contains(".")) {
				isSub = true;
				// For example, "4.01" becomes "4_1", and its button is named "35. Btn_4_1".
				id = stage.Key.Split('.')[0] + "_" + stage.Key.Split('.')[1].TrimStart('0');
			} else {
				id = stage.Key;
			}

			string btnIndex = string.Empty;
			// The button index is the key's position counted from the end, matching the names
			// gen() gives. For "19", the last key, btnIndex is 0.
			for (int i=0; i<stages.Length; i++) {
				string key = stages[stages.Length - 1 - i];
				if (key == stage.Key) {
					btnIndex = i.ToString();
					break;
				}
			}

			// A key without a generated button leaves btnIndex empty and FindChild returns null; it
			// is skipped, as _OnEnable skips it.
			Transform item = BtnParent.FindChild(string.Format("{0}. Btn_{1}", btnIndex, id));
			if (item == null) continue;
			if (isSub) {
				// Sub-stages go to x 55 and main stages to x -16. The grid's y is kept, and z
				// becomes 0 because the two-argument Vector3 constructor zeroes it.
				item.localPosition = new Vector3(55f, item.localPosition.y);
			} else {
				item.localPosition = new Vector3(-16f, item.localPosition.y);
			}
		}
	}

	void Awake() {
		MenuController.OnViewAdded += ev_viewAdded;
		// Hooking onReposition reapplies the x positions after every grid layout, since the layout
		// places the children itself.
		grid.onReposition += ev_reposition;
	}

	void OnDestroy() {
		MenuController.OnViewAdded -= ev_viewAdded;
		grid.onReposition -= ev_reposition;
	}

	void _OnEnable() {
		// The same reversed search as the other loops yields "17", so the lookup is "17. Btn_EX1".
		string ex1Index = string.Empty;
		for (int i=0; i<stages.Length; i++) {
			string key = stages[stages.Length - 1 - i];
			if (key == "EX1") {
				ex1Index = i.ToString();
				break;
			}
		}
		Transform ex1 = BtnParent.FindChild(string.Format("{0}. Btn_EX1", ex1Index));
		ex1.gameObject.SetActive(StageInfoController.GetInstance().getStageStatus("EX1").unlocked);

		// The grid lays out later and then fires onReposition, which runs ev_reposition and
		// restores the x offsets.
		grid.repositionNow = true;

		foreach (KeyValuePair<string, StageInfo> stage in StageInfoController.GetInstance().getAllStageInfos()) {
			string id = string.Empty;
			bool isSub = false;
			if (stage.Key.Contains(".")) {
				isSub = true;
				id = stage.Key.Split('.')[0] + "_" + stage.Key.Split('.')[1].TrimStart('0');
			} else {
				id = stage.Key;
			}

			string btnIndex = string.Empty;
			for (int i=0; i<stages.Length; i++) {
				string key = stages[stages.Length - 1 - i];
				if (key == stage.Key) {
					btnIndex = i.ToString();
					break;
				}
			}

			Transform item = BtnParent.FindChild(string.Format("{0}. Btn_{1}", btnIndex, id));
			if (item != null) {
				StageStatus status = StageInfoController.GetInstance().getStageStatus(stage.Value.ID);
				// Cleared and unlocked stages look and behave the same. Only a locked stage loses
				// its button scale effect and collider, so it cannot be pressed.
				if (status.cleared) {
					item.GetComponent<UISprite>().spriteName = "ui_stageSelect_unlocked";
					item.GetComponent<UIButton>().UpdateColor(true, true);
					item.GetComponent<UIButtonScale>().enabled = true;
					item.GetComponent<Collider>().enabled = true;
				} else {
					if (status.unlocked) {
						item.GetComponent<UISprite>().spriteName = "ui_stageSelect_unlocked";
						item.GetComponent<UIButton>().UpdateColor(true, true);
						item.GetComponent<UIButtonScale>().enabled = true;
						item.GetComponent<Collider>().enabled = true;
					} else {
						item.GetComponent<UISprite>().spriteName = "ui_stageSelect_locked";
						item.GetComponent<UIButton>().UpdateColor(false, true);
						item.GetComponent<UIButtonScale>().enabled = false;
						item.GetComponent<Collider>().enabled = false;
					}
				}

				// The first child of each button is expected to carry the UILabel that shows the
				// stage name.
				item.GetChild(0).GetComponent<UILabel>().text = Strings.StageName(stage.Value.ID);
			} else {
				// not created
			}
		}
	}

	/// <summary>
	/// This is an editor helper that creates one button per key, starting from the last key. Each
	/// button gets the key as its MenuBtn parameter, the stage name as its label and a flag sprite.
	/// </summary>
	[ContextMenu("Generate stage btns")]
	private void gen() {
		for (int i=0; i<stages.Length; i++) {
			string key = stages[stages.Length - 1 - i];
			string id = string.Empty;
			bool isSub = false;
			if (key.Contains(".")) {
				isSub = true;
				id = key.Split('.')[0] + "_" + key.Split('.')[1].TrimStart('0');
			} else {
				id = key;
			}

			GameObject btn = Instantiate(isSub ? subStageBtnPrefab : stageBtnPrefab) as GameObject;
			btn.name = string.Format("{0}. Btn_{1}", i, id);

			btn.GetComponent<MenuBtn>().parameterFromInspector = key;
			btn.GetComponentInChildren<UILabel>().text = Strings.StageName(key);
			btn.transform.parent = grid.transform;
			btn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

			int num = Values.StageNum(key);
			StageBtn stageBtn = btn.GetComponent<StageBtn>();

			// Stage numbers 0 and 19 use the first flag. Other numbers cycle through five flags
			// with (num - 1) % 5 + 1: num 7 gives 6 % 5 + 1 = 2, and num 15 gives 5.
			if (num == 0) {
				stageBtn.flag.spriteName = "ui_flag_Brazil";
			} else if (num == 19) {
				stageBtn.flag.spriteName = "ui_flag_Brazil";
			} else {
				switch ((num - 1) % 5 + 1) {
				case 1: stageBtn.flag.spriteName = "ui_flag_Brazil"; break;
				case 2: stageBtn.flag.spriteName = "ui_flag_Argentina"; break;
				case 3: stageBtn.flag.spriteName = "ui_flag_German"; break;
				case 4: stageBtn.flag.spriteName = "ui_flag_Japan"; break;
				case 5: stageBtn.flag.spriteName = "ui_flag_USA"; break;
				}
			}
		}

		// Reposition lays the grid out immediately, and the loop below then applies the same x
		// offsets that ev_reposition uses.
		grid.Reposition();

		for (int i=0; i<stages.Length; i++) {
			string id = string.Empty;
			bool isSub = false;
			if (stages[i].Contains(".")) {
				id = stages[i].Split('.')[0] + "_" + stages[i].Split('.')[1].TrimStart('0');
				isSub = true;
			} else {
				id = stages[i];
			}

			string btnIndex = string.Empty;
			// This loop walks the array forward but looks up the reversed index, because that
			// index is what the button names carry.
			for (int j=0; j<stages.Length; j++) {
				string key = stages[stages.Length - 1 - j];
				if (key == stages[i]) {
					btnIndex = j.ToString();
					break;
				}
			}

			Transform item = BtnParent.FindChild(string.Format("{0}. Btn_{1}", btnIndex, id));

			if (isSub) {
				item.localPosition = new Vector3(55f, item.localPosition.y);
			} else {
				item.localPosition = new Vector3(-16f, item.localPosition.y);
			}
		}
	}
}
