using System;
using System.Collections.Generic;
using UnityEngine;

// The menus' part of the title scene: localization, language and audio.
public static partial class TitleScene
{
	static void AuthorMenus(Dictionary<Type, Component> made)
	{
		Localization localization = Made<Localization>(made);
		if (Made<DevicesLanguageChecking>(made) != null)
			Made<DevicesLanguageChecking>(made).localization = localization;
		if (localization != null)
			localization.languages = new TextAsset[] { Resources.Load("Localization/English", typeof(TextAsset)) as TextAsset };
		if (Made<AudioController>(made) != null)
		{
			AudioContainer audio = Made<AudioController>(made).gameObject.AddComponent<AudioContainer>();
			foreach (string id in new string[] { "generic", "ui_upgrade", "game_boost", "game_magnet", "game_resurrect", "game_coin",
				"roar", "game_slide", "game_fall_hole", "game_jump", "game_hit_obstacle", "game_tripping", "game_be_caught",
				"game_shield", "penguin_yeah", "ui_countdown", "btn_generic" })
				audio.list_sfxList.Add(new SFXSet { ID = id, audioClip = new AudioClip { name = id } });
		}
	}
}
