using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// The run's part of the title scene: the road theme and the placeholder prefabs the run instantiates.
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
			road.roadThemes = new RoadTheme[] { theme };
			// Enough straights in the pool for a fork's two branches.
			road._config.poolInstanceCount_I = 24;
		}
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
		foreach (string type in new string[] { "Boost", "Magnet" })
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
