using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// The run's part of the title scene: the road theme, the stage and item select's buttons, the HUD's camera and coin
// sprites, the result's and resume's values, and the placeholder prefabs the run instantiates.
public static partial class TitleScene
{
	// The obstacle zones of the road tiles (CellCollider fields), by tile prefab name.
	static readonly Dictionary<string, Action<CellCollider>> Zones = new Dictionary<string, Action<CellCollider>> {
		{ "I-Tile_Broken", c => { c.jumpActive = true; c.jumpStart = 0.3f; c.jumpSplat = 0.5f; c.jumpStumble = 0.6f; c.jumpEnd = 0.7f; } },
		{ "I-Tile_Jump", c => { c.jumpActive = true; c.jumpStart = 0.4f; c.jumpEnd = 0.6f; } },
		{ "I-Tile_Duck", c => { c.duckActive = true; c.duckStart = 0.4f; c.duckEnd = 0.6f; } },
		{ "I-Tile_Duck_Jump", c => { c.duckActive = true; c.canJumpOverDuck = true; c.duckStart = 0.4f; c.duckEnd = 0.6f; } },
		{ "I-Tile_Half_Wide", c => { c.lean1Active = true; c.lean1Start = 0.3f; c.lean1End = 0.7f; c.lean1Left = -1.2f; c.lean1Right = 0.1f; c.lean1EdgeWidth = 0.1f; } },
		{ "I-Tile_Half_Mid", c => { c.lean1Active = true; c.lean1Start = 0.4f; c.lean1End = 0.6f; c.lean1Left = -1.2f; c.lean1Right = 0.1f; c.lean1EdgeWidth = 0.1f; } },
		{ "I-Tile_Side", c => { c.lean1Active = true; c.lean1Start = 0.3f; c.lean1End = 0.7f; c.lean1Left = -1.2f; c.lean1Right = -0.4f; c.lean1EdgeWidth = 0.1f; } },
		{ "I-Tile", null }, { "I-Tile_Start", null }, { "I-Tile_Switch", null }, { "I-Tile_Tunnel", null },
		{ "I-Tile_Tunnel_Interior", null }, { "L-Tile", null }, { "T-Tile", null },
	};

	public const string Theme = "Default";

	static void AuthorRun(Dictionary<Type, Component> made)
	{
		RoadController road = Made<RoadController>(made);
		if (road != null)
		{
			RoadTheme theme = road.gameObject.AddComponent<RoadTheme>();
			theme.themeName = Theme;
			theme.meshPath = Theme;
			theme.BGM = ThemeMusic;
			road.roadThemes = new RoadTheme[] { theme };
			// Enough straights in the pool for a fork's two branches, and tunnel tiles for a tunnel's whole interior.
			road._config.poolInstanceCount_I = 24;
			road._config.poolInstanceCount_Interior = road._config.numITilesInteriorAfter;
			// The floor under the road is a mesh, drawn in the theme's floor material.
			road.floor.AddComponent<MeshRenderer>();
		}
		AuthorStageSelect(made);
		ConsumablesSelectViewController consumables = Made<ConsumablesSelectViewController>(made);
		if (consumables != null)
		{
			consumables.cs_types = (Values.CS_TYPE[])Enum.GetValues(typeof(Values.CS_TYPE));
			consumables.mbtn_start_stage.type = MenuBtnType.stage_start;
			// Each consumable's box is the button that selects it.
			for (int i = 0; i < consumables.cs_types.Length; i++)
				SelectButton(consumables.uis_cs_bgs[i].gameObject, MenuBtnType.select_item, Values.CS_ID(consumables.cs_types[i]));
		}
		ItemSelectViewController items = Made<ItemSelectViewController>(made);
		if (items != null)
		{
			items.drawBtn.type = MenuBtnType.draw_booster;
			// The purchase button gives scale feedback while it can be pressed.
			items.purchaseBtn.gameObject.AddComponent<UIButtonScale>();
			// The abilities' and boosters' buttons select them; the drawn boosters' slots are buttons too.
			string[] ids = { items.ga1_name, items.ga2_name, items.ga3_name, "wing", "cbst", "exp2" };
			for (int i = 0; i < ids.Length; i++)
				SelectButton(items.btns[i].gameObject, i < 3 ? MenuBtnType.select_GA : MenuBtnType.select_item, ids[i]);
			for (int i = 0; i < items.rndBstBtns.Length; i++)
				SelectButton(items.rndBstBtns[i].gameObject, MenuBtnType.select_item, "rnd" + (i + 1));
		}
		// A run costs a heart.
		if (Made<AccountController>(made) != null)
			Made<AccountController>(made).bUseHeart = true;
		// The run camera is the main camera; the HUD has its own camera and a few coin sprites that fly to the counter.
		if (Made<CameraController>(made) != null)
		{
			Made<CameraController>(made).gameObject.AddComponent<Camera>();
			Made<CameraController>(made).gameObject.tag = "MainCamera";
		}
		// The result's restart group is a button; its play tween plays the view's own tweens.
		ResultViewController result = Made<ResultViewController>(made);
		if (result != null)
		{
			result.restartGrp.AddComponent<BoxCollider>();
			result.restartGrp.AddComponent<UIButton>();
			result.playTween.tweenTarget = result.gameObject;
		}
		// Resuming counts down three seconds.
		if (Made<ResumeCountdownController>(made) != null)
			Made<ResumeCountdownController>(made).startSeconds = 3;
		InGameViewController hud = Made<InGameViewController>(made);
		if (hud != null)
		{
			GameObject uiCamera = new GameObject("ui_GAME_Camera");
			uiCamera.transform.parent = hud.transform;
			hud.ui_GAME_Camera = uiCamera.AddComponent<Camera>();
			for (int i = 0; i < 3; i++)
			{
				GameObject coin = new GameObject("flyOffCoin" + i);
				coin.transform.parent = hud.transform;
				hud.flyOffCoins.Add(coin.AddComponent<UISprite>());
				hud.flyOffCoinsTweenColor.Add(coin.AddComponent<TweenColor>());
				UIPlayTween play = coin.AddComponent<UIPlayTween>();
				play.tweenTarget = coin;
				hud.flyOffCoinsButtonTween.Add(play);
			}
		}
	}

	// The object's button (its own, or one added) with a collider, sending the selection of the id.
	static void SelectButton(GameObject go, MenuBtnType type, string id)
	{
		if (go.GetComponent<Collider>() == null) go.AddComponent<BoxCollider>();
		MenuBtn button = go.GetComponent<MenuBtn>();
		if (button == null) button = go.AddComponent<MenuBtn>();
		button.type = type;
		button.parameter = id;
	}

	// The stage buttons, as the view's own editor generator lays them out under the grid: a button whose label is its
	// first child, and a flag sprite.
	static void AuthorStageSelect(Dictionary<Type, Component> made)
	{
		StageSelectViewController view = Made<StageSelectViewController>(made);
		if (view == null) return;
		view.BtnParent = view.grid.transform;
		view.stageBtnPrefab = StageButtonTemplate("ui/StageSelectViewController/stageBtnPrefab");
		view.subStageBtnPrefab = StageButtonTemplate("ui/StageSelectViewController/subStageBtnPrefab");
		// The generator names the buttons through Localization, as in the editor where the scene's one is loaded.
		Localization localization = Made<Localization>(made);
		if (localization != null) localization.gameObject.SetActive(true);
		typeof(StageSelectViewController).GetMethod("gen", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, null);
		// In the editor the buttons wake with the scene and parse their parameter then; made here, they woke before gen()
		// gave it: parse it now, as their own context menu does.
		MethodInfo parse = typeof(MenuBtn).GetMethod("getParameterFromInspector", BindingFlags.NonPublic | BindingFlags.Instance);
		foreach (Transform btn in view.BtnParent) parse.Invoke(btn.GetComponent<MenuBtn>(), null);
	}

	static GameObject StageButtonTemplate(string path)
	{
		GameObject go = Prefab(path);
		GameObject label = new GameObject("label");
		label.transform.parent = go.transform;
		GameObject flag = new GameObject("flag");
		flag.transform.parent = go.transform;
		StageBtn stageBtn = go.AddComponent<StageBtn>();
		stageBtn.stageName = label.AddComponent<UILabel>();
		stageBtn.flag = flag.AddComponent<UISprite>();
		stageBtn.btn = go.AddComponent<UISprite>();
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIButton>();
		go.AddComponent<UIButtonScale>();
		MenuBtn btn = go.AddComponent<MenuBtn>();
		btn.type = MenuBtnType.to_stage_info;
		btn.hasParameterFromInspector = true;
		btn.parameterFromInspectorType = MenuBtnPrmType._string;
		return go;
	}

	// Placeholder prefabs for the paths the game instantiates: blank objects carrying the component the code looks up.
	static void RegisterRunPrefabs()
	{
		foreach (string subset in new string[] { "A", "B" })
			foreach (KeyValuePair<string, Action<CellCollider>> tile in Zones)
			{
				GameObject go = Prefab("Themes/" + Theme + "/" + subset + "/" + tile.Key);
				if (tile.Value != null) tile.Value(go.AddComponent<CellCollider>());
			}
		for (int i = 1; i <= 7; i++)
		{
			GameObject go = Prefab("Characters/p_" + i.ToString("00"));
			go.AddComponent<Animation>();
			go.AddComponent<AudioSource>();
			PlayerController player = go.AddComponent<PlayerController>();
			FillPlaceholders(player);
			foreach (DynamicMat mat in player.dynamicMats)
				mat.renderer = go.AddComponent<MeshRenderer>();
		}
		GameObject chaser = Prefab("Characters/Chaser");
		chaser.AddComponent<Animation>();
		chaser.AddComponent<AudioSource>();
		FillPlaceholders(chaser.AddComponent<ChaserController>());
		GameObject coins = Prefab("CoinTiles/0_0");
		CoinSetController set = coins.AddComponent<CoinSetController>();
		set.coins = new CoinController[5];
		for (int i = 0; i < set.coins.Length; i++)
		{
			GameObject coin = new GameObject("coin" + i);
			coin.transform.parent = coins.transform;
			coin.transform.localPosition = new Vector3(0f, 1f, -4f + 2f * i);
			coin.AddComponent<MeshRenderer>();
			set.coins[i] = coin.AddComponent<CoinController>();
		}
		foreach (string type in new string[] { "Boost", "Invisible", "Magnet" })
			Prefab("Powerups/" + type);
	}

	// The plainest values for an authored character: a clip per animation slot (added to its Animation), a blank child
	// for each object, transform and effect slot, and one dynamic material.
	static void FillPlaceholders(Component owner)
	{
		Animation anim = owner.GetComponent<Animation>();
		foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object value = f.GetValue(owner);
			if (f.FieldType == typeof(AnimationClip) && value == null)
				f.SetValue(owner, Clip(anim, f.Name));
			else if (f.FieldType == typeof(List<AnimationClip>) && ((List<AnimationClip>)value).Count == 0)
				((List<AnimationClip>)value).Add(Clip(anim, f.Name));
			else if (f.FieldType == typeof(DynamicMat[]) && ((DynamicMat[])value).Length == 0)
				f.SetValue(owner, new DynamicMat[] { new DynamicMat { matNormal = new Material((Shader)null), matInvisible = new Material((Shader)null), matWing = new Material((Shader)null) } });
			else if ((f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType)) && value == null)
			{
				GameObject child = new GameObject(f.Name);
				child.transform.parent = owner.transform;
				f.SetValue(owner, f.FieldType == typeof(GameObject) ? (object)child
					: f.FieldType == typeof(Transform) ? child.transform : child.AddComponent(f.FieldType));
			}
		}
	}

	static AnimationClip Clip(Animation anim, string name)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		anim.AddClip(clip, name);
		return clip;
	}
}
