/*
 * Drives title-scene settings and HUD views by clicks, direct widget writes and raised events.
 * Each test then reads the results back from AudioController's sources, PlayerPrefs, PlayerData,
 * Localization and the views' labels, sliders and sprites. Several checks wait a set number of
 * EngineLoop steps so that tweens, coroutines or reloads can finish before the assertions run.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Options, language, terms of use, audio, and the top bar and main view.
public class MenusSettingsTests : SceneTest
{
	static AudioController Audio { get { return AudioController.GetInstance(); } }

	[Fact]
	public void OptionSlidersSetTheVolumesAndLogoutFollowsTheFacebookLogin()
	{
		Click(MenuBtnType.to_option);
		OptionsViewController options = Find<OptionsViewController>();
		Assert.Equal("v ", options.versionLbl.text);
		options.BGMSlider.value = 0.25f;
		options.SFXSlider.value = 0.5f;
		// The sound slider drives both the effect and the coin sources, while the music slider
		// drives only the music source.
		Assert.Equal(new[] { 0.25f, 0.5f, 0.5f }, new[] { Audio.bgmAudio.volume, Audio.seAudio.volume, Audio.coinAudio.volume });
		// The music volume is stored as a string, so it is compared against the float's own
		// ToString under the current culture.
		Assert.Equal(0.25f.ToString(), PlayerPrefs.GetString("settingsMusicVolume"));
		Assert.Equal(0.5f, PlayerData.settingsSoundVolume);
		// The logout collider follows the Facebook login state: disabled while logged out, enabled
		// after facebook_login, and disabled again once logout is clicked.
		Collider logout = options.logoutBtn.GetComponent<Collider>();
		Assert.False(logout.enabled);
		Click(MenuBtnType.facebook_login);
		Assert.True(logout.enabled);
		options.logoutBtn.SendMessage("OnClick");
		EngineLoop.Step(2);
		Assert.False(logout.enabled);
	}

	[Fact]
	public void LanguageFollowsTheDeviceOrTheChosenOne()
	{
		DevicesLanguageChecking language = Find<DevicesLanguageChecking>();
		Assert.Equal("A new version is out. Please update.", Localization.instance.Get("update_msg"));
		// Adds an empty asset named Korean, so that language has no keys and Get returns the key
		// itself.
		language.localization.languages = new TextAsset[] { language.localization.languages[0], new TextAsset { name = "Korean" } };
		language.updateLanguage("Korean");
		Assert.Equal("update_msg", Localization.instance.Get("update_msg"));
		// Without an argument the device language is used again, and it resolves to English here.
		language.updateLanguage();
		Assert.Equal("English", Localization.instance.currentLanguage);
		Assert.Equal("A new version is out. Please update.", Localization.instance.Get("update_msg"));
	}

	[Fact]
	public void TermsOfUseFollowTheSplashPageByPageUntilAccepted()
	{
		UseOfTermController terms = Find<UseOfTermController>();
		// The confirm button is taken to be go_root's first child.
		GameObject confirm = terms.go_root.transform.GetChild(0).gameObject;
		Find<TitleSplashController>().splashEnded();
		EngineLoop.Step(2);
		Assert.True(terms.go_root.activeSelf);
		Assert.Equal("Terms of use", terms.uiLabel_useOfTermInfo.text);
		// Unticked, the confirm click leaves the page unchanged. Ticked, it moves on to the
		// privacy policy and clears the tick, so the second page needs its own tick before
		// termsRead is set and the root is hidden.
		confirm.SendMessage("OnClick");
		EngineLoop.Step(40);
		Assert.Equal("Terms of use", terms.uiLabel_useOfTermInfo.text);
		terms.uitoggle_request.value = true;
		confirm.SendMessage("OnClick");
		EngineLoop.Step(40);
		Assert.Equal("Privacy policy", terms.uiLabel_useOfTermInfo.text);
		Assert.False(terms.uitoggle_request.value);
		Assert.False(PlayerData.termsRead);
		terms.uitoggle_request.value = true;
		confirm.SendMessage("OnClick");
		EngineLoop.Step(40);
		Assert.True(PlayerData.termsRead);
		Assert.False(terms.go_root.activeSelf);
	}

	[Fact]
	public void TitleMusicPlaysANewThemeSwitchesItAndEffectsPlayById()
	{
		Assert.Equal(TitleScene.TitleMusic, Audio.bgmAudio.clip.name);
		Assert.True(Audio.bgmAudio.isPlaying);
		RoadController.GetInstance().getRoadTheme(TitleScene.Theme).BGM = TitleScene.ThemeMusic;
		// The theme's music is switched only after BGM is assigned and the event is raised; 90
		// steps give the change time to finish.
		RoadController.OnEnteredNewTheme(TitleScene.Theme);
		EngineLoop.Step(90);
		Assert.Equal(TitleScene.ThemeMusic, Audio.bgmAudio.clip.name);
		Assert.True(Audio.bgmAudio.isPlaying);
		// Any button plays btn_generic as a one-shot on the effects source.
		Find<ConfirmViewController>().positiveBtn.SendMessage("OnClick");
		Assert.Equal("btn_generic", Audio.seAudio.lastOneShot.name);
	}

	[Fact]
	public void QuickCoinsRaiseTheirPitchAndTheMusicPitchFollowsTheRunnerAsConfigured()
	{
		CoinController.CoinEvent(CoinController.CoinValue.Yellow, Vector3.zero);
		CoinController.CoinEvent(CoinController.CoinValue.Yellow, Vector3.zero);
		// Two coins back to back leave the coin pitch at 1.1 (checked to four decimals), and after
		// 25 idle steps it has returned to 1.
		Assert.Equal(1.1f, Audio.coinAudio.pitch, 4);
		Assert.Equal("game_coin", Audio.coinAudio.lastOneShot.name);
		EngineLoop.Step(25);
		Assert.Equal(1f, Audio.coinAudio.pitch);
		// With this flag set, the music pitch tracks the runner's speed during play.
		Audio.setPitchContinuously = true;
		RoadController.GetInstance().getRoadTheme(TitleScene.Theme).BGM = TitleScene.ThemeMusic;
		Click(MenuBtnType.to_stage_info, "1");
		Click(MenuBtnType.stage_start, new List<Values.CS_TYPE>());
		EngineLoop.Step(30);
		Assert.Equal(GameController.gameState.playing, GameController.GetCurrentGameState());
		// The runner starts below its start speed, where the pitch goes under 1.
		Assert.InRange(Audio.bgmAudio.pitch, 0.9f, 0.999f);
	}

	[Fact]
	public void TopBarAndMainViewFollowTheAccountData()
	{
		AccountController account = AccountController.GetInstance();
		// A new account starts at level 1.
		Assert.Equal("1", Find<TopBarViewController>().lvLabel.text);
		account.Data.lvl = 3;
		account.Data.exp = 200;
		account.Data.gold = 12345;
		account.Data.gems = 7;
		// 450 gift points is two full gifts of 200 with 50 left over, which gives the "2",
		// "50/200" and 0.25 fill checked below.
		account.Data.gf_pt = 450;
		// Spending a heart saves and reloads the data, which refreshes the menus.
		account.StartCoroutine(account.saveData(-1));
		EngineLoop.Step(35);
		TopBarViewController top = Find<TopBarViewController>();
		// Gold is shown with a thousands separator, and 200 exp at level 3 reads as 50%.
		Assert.Equal(new[] { "3", "50%", "12,345", "7" }, new[] { top.lvLabel.text, top.lvProgLabel.text, top.coinLabel.text, top.gemLabel.text });
		Assert.Equal(0.5f, top.lvProgSlider.value);
		MainViewController main = Find<MainViewController>();
		// After the spend, heart sprite 3 is lit and sprite 4 is dark, and the refill countdown
		// shows 9:59.
		Assert.True(main.energySpr[3].enabled);
		Assert.False(main.energySpr[4].enabled);
		Assert.Equal("9:59", main.energyLabel.text);
		Assert.Equal(new[] { "2", "50/200" }, new[] { main.giftLabel.text, main.giftLabel_points.text });
		Assert.Equal(0.25f, main.giftBar.fillAmount);
		Assert.Equal(account.Data.mailDataList.Count.ToString(), main.messageLabel.text);
	}
}
