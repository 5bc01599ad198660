using System;
using System.Collections.Generic;
using UnityEngine;

// The menus' part of the title scene: localization, language, audio, the view stack the title starts with, the
// terms of use, the options' wiring and the popup panels.
public static partial class TitleScene
{
	public const string TitleMusic = "bgm_title";
	// The music of the road theme (RoadTheme.BGM of the theme AuthorRun makes).
	public const string ThemeMusic = "bgm_" + Theme;

	static void AuthorMenus(Dictionary<Type, Component> made)
	{
		Localization localization = Made<Localization>(made);
		if (Made<DevicesLanguageChecking>(made) != null)
			Made<DevicesLanguageChecking>(made).localization = localization;
		if (localization != null)
			localization.languages = new TextAsset[] { Resources.Load("Localization/English", typeof(TextAsset)) as TextAsset };
		if (Made<AudioController>(made) != null)
		{
			AudioController audioController = Made<AudioController>(made);
			AudioContainer audio = audioController.gameObject.AddComponent<AudioContainer>();
			foreach (string id in new string[] { "generic", "ui_upgrade", "game_boost", "game_magnet", "game_resurrect", "game_coin",
				"roar", "game_slide", "game_fall_hole", "game_jump", "game_hit_obstacle", "game_tripping", "game_be_caught",
				"game_shield", "penguin_yeah", "ui_countdown", "btn_generic" })
				audio.list_sfxList.Add(new SFXSet { ID = id, audioClip = new AudioClip { name = id } });
			foreach (string id in new string[] { TitleMusic, ThemeMusic })
				audio.list_musicList.Add(new SFXSet { ID = id, audioClip = new AudioClip { name = id, length = 60f } });
			audioController.titleMusic = TitleMusic;
		}
		// The title starts with the main menu under the splash; a timed tween ends the splash (splashEnded), as its animation does.
		if (Made<MenuController>(made) != null)
			Made<MenuController>(made).ownedViews = new List<UIViewType> { UIViewType.Title_Main, UIViewType.Title_splash };
		if (Made<TitleSplashController>(made) != null)
		{
			TweenAlpha splash = Made<TitleSplashController>(made).gameObject.AddComponent<TweenAlpha>();
			splash.duration = 2f;
			splash.onFinished.Add(new EventDelegate(Made<TitleSplashController>(made).splashEnded));
		}
		AuthorUseOfTerm(made);
		OptionsViewController options = Made<OptionsViewController>(made);
		if (options != null)
		{
			options.BGMSlider.onChange.Add(new EventDelegate(options.OnBGMSliderChange));
			options.SFXSlider.onChange.Add(new EventDelegate(options.OnSFXSliderChange));
			options.logoutBtn.AddComponent<MenuBtn>().type = MenuBtnType.facebook_logout;
		}
		// The popups' panels: their closing moves MenuController's popup queue on.
		ChildPanel(Made<PopupViewController>(made), UIViewType.Popup);
		ChildPanel(Made<LvlPopupViewController>(made), UIViewType.Lvl_popup);
	}

	// Two pages, each accepted with its toggle and a confirm button; the page tween's end moves to the next page.
	static void AuthorUseOfTerm(Dictionary<Type, Component> made)
	{
		UseOfTermController terms = Made<UseOfTermController>(made);
		if (terms == null) return;
		terms.list_useOfTermClass.Add(new UseOfTermClass { info = "Terms of use", request = "I agree to the terms of use." });
		terms.list_useOfTermClass.Add(new UseOfTermClass { info = "Privacy policy", request = "I agree to the privacy policy." });
		terms.ts_bg.onFinished.Add(new EventDelegate(terms.tweenFinish));
		GameObject confirm = new GameObject("confirmBtn");
		confirm.transform.parent = terms.go_root.transform;
		confirm.AddComponent<BoxCollider>();
		UseOfTermBtn btn = confirm.AddComponent<UseOfTermBtn>();
		btn.btnType = UseOfTermBtnType.Confirm;
		btn.useOfTermController = terms;
		terms.go_root.SetActive(false);
		if (Made<TitleController>(made) != null)
			Made<TitleController>(made).useOfTerm = terms;
	}

	static void ChildPanel(Component view, UIViewType type)
	{
		if (view == null) return;
		GameObject panel = new GameObject("panel");
		panel.transform.parent = view.transform;
		Panel(panel, type);
	}
}
