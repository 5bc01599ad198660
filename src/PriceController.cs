/*
 * Holds the game's price table and turns prices into purchases. Save, run from the component's
 * context menu, builds every PricePri entry in code and serializes the list to the configured info
 * file. Awake publishes the component as the static Instance and calls Load, which reads that file
 * back as a Resources TextAsset into a dictionary keyed by entry ID. The static accessors build an
 * ID through Values, look it up in that dictionary and pick an entry by index or by tag, sometimes
 * depending on account or game state. Buyable compares a PriceSingle with the account's gold and
 * gems, while Buy and IAP are coroutines that deduct balances through AccountController and hand
 * real-money items to MunerisController's purchase request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PriceController : MonoBehaviour {
	/// <summary>
	/// Raised with the package ID just before a real-money purchase request starts, from both Buy
	/// and IAP; when no handler is attached the null check skips it and the request still starts.
	/// </summary>
	public static Action<string> OnRequestIAP; 
	/// <summary>
	/// Set in Awake. Every static accessor dereferences it, so calling one before any
	/// PriceController has woken throws a NullReferenceException, and a second instance waking
	/// later replaces the first.
	/// </summary>
	public static PriceController Instance{get;private set;}
	
	/// <summary>
	/// Supplies infoFile, the path Save writes to and the resource name Load reads from.
	/// </summary>
	public PriceControllerConfig _config;
	
	/// <summary>
	/// Instance must be set and Load run here, before other objects query prices. If the resource
	/// is missing or its text fails to deserialize, Load throws before touching the dictionary,
	/// which then stays empty and every accessor lookup throws.
	/// </summary>
	void Awake(){
		Instance = this;
		Load();
	}
	
	#region save load
	/// <summary>
	/// Regenerates the whole table from the values below and overwrites the info file. The running
	/// game sees nothing from this method until Load reads the written file.
	/// </summary>
	[ContextMenu("Save")]void Save(){
		
		// Order in this list does not affect lookups because Load keys entries by ID. IDs must
		// still be unique, since Load keeps only the first entry for a repeated ID.
		List<PricePri> info = new List<PricePri>();
		#region characters
		//char1, lvl1 : fixed to 0 gold, 0 heart, and 1 PriceSingle instance placed a buynow tag
		info.Add(new PricePri("p_01_01", 0, 0, new List<PriceSingle>{new PriceSingle(0, 0).Tag("buynow")}.ToArray()));
		// Levels 02 to 10 carry only the base price; CharUpgrade reads index 0 of these, with
		// toLvl supplying the level part of the ID.
		info.Add(new PricePri("p_01_02", 2500, 0));
		info.Add(new PricePri("p_01_03", 3000, 0));
		info.Add(new PricePri("p_01_04", 3700, 0));
		info.Add(new PricePri("p_01_05", 4400, 0));
		info.Add(new PricePri("p_01_06", 5200, 0));
		info.Add(new PricePri("p_01_07", 5900, 0));
		info.Add(new PricePri("p_01_08", 6600, 0));
		info.Add(new PricePri("p_01_09", 7300, 0));
		info.Add(new PricePri("p_01_10", 8000, 0));
		//char2, lvl1 : fixed to 35000 gold, 0 heart, and 1 PriceSingle instance placed a buynow tag
		info.Add(new PricePri("p_02_01", 35000, 0, new List<PriceSingle>{new PriceSingle(0, 30).Tag("buynow")}.ToArray()));
		info.Add(new PricePri("p_02_02", 17000, 0));
		info.Add(new PricePri("p_02_03", 24000, 0));
		info.Add(new PricePri("p_02_04", 32000, 0));
		info.Add(new PricePri("p_02_05", 39000, 0));
		info.Add(new PricePri("p_02_06", 47000, 0));
		info.Add(new PricePri("p_02_07", 54000, 0));
		info.Add(new PricePri("p_02_08", 62000, 0));
		info.Add(new PricePri("p_02_09", 69000, 0));
		info.Add(new PricePri("p_02_10", 77000, 0));
		//char3, lvl1 : fixed to 115000 gold, 0 heart, and 1 PriceSingle instance placed a buynow tag
		info.Add(new PricePri("p_03_01", 115000, 0, new List<PriceSingle>{new PriceSingle(0, 60).Tag("buynow")}.ToArray()));
		info.Add(new PricePri("p_03_02", 42000, 0));
		info.Add(new PricePri("p_03_03", 47000, 0));
		info.Add(new PricePri("p_03_04", 52000, 0));
		info.Add(new PricePri("p_03_05", 57000, 0));
		info.Add(new PricePri("p_03_06", 62000, 0));
		info.Add(new PricePri("p_03_07", 67000, 0));
		info.Add(new PricePri("p_03_08", 72000, 0));
		info.Add(new PricePri("p_03_09", 77000, 0));
		info.Add(new PricePri("p_03_10", 82000, 0));
		//char4, lvl1 : fixed to 130000 gold, 0 heart, and 1 PriceSingle instance placed a buynow tag
		info.Add(new PricePri("p_04_01", 130000, 0, new List<PriceSingle>{new PriceSingle(0, 70).Tag("buynow")}.ToArray()));
		info.Add(new PricePri("p_04_02", 45000, 0));
		info.Add(new PricePri("p_04_03", 50000, 0));
		info.Add(new PricePri("p_04_04", 55000, 0));
		info.Add(new PricePri("p_04_05", 60000, 0));
		info.Add(new PricePri("p_04_06", 65000, 0));
		info.Add(new PricePri("p_04_07", 70000, 0));
		info.Add(new PricePri("p_04_08", 75000, 0));
		info.Add(new PricePri("p_04_09", 80000, 0));
		info.Add(new PricePri("p_04_10", 85000, 0));
		//char5, lvl1 : fixed to 150000 gold, 0 heart, and 1 PriceSingle instance placed a buynow tag
		info.Add(new PricePri("p_05_01", 150000, 0, new List<PriceSingle>{new PriceSingle(0, 80).Tag("buynow")}.ToArray()));
		info.Add(new PricePri("p_05_02", 48000, 0));
		info.Add(new PricePri("p_05_03", 53000, 0));
		info.Add(new PricePri("p_05_04", 58000, 0));
		info.Add(new PricePri("p_05_05", 63000, 0));
		info.Add(new PricePri("p_05_06", 68000, 0));
		info.Add(new PricePri("p_05_07", 73000, 0));
		info.Add(new PricePri("p_05_08", 78000, 0));
		info.Add(new PricePri("p_05_09", 83000, 0));
		info.Add(new PricePri("p_05_10", 88000, 0));
		//char6, lvl1 : fixed to 220000 gold, 0 heart, and 1 PriceSingle instance placed a buynow tag
		info.Add(new PricePri("p_06_01", 220000, 0, new List<PriceSingle>{new PriceSingle(0, 120).Tag("buynow")}.ToArray()));
		info.Add(new PricePri("p_06_02", 67000, 0));
		info.Add(new PricePri("p_06_03", 72000, 0));
		info.Add(new PricePri("p_06_04", 79000, 0));
		info.Add(new PricePri("p_06_05", 84000, 0));
		info.Add(new PricePri("p_06_06", 90000, 0));
		info.Add(new PricePri("p_06_07", 112000, 0));
		info.Add(new PricePri("p_06_08", 135000, 0));
		info.Add(new PricePri("p_06_09", 157000, 0));
		info.Add(new PricePri("p_06_10", 180000, 0));
		//char7, lvl1 : fixed to 250000 gold, 0 heart, and 1 PriceSingle instance placed a buynow tag
		info.Add(new PricePri("p_07_01", 250000, 0, new List<PriceSingle>{new PriceSingle(0, 140).Tag("buynow")}.ToArray()));
		info.Add(new PricePri("p_07_02", 70000, 0));
		info.Add(new PricePri("p_07_03", 75000, 0));
		info.Add(new PricePri("p_07_04", 82000, 0));
		info.Add(new PricePri("p_07_05", 87000, 0));
		info.Add(new PricePri("p_07_06", 93000, 0));
		info.Add(new PricePri("p_07_07", 115000, 0));
		info.Add(new PricePri("p_07_08", 138000, 0));
		info.Add(new PricePri("p_07_09", 160000, 0));
		info.Add(new PricePri("p_07_10", 183000, 0));
		#endregion
		#region equipments
		// Every equipment level 01 costs 0 in both amounts. EquUpgrade reaches these through
		// Values.EquID with the target level, so level 01 is only read when toLvl is 1.
		info.Add(new PricePri("e_01_01", 0, 0));
		info.Add(new PricePri("e_01_02", 400, 0));
		info.Add(new PricePri("e_01_03", 600, 0));
		info.Add(new PricePri("e_01_04", 800, 0));
		info.Add(new PricePri("e_01_05", 1000, 0));
		info.Add(new PricePri("e_01_06", 1200, 0));
		info.Add(new PricePri("e_01_07", 1400, 0));
		info.Add(new PricePri("e_01_08", 1600, 0));
		info.Add(new PricePri("e_01_09", 1800, 0));
		info.Add(new PricePri("e_01_10", 2000, 0));
		info.Add(new PricePri("e_02_01", 0, 0));
		info.Add(new PricePri("e_02_02", 6000, 0));
		info.Add(new PricePri("e_02_03", 7000, 0));
		info.Add(new PricePri("e_02_04", 8000, 0));
		info.Add(new PricePri("e_02_05", 9000, 0));
		info.Add(new PricePri("e_02_06", 10000, 0));
		info.Add(new PricePri("e_02_07", 11000, 0));
		info.Add(new PricePri("e_02_08", 12000, 0));
		info.Add(new PricePri("e_02_09", 13000, 0));
		info.Add(new PricePri("e_02_10", 14000, 0));
		info.Add(new PricePri("e_03_01", 0, 0));
		info.Add(new PricePri("e_03_02", 15000, 0));
		info.Add(new PricePri("e_03_03", 17000, 0));
		info.Add(new PricePri("e_03_04", 19000, 0));
		info.Add(new PricePri("e_03_05", 21000, 0));
		info.Add(new PricePri("e_03_06", 23000, 0));
		info.Add(new PricePri("e_03_07", 25000, 0));
		info.Add(new PricePri("e_03_08", 27000, 0));
		info.Add(new PricePri("e_03_09", 29000, 0));
		info.Add(new PricePri("e_03_10", 31000, 0));
		info.Add(new PricePri("e_04_01", 0, 0));
		info.Add(new PricePri("e_04_02", 15000, 0));
		info.Add(new PricePri("e_04_03", 17000, 0));
		info.Add(new PricePri("e_04_04", 19000, 0));
		info.Add(new PricePri("e_04_05", 21000, 0));
		info.Add(new PricePri("e_04_06", 23000, 0));
		info.Add(new PricePri("e_04_07", 25000, 0));
		info.Add(new PricePri("e_04_08", 27000, 0));
		info.Add(new PricePri("e_04_09", 29000, 0));
		info.Add(new PricePri("e_04_10", 31000, 0));
		info.Add(new PricePri("e_05_01", 0, 0));
		info.Add(new PricePri("e_05_02", 20000, 0));
		info.Add(new PricePri("e_05_03", 23000, 0));
		info.Add(new PricePri("e_05_04", 26000, 0));
		info.Add(new PricePri("e_05_05", 29000, 0));
		info.Add(new PricePri("e_05_06", 32000, 0));
		info.Add(new PricePri("e_05_07", 35000, 0));
		info.Add(new PricePri("e_05_08", 38000, 0));
		info.Add(new PricePri("e_05_09", 41000, 0));
		info.Add(new PricePri("e_05_10", 44000, 0));
		info.Add(new PricePri("e_06_01", 0, 0));
		info.Add(new PricePri("e_06_02", 20000, 0));
		info.Add(new PricePri("e_06_03", 23000, 0));
		info.Add(new PricePri("e_06_04", 26000, 0));
		info.Add(new PricePri("e_06_05", 29000, 0));
		info.Add(new PricePri("e_06_06", 32000, 0));
		info.Add(new PricePri("e_06_07", 35000, 0));
		info.Add(new PricePri("e_06_08", 38000, 0));
		info.Add(new PricePri("e_06_09", 41000, 0));
		info.Add(new PricePri("e_06_10", 44000, 0));
		info.Add(new PricePri("e_07_01", 0, 0));
		info.Add(new PricePri("e_07_02", 20000, 0));
		info.Add(new PricePri("e_07_03", 23000, 0));
		info.Add(new PricePri("e_07_04", 26000, 0));
		info.Add(new PricePri("e_07_05", 29000, 0));
		info.Add(new PricePri("e_07_06", 32000, 0));
		info.Add(new PricePri("e_07_07", 35000, 0));
		info.Add(new PricePri("e_07_08", 38000, 0));
		info.Add(new PricePri("e_07_09", 41000, 0));
		info.Add(new PricePri("e_07_10", 44000, 0));
		info.Add(new PricePri("e_08_01", 0, 0));
		info.Add(new PricePri("e_08_02", 20000, 0));
		info.Add(new PricePri("e_08_03", 23000, 0));
		info.Add(new PricePri("e_08_04", 26000, 0));
		info.Add(new PricePri("e_08_05", 29000, 0));
		info.Add(new PricePri("e_08_06", 32000, 0));
		info.Add(new PricePri("e_08_07", 35000, 0));
		info.Add(new PricePri("e_08_08", 38000, 0));
		info.Add(new PricePri("e_08_09", 41000, 0));
		info.Add(new PricePri("e_08_10", 44000, 0));
		#endregion
		#region skills
		// Skill IDs put a three-digit skill number (101 to 107, then 201 to 208) before the level
		// and are read by SkillUpgrade through Values.SkillID; as with equipment, level 01 costs
		// 0.
		info.Add(new PricePri("s_101_01", 0, 0));
		info.Add(new PricePri("s_101_02", 400, 0));
		info.Add(new PricePri("s_101_03", 600, 0));
		info.Add(new PricePri("s_101_04", 800, 0));
		info.Add(new PricePri("s_101_05", 1000, 0));
		info.Add(new PricePri("s_101_06", 1200, 0));
		info.Add(new PricePri("s_101_07", 1400, 0));
		info.Add(new PricePri("s_101_08", 1600, 0));
		info.Add(new PricePri("s_101_09", 1800, 0));
		info.Add(new PricePri("s_101_10", 2000, 0));
		info.Add(new PricePri("s_102_01", 0, 0));
		info.Add(new PricePri("s_102_02", 400, 0));
		info.Add(new PricePri("s_102_03", 600, 0));
		info.Add(new PricePri("s_102_04", 800, 0));
		info.Add(new PricePri("s_102_05", 1000, 0));
		info.Add(new PricePri("s_102_06", 1200, 0));
		info.Add(new PricePri("s_102_07", 1400, 0));
		info.Add(new PricePri("s_102_08", 1600, 0));
		info.Add(new PricePri("s_102_09", 1800, 0));
		info.Add(new PricePri("s_102_10", 2000, 0));
		info.Add(new PricePri("s_103_01", 0, 0));
		info.Add(new PricePri("s_103_02", 6000, 0));
		info.Add(new PricePri("s_103_03", 7000, 0));
		info.Add(new PricePri("s_103_04", 8000, 0));
		info.Add(new PricePri("s_103_05", 9000, 0));
		info.Add(new PricePri("s_103_06", 10000, 0));
		info.Add(new PricePri("s_103_07", 11000, 0));
		info.Add(new PricePri("s_103_08", 12000, 0));
		info.Add(new PricePri("s_103_09", 13000, 0));
		info.Add(new PricePri("s_103_10", 14000, 0));
		info.Add(new PricePri("s_104_01", 0, 0));
		info.Add(new PricePri("s_104_02", 15000, 0));
		info.Add(new PricePri("s_104_03", 17000, 0));
		info.Add(new PricePri("s_104_04", 19000, 0));
		info.Add(new PricePri("s_104_05", 21000, 0));
		info.Add(new PricePri("s_104_06", 23000, 0));
		info.Add(new PricePri("s_104_07", 25000, 0));
		info.Add(new PricePri("s_104_08", 27000, 0));
		info.Add(new PricePri("s_104_09", 29000, 0));
		info.Add(new PricePri("s_104_10", 31000, 0));
		info.Add(new PricePri("s_105_01", 0, 0));
		info.Add(new PricePri("s_105_02", 15000, 0));
		info.Add(new PricePri("s_105_03", 17000, 0));
		info.Add(new PricePri("s_105_04", 19000, 0));
		info.Add(new PricePri("s_105_05", 21000, 0));
		info.Add(new PricePri("s_105_06", 23000, 0));
		info.Add(new PricePri("s_105_07", 25000, 0));
		info.Add(new PricePri("s_105_08", 27000, 0));
		info.Add(new PricePri("s_105_09", 29000, 0));
		info.Add(new PricePri("s_105_10", 31000, 0));
		info.Add(new PricePri("s_106_01", 0, 0));
		info.Add(new PricePri("s_106_02", 20000, 0));
		info.Add(new PricePri("s_106_03", 23000, 0));
		info.Add(new PricePri("s_106_04", 26000, 0));
		info.Add(new PricePri("s_106_05", 29000, 0));
		info.Add(new PricePri("s_106_06", 32000, 0));
		info.Add(new PricePri("s_106_07", 35000, 0));
		info.Add(new PricePri("s_106_08", 38000, 0));
		info.Add(new PricePri("s_106_09", 41000, 0));
		info.Add(new PricePri("s_106_10", 44000, 0));
		info.Add(new PricePri("s_107_01", 0, 0));
		info.Add(new PricePri("s_107_02", 20000, 0));
		info.Add(new PricePri("s_107_03", 23000, 0));
		info.Add(new PricePri("s_107_04", 26000, 0));
		info.Add(new PricePri("s_107_05", 29000, 0));
		info.Add(new PricePri("s_107_06", 32000, 0));
		info.Add(new PricePri("s_107_07", 35000, 0));
		info.Add(new PricePri("s_107_08", 38000, 0));
		info.Add(new PricePri("s_107_09", 41000, 0));
		info.Add(new PricePri("s_107_10", 44000, 0));
		info.Add(new PricePri("s_201_01", 0, 0));
		info.Add(new PricePri("s_201_02", 400, 0));
		info.Add(new PricePri("s_201_03", 600, 0));
		info.Add(new PricePri("s_201_04", 800, 0));
		info.Add(new PricePri("s_201_05", 1000, 0));
		info.Add(new PricePri("s_201_06", 1200, 0));
		info.Add(new PricePri("s_201_07", 1400, 0));
		info.Add(new PricePri("s_201_08", 1600, 0));
		info.Add(new PricePri("s_201_09", 1800, 0));
		info.Add(new PricePri("s_201_10", 2000, 0));
		info.Add(new PricePri("s_202_01", 0, 0));
		info.Add(new PricePri("s_202_02", 6000, 0));
		info.Add(new PricePri("s_202_03", 7000, 0));
		info.Add(new PricePri("s_202_04", 8000, 0));
		info.Add(new PricePri("s_202_05", 9000, 0));
		info.Add(new PricePri("s_202_06", 10000, 0));
		info.Add(new PricePri("s_202_07", 11000, 0));
		info.Add(new PricePri("s_202_08", 12000, 0));
		info.Add(new PricePri("s_202_09", 13000, 0));
		info.Add(new PricePri("s_202_10", 14000, 0));
		info.Add(new PricePri("s_203_01", 0, 0));
		info.Add(new PricePri("s_203_02", 15000, 0));
		info.Add(new PricePri("s_203_03", 17000, 0));
		info.Add(new PricePri("s_203_04", 19000, 0));
		info.Add(new PricePri("s_203_05", 21000, 0));
		info.Add(new PricePri("s_203_06", 23000, 0));
		info.Add(new PricePri("s_203_07", 25000, 0));
		info.Add(new PricePri("s_203_08", 27000, 0));
		info.Add(new PricePri("s_203_09", 29000, 0));
		info.Add(new PricePri("s_203_10", 31000, 0));
		info.Add(new PricePri("s_204_01", 0, 0));
		info.Add(new PricePri("s_204_02", 15000, 0));
		info.Add(new PricePri("s_204_03", 17000, 0));
		info.Add(new PricePri("s_204_04", 19000, 0));
		info.Add(new PricePri("s_204_05", 21000, 0));
		info.Add(new PricePri("s_204_06", 23000, 0));
		info.Add(new PricePri("s_204_07", 25000, 0));
		info.Add(new PricePri("s_204_08", 27000, 0));
		info.Add(new PricePri("s_204_09", 29000, 0));
		info.Add(new PricePri("s_204_10", 31000, 0));
		info.Add(new PricePri("s_205_01", 0, 0));
		info.Add(new PricePri("s_205_02", 20000, 0));
		info.Add(new PricePri("s_205_03", 23000, 0));
		info.Add(new PricePri("s_205_04", 26000, 0));
		info.Add(new PricePri("s_205_05", 29000, 0));
		info.Add(new PricePri("s_205_06", 32000, 0));
		info.Add(new PricePri("s_205_07", 35000, 0));
		info.Add(new PricePri("s_205_08", 38000, 0));
		info.Add(new PricePri("s_205_09", 41000, 0));
		info.Add(new PricePri("s_205_10", 44000, 0));
		info.Add(new PricePri("s_206_01", 0, 0));
		info.Add(new PricePri("s_206_02", 20000, 0));
		info.Add(new PricePri("s_206_03", 23000, 0));
		info.Add(new PricePri("s_206_04", 26000, 0));
		info.Add(new PricePri("s_206_05", 29000, 0));
		info.Add(new PricePri("s_206_06", 32000, 0));
		info.Add(new PricePri("s_206_07", 35000, 0));
		info.Add(new PricePri("s_206_08", 38000, 0));
		info.Add(new PricePri("s_206_09", 41000, 0));
		info.Add(new PricePri("s_206_10", 44000, 0));
		info.Add(new PricePri("s_207_01", 0, 0));
		info.Add(new PricePri("s_207_02", 20000, 0));
		info.Add(new PricePri("s_207_03", 23000, 0));
		info.Add(new PricePri("s_207_04", 26000, 0));
		info.Add(new PricePri("s_207_05", 29000, 0));
		info.Add(new PricePri("s_207_06", 32000, 0));
		info.Add(new PricePri("s_207_07", 35000, 0));
		info.Add(new PricePri("s_207_08", 38000, 0));
		info.Add(new PricePri("s_207_09", 41000, 0));
		info.Add(new PricePri("s_207_10", 44000, 0));
		info.Add(new PricePri("s_208_01", 0, 0));
		info.Add(new PricePri("s_208_02", 20000, 0));
		info.Add(new PricePri("s_208_03", 23000, 0));
		info.Add(new PricePri("s_208_04", 26000, 0));
		info.Add(new PricePri("s_208_05", 29000, 0));
		info.Add(new PricePri("s_208_06", 32000, 0));
		info.Add(new PricePri("s_208_07", 35000, 0));
		info.Add(new PricePri("s_208_08", 38000, 0));
		info.Add(new PricePri("s_208_09", 41000, 0));
		info.Add(new PricePri("s_208_10", 44000, 0));
		#endregion
		#region etc
		
		// Built with the fluent setters instead of the positional constructor: the primary price
		// is Gems(10) for Quantity(2000), and the three SecPrice entries trade larger gem amounts
		// for larger quantities. Gold() hands back this whole PricePri, so all four packs stay
		// reachable.
		info.Add(new PricePri("gold").PriPrice(new PriceSingle().Gems(10).Quantity(2000)).SecPrice(new PriceSingle[]{
			new PriceSingle().Gems(50).Quantity(137500),
			new PriceSingle().Gems(110).Quantity(330000),
			new PriceSingle().Gems(480).Quantity(1800000)
		}));
		// Each gem pack carries a package ID. When an entry has a usd amount, Buy forwards its
		// packageID to the purchase request, and Gem() returns this whole PricePri.
		info.Add(new PricePri("gem").PriPrice(new PriceSingle(0.99f, "gem_pack1").Quantity(10)).SecPrice(new PriceSingle[]{
			new PriceSingle(4.99f, "gem_pack2").Quantity(55),
			new PriceSingle(9.99f, "gem_pack3").Quantity(120),
			new PriceSingle(49.99f, "gem_pack4").Quantity(650),
			new PriceSingle(99.99f, "gem_pack5").Quantity(1500)
		}));
		
		// Heart() returns this primary price, Quantity(5) for Gems(5).
		info.Add(new PricePri("heart").PriPrice(new PriceSingle().Gems(5).Quantity(5)));

		info.Add(new PricePri("nrm_draw", 15000, 0));
		// The single SecPrice entry is what PremiumDraw_gem reads at index 1; PremiumDraw and
		// PremiumDraw_coin both read index 0.
		info.Add(new PricePri("prm_draw", 50000, 0).SecPrice(new PriceSingle[]{new PriceSingle(0, 25)}));
		// Three entries for CDraw: the base price, a second price, and a gift-tagged entry that
		// must stay last, because CDraw clamps its index to Size - 2 and so never reaches the last
		// slot by index.
		info.Add(new PricePri("c_draw", 1200, 0, new PriceSingle[]{new PriceSingle(600, 0), new PriceSingle().Tag("gift")}));
		
		// The gift tag is read by CDrawWithHeart for the first draw while the account's fr_rb is
		// above zero; otherwise index 0, Heart(1), applies.
		info.Add(new PricePri("c_draw_heart").PriPrice(new PriceSingle().Heart(1)).SecPrice(new PriceSingle[]{new PriceSingle().Tag("gift")}));
		// Both tags are looked up by Wing: se_207 when that item is activated, gift while fr_wg is
		// above zero.
		info.Add(new PricePri("wing", 0, 3, new PriceSingle[]{new PriceSingle().Tag("gift"), new PriceSingle().Tag("se_207")}));
		info.Add(new PricePri("res", 0, 5));

		//charge coins price
		foreach(Values.CS_TYPE type in Enum.GetValues(typeof(Values.CS_TYPE))){
			info.Add(new PricePri(Values.CS_ID(type), Values.CSPriceInCoins(type), 0));
		}
		
		#endregion
		
		// Load reads this data back only through Resources.Load under the same infoFile name, so
		// the written file has to be reachable there.
		ESXMLSerializer.Serialize(_config.infoFile, info);
	}
	
	/// <summary>
	/// Deserializes the whole table and rebuilds the lookup dictionary. Clear runs first, so a
	/// repeated call replaces the earlier entries instead of mixing old and new.
	/// </summary>
	void Load(){
		List<PricePri> info = ESXMLSerializer.Deserialize2<List<PricePri>>((Resources.Load(_config.infoFile, typeof(TextAsset)) as TextAsset).text);
		
		_priceInfo.Clear();
		for(int i = 0; i < info.Count; i++){
			// A repeated ID is skipped, so the first occurrence in the file wins and
			// Dictionary.Add never throws ArgumentException.
			if(!_priceInfo.ContainsKey(info[i].ID)){
				_priceInfo.Add(info[i].ID, info[i]);
			}
		}
	}
	
	#endregion
	
	//reserved fore referring price
	Dictionary<string, PricePri> _priceInfo = new Dictionary<string, PricePri>();
	
	#region shortly accessor
	/// <summary>
	/// Unlocking always prices the character's level-1 entry: with buyNow the buynow-tagged
	/// alternative found by Find, otherwise index 0. An ID not present in the table throws
	/// KeyNotFoundException from the dictionary.
	/// </summary>
	public static PriceSingle CharUnlock(int charNum, bool buyNow){
		string id = Values.CharID(charNum, 1);
		if(buyNow){
			return Instance._priceInfo[id].Find("buynow");
		}else{
			return Instance._priceInfo[id][0];
		}
	}
	
	/// <summary>
	/// toLvl is the level being bought, so going from level 3 to 4 reads the entry whose level part
	/// is 04.
	/// </summary>
	public static PriceSingle CharUpgrade(int charNum, int toLvl){
		string id = Values.CharID(charNum, toLvl);
		return Instance._priceInfo[id][0];
	}
	
	public static PriceSingle EquUpgrade(int eNum, int toLvl){
		string id = Values.EquID(eNum, toLvl);
		return Instance._priceInfo[id][0];
	}
	
	
	/// <summary>
	/// Same lookup pattern as EquUpgrade, through Values.SkillID. Like the other upgrade accessors,
	/// it returns index 0 and never a secondary price.
	/// </summary>
	public static PriceSingle SkillUpgrade(int sNum, int toLvl){
		string id = Values.SkillID(sNum, toLvl);
		return Instance._priceInfo[id][0];
	}
	
	/// <summary>
	/// Returns the whole PricePri rather than one PriceSingle, so the caller chooses among the
	/// primary and SecPrice packs.
	/// </summary>
	public static PricePri Gold(){
		return Instance._priceInfo["gold"];
	}
	
	public static PricePri Gem(){
		return Instance._priceInfo["gem"];
	}
	
	public static PriceSingle Heart(){
		return Instance._priceInfo["heart"][0];
	}
	
	public static PriceSingle NormalDraw(){
		return Instance._priceInfo["nrm_draw"][0];
	}
	
	public static PriceSingle AdvanceDraw(){
		return Instance._priceInfo["adv_draw"][0];
	}
	
	public static PriceSingle PremiumDraw(){
		return Instance._priceInfo["prm_draw"][0];
	}
	
	/// <summary>
	/// Same entry as PremiumDraw, index 0; the gem alternative is PremiumDraw_gem at index 1.
	/// </summary>
	public static PriceSingle PremiumDraw_coin(){
		return Instance._priceInfo["prm_draw"][0];
	}
	
	public static PriceSingle PremiumDraw_gem(){
		return Instance._priceInfo["prm_draw"][1];
	}
	
	/// <summary>
	/// Returns the gift-tagged entry for the first draw (drawnTimes 0) while the account's fr_rb is
	/// above zero. Otherwise drawnTimes is clamped to 0..Size-2, keeping the last entry out of
	/// reach. With Size 3, drawnTimes 0 gives index 0, and 1, 5 or any higher count gives index 1.
	/// </summary>
	public static PriceSingle CDraw(int drawnTimes){
		if(AccountController.GetInstance().Data.fr_rb > 0 && drawnTimes == 0){
			return Instance._priceInfo["c_draw"].Find("gift");
		}
		
		int price_idx = Mathf.Clamp(drawnTimes, 0, Instance._priceInfo["c_draw"].Size - 2);
		return Instance._priceInfo["c_draw"][price_idx];
	}
	
	/// <summary>
	/// Same first-draw gift rule as CDraw, but every later draw, or any draw once fr_rb is zero,
	/// uses index 0 with no escalation by count.
	/// </summary>
	public static PriceSingle CDrawWithHeart(int drawnTimes){
		if(AccountController.GetInstance().Data.fr_rb > 0 && drawnTimes == 0){
			return Instance._priceInfo["c_draw_heart"].Find("gift");
		}else{
			return Instance._priceInfo["c_draw_heart"][0];
		}
	}
	
	/// <summary>
	/// Precedence is the activated se_207 item first, then fr_wg above zero, then the base price at
	/// index 0. An account that meets both conditions still gets the se_207 entry.
	/// </summary>
	public static PriceSingle Wing(){
		if(GameController.GetInstance().getActivatedItems().Contains("se_207")){
			return Instance._priceInfo["wing"].Find("se_207");
		}else{
			if(AccountController.GetInstance().Data.fr_wg > 0){
				return Instance._priceInfo["wing"].Find("gift");
			}else{
				return Instance._priceInfo["wing"][0];
			}
		}
	}
	
	public static PriceSingle Res(){
		return Instance._priceInfo["res"][0];
	}
	
	/// <summary>
	/// The ID comes from Values.CS_ID, the same helper Save uses, so every CS_TYPE value has an
	/// entry in a table written by Save.
	/// </summary>
	public static PriceSingle CS(Values.CS_TYPE type){
		return Instance._priceInfo[Values.CS_ID(type)][0];
	}
	
	#endregion
	
	/// <summary>
	/// Checks gold before gems and returns at the first shortfall, so at most one popup appears; a
	/// price short of both shows only the coins popup. Heart and usd amounts are not compared, so a
	/// price made only of those always returns true. With popup false, the check runs without any
	/// UI.
	/// </summary>
	public bool Buyable(PriceSingle price, bool popup){
		if (AccountController.GetInstance().Data.gold < price.gold)
		{
			if(popup){
				MenuController.GetInstance().ShowNotEnoughCoinsPopup ();
			}
			return false;
		}
		else if (AccountController.GetInstance().Data.gems < price.gems)
		{
			if(popup){
				MenuController.GetInstance().ShowNotEnoughGemsPopup ();
			}
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// No balance check happens here; Buyable is the separate check. Hearts are spent through
	/// useHeart, gold and gems are subtracted straight from the account data, and a usd amount
	/// starts a store purchase. A price with several parts goes through all of these in that order.
	/// </summary>
	public IEnumerator Buy(PriceSingle price, bool save = false, 
		KakaoController.delegateFailedCallback failCallback = null, bool retry = false){
		//reload data if save is true
		if(save){
			// Reloading before deducting makes the subtraction apply to freshly loaded balances,
			// so the later saveData call writes those values minus the price rather than older
			// in-memory ones.
			yield return StartCoroutine(AccountController.GetInstance().loadData());
		}
		
		//use heart first!
		if(price.heart > 0){
			AccountController.GetInstance().useHeart(price.heart);
		}
		// Only a gold or gem cost reaches the save below; a price with only a heart or usd part
		// makes no saveData call here.
		if(price.gold > 0 || price.gems > 0){
			AccountController.GetInstance().Data.gems -= price.gems;
			AccountController.GetInstance().Data.gold -= price.gold;
			if(save){
				yield return StartCoroutine(AccountController.GetInstance().saveData(0));
			}
		}
		if(price.usd > 0){
			if(OnRequestIAP != null){
				OnRequestIAP(price.packageID);
			}
			// retry is passed inverted. The coroutine yields until the purchase request finishes,
			// so a caller yielding on Buy waits for the store step as well.
			yield return StartCoroutine(MunerisController.GetInstance().RequestPurchase(price.packageID,!retry, 30));
		}
	}
	
	/// <summary>
	/// Starts a real-money purchase from a bare package ID, without a PriceSingle, using the same
	/// notify-then-request steps as the usd branch of Buy.
	/// </summary>
	public IEnumerator IAP(string packageID, bool save = false, 
		bool retry = false){
		if(OnRequestIAP != null){
			OnRequestIAP(packageID);
		}
		yield return StartCoroutine(MunerisController.GetInstance().RequestPurchase(packageID,!retry, 30));
	}
}
