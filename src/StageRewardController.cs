/*
 * Turns a base value into a final stat, such as score or gold, using the reward modifiers active
 * for a run. Definitions are loaded in Awake and grouped by item ID. On each run preparation, the
 * activated items' modifiers plus two run multipliers become the active list. QueryStat rebuilds
 * six slots per stat type from that list and combines them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StageRewardController : MonoBehaviour {
	
	public StageRewardControllerConfig _config;
	/// <summary>
	/// Six slots per type, combined in QueryStat: 0 flat, 1 percent, 2 multiplier, 3 flat added
	/// afterwards, 4 percent, 5 final multiplier.
	/// </summary>
	private Dictionary<StageRewardType, float[]> _statMods = new Dictionary<StageRewardType, float[]>();
	public Dictionary<StageRewardType, string[]> statModsInfo = new Dictionary<StageRewardType, string[]>();
	private Dictionary<string, List<StageRewardModifier>> _allRewards = new Dictionary<string, List<StageRewardModifier>>();
	private List<StageRewardModifier> _activatedRewards = new List<StageRewardModifier>();
	
	public static StageRewardController Instance { get; private set; }
	
	public void UpdateMod(StageRewardType type, int slot, float value) {
		// Slots above 5 are ignored. Score types add into slots 0 to 4 and multiply only slot 5;
		// other types multiply slots 2 and 5 and add into the rest.
		if (slot > 5) return;
		
		bool isAdd = false;
		if (type == StageRewardType.CoinScore || type == StageRewardType.DistScore) {
			if (slot < 5) {
				_statMods[type][slot] += value; isAdd = true;
			} else {
				_statMods[type][slot] *= value;
			}
		} else {
			if ((slot % 3) != 2) {
				_statMods[type][slot] += value; isAdd = true;
			} else {
				_statMods[type][slot] *= value;
			}
		}
		
		if (isAdd) {
			// The first input is written bare and later ones with their operator, so adding 2 then
			// 3 reads "2 + 3".
			statModsInfo[type][slot] += (statModsInfo[type][slot] == string.Empty) ? value.ToString() : " + " + value.ToString();
		} else {
			statModsInfo[type][slot] += (statModsInfo[type][slot] == string.Empty) ? value.ToString() : " * " + value.ToString();
		}
	}
	
	private void resetMod(StageRewardType type) {
		_statMods[type][0] = 0;	_statMods[type][1] = 0;	_statMods[type][2] = 1;
		_statMods[type][3] = 0;	_statMods[type][4] = 0;	_statMods[type][5] = 1;
		
		statModsInfo[type][0] = string.Empty; statModsInfo[type][1] = string.Empty; statModsInfo[type][2] = string.Empty;
		statModsInfo[type][3] = string.Empty; statModsInfo[type][4] = string.Empty; statModsInfo[type][5] = string.Empty;
		
		// Score types add into slot 2, so it starts at 0 for them; their base term then counts
		// only through slot-2 modifiers.
		if (type == StageRewardType.CoinScore || type == StageRewardType.DistScore) {
			_statMods[type][2] = 0;
		}
	}
	
	public string QueryStatInfo(StageRewardType type, int slot) {
		// Runs with base 1 and no tag filter only to rebuild the text, so the text reflects every
		// active modifier.
		QueryStat(type, 1f);
		return statModsInfo[type][slot];
	}
	
	public float QueryStat(StageRewardType type, float bas, params string[] tag) {
		resetMod(type);
		foreach (StageRewardModifier srm in _activatedRewards) {
			// With no tags every active modifier applies; otherwise only those whose tag matches,
			// and the break keeps a repeated tag from applying one modifier twice.
			if (tag == null || tag.Length == 0) {
				srm.ModifyStat(type);
			} else {
				foreach (string str in tag) {
					if (str == srm.tag) {
						srm.ModifyStat(type);
						break;
					}
				}
			}
			
		}
		// Example: base 100 with slots 10, 20, 1, 5 gives 110 * 1.2 * 1 + 5 = 137; slot 4 = 0 and
		// slot 5 = 2 then give 274.
		float stat = (bas + _statMods[type][0]) * (1f + _statMods[type][1] / 100f) * _statMods[type][2] + _statMods[type][3];
		stat *= (1f + _statMods[type][4] / 100f) * _statMods[type][5];
		return stat;
	}

	private void activateMods() {
		_activatedRewards.Clear();
		
		List<string> activatedItems = GameController.GetInstance().getActivatedItems();
		foreach (string chrID in activatedItems) {
			if (_allRewards.ContainsKey(chrID)) {
				foreach (StageRewardModifier srm in _allRewards[chrID]) {
					_activatedRewards.Add(srm);
				}
			}
		}
		
		// Both run multipliers are untagged and go into slot 2 of the score types, which starts at
		// 0, so with no other slot-2 input the multiplier is exactly MultiplierThisRun.
		StageRewardModifier stageMul_coin = new StageRewardModifier("stageMul_coin", StageRewardType.CoinScore, 2, 
			GameController.GetInstance().MultiplierThisRun); 
		StageRewardModifier stageMul_dist = new StageRewardModifier("stageMul_dist", StageRewardType.DistScore, 2, 
			GameController.GetInstance().MultiplierThisRun); 
		
		_activatedRewards.Add(stageMul_coin);
		_activatedRewards.Add(stageMul_dist);
	}
	
	public static StageRewardModifier StageRewardModifierFactory(params string[] prms) {
		// Fields are ID, type name, slot, value and an optional tag; any other count returns null,
		// and unparsable text throws.
		if (prms.Length != 4 && prms.Length != 5)
			return null;
		string ID = prms[0];
		StageRewardType type = (StageRewardType)Enum.Parse(typeof(StageRewardType), prms[1]);
		int slot = int.Parse(prms[2]);
		float value = float.Parse(prms[3]);
		string tag = prms.Length == 4 ? null : prms[4];
		
		return new StageRewardModifier(ID, type, slot, value, tag);
	}
	
	[ContextMenu ("Save Infos")]
	private void SaveMods() {
		List<string[]> file = new List<string[]>();
		
		file.Add(new string[]{"TestID", StageRewardType.Gold.ToString(), "0", "1", "test"});
		
		// Character IDs use two-digit numbers, e.g. j = 3, i = 7 gives p_03_07, each with a
		// CoinScore and a DistScore row in slot 2.
		for (int i = 1; i <= 10; i++) {
			for (int j = 1; j <= 7; j++) {
				file.Add(new string[]{"p_" + j.ToString("00") + "_" + i.ToString("00"), 
					StageRewardType.CoinScore.ToString(), "2", Values.CharMultiple(j, i).ToString(), "CharScore"});
				file.Add(new string[]{"p_" + j.ToString("00") + "_" + i.ToString("00"), 
					StageRewardType.DistScore.ToString(), "2", Values.CharMultiple(j, i).ToString(), "CharScore"});
				
			}
		}
		
		for (int i = 1; i <= 10; i++) {
			file.Add(new string[]{"p_02_" + i.ToString("00"), 
				StageRewardType.Gold.ToString(), "1", Values.CharSkillVal(CharSkillType.Gold, i).ToString()});
			file.Add(new string[]{"p_07_" + i.ToString("00"), 
				StageRewardType.TotalScore.ToString(), "1", Values.CharSkillVal(CharSkillType.ScoreP, i).ToString(), "CharScoreP"});
			
		}
		
		for (int i = 1; i <= 11; i++) {
			for (int j = 1; j <= 10; j++) {
				file.Add(new string[]{"e_" + i.ToString("00") + "_" + j.ToString("00"), 
					StageRewardType.DistScore.ToString(), "2", Values.EquMultiple(i, j).ToString(), "EquScore"});
				file.Add(new string[]{"e_" + i.ToString("00") + "_" + j.ToString("00"), 
					StageRewardType.CoinScore.ToString(), "2", Values.EquMultiple(i, j).ToString(), "EquScore"});
				
			}
		}
		
		for (int i = 1; i <= 10; i++) {
			file.Add(new string[]{"e_02_" + i.ToString("00"), 
				StageRewardType.Gold.ToString(), "1", Values.EquSkillVal(EquSkillType.Gold, i).ToString()});
			file.Add(new string[]{"e_11_" + i.ToString("00"), 
				StageRewardType.TotalScore.ToString(), "1", Values.EquSkillVal(EquSkillType.Score, i).ToString()});
			
		}
		file.Add(new string[]{"cs_gold", 
				StageRewardType.Gold.ToString(), "1", "40"});
		file.Add(new string[]{"cs_s", 
				StageRewardType.TotalScore.ToString(), "1", "10"});
		
		ESXMLSerializer.Serialize<List<string[]>>(_config.infoFile, file);
	}
	
	[ContextMenu ("Load Infos")]
	private void LoadMods() {
		// Reads the same path from Resources as a text asset.
		List<string[]> file = ESXMLSerializer.Deserialize2<List<string[]>>(
			((TextAsset)Resources.Load(_config.infoFile, typeof(TextAsset))).text
		);
		_allRewards.Clear();
		for (int i = 0; i < file.Count; i ++) {
			// Rows sharing a first column are grouped, so one ID can carry several modifiers.
			if (!_allRewards.ContainsKey(file[i][0])) {
				_allRewards.Add(file[i][0], new List<StageRewardModifier>());
			}
			_allRewards[file[i][0]].Add(StageRewardModifierFactory(file[i]));
		}
	}
		
	
	void Awake() {
		// Set first because StageRewardModifier.ModifyStat reaches this controller through
		// Instance.
		Instance = this;
		addListeners();
		
		Array srTypes = Enum.GetValues(typeof(StageRewardType));
		for (int i = 0; i < srTypes.Length; i ++) {
			// The slot-2 start value here goes by enum position; QueryStat resets every slot
			// through resetMod before use anyway.
			_statMods.Add((StageRewardType)srTypes.GetValue(i), new float[]{0,0,(i == 3)?0:1,0,0,1});
			statModsInfo.Add((StageRewardType)srTypes.GetValue(i), new string[]{string.Empty,string.Empty,string.Empty,
				string.Empty,string.Empty,string.Empty});
		}
		
		LoadMods();
	}
	
	void OnDestroy() {
		removeListeners();
	}
	
	private void addListeners() {
		GameController.OnPrepareRun += onPrepareRun;
	}
	
	private void removeListeners() {
		GameController.OnPrepareRun -= onPrepareRun;
	}
	
	private void onPrepareRun() {
		activateMods();
	}
	
}

/// <summary>
/// One row: adds or multiplies value into one slot of one stat type, optionally tagged.
/// </summary>
[Serializable]
public class StageRewardModifier {
	public string ID;
	public StageRewardType type;
	public int slot;
	public float value;
	public string tag;
	
	public StageRewardModifier() { }
	
	public StageRewardModifier(string ID, StageRewardType type, int slot, float value, string tag = null) {
		this.ID = ID;
		this.type = type;
		this.slot = slot;
		this.value = value;
		this.tag = tag;
	}
	
	public void ModifyStat(StageRewardType _type) {
		// Other stat types are ignored, so QueryStat can offer every active modifier for each
		// type.
		if (type != _type) return;
		
		StageRewardController.Instance.UpdateMod(type, slot, value);
	}
	
}
