/*
 * Exercises MenuController's view stack and its dialogs with real scene views, panels built in
 * code and console commands. Views are opened by clicks, Escape or console calls, and the tests
 * then read ownedViews, the top view and label texts. Popups, confirms, dialogs and the loading
 * screen run as coroutines; Then and local flags show when each one ends. The console selects a
 * property by name and sets its value, and property-bound widgets are expected to follow every
 * change, including widgets created before the property existed.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

// The start, the menus' navigation, popups and dialogs, and the debug console with its property widgets.
public class MenusTests : SceneTest
{
	static MenuController Menu { get { return MenuController.GetInstance(); } }

	/// <summary>
	/// Redirects Console.Out while act runs and restores it in finally, so a failing assertion
	/// inside act cannot leave the writer captured for later tests.
	/// </summary>
	static string Log(Action act)
	{
		StringWriter log = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(log);
		try { act(); } finally { Console.SetOut(old); }
		return log.ToString();
	}

	/// <summary>
	/// Yielding the inner routine makes the outer coroutine wait until it ends, and only then is
	/// done called; the tests read the flags set by done to see when a dialog or the loading screen
	/// has finished.
	/// </summary>
	static IEnumerator Then(IEnumerator routine, Action done)
	{
		yield return routine;
		done();
	}

	// A view's panel as the scene file holds it: a UIViewComponent under the view with an open and a close tween,
	// and a button on it.
	static MenuBtn Panel(Component view, UIViewType type, MenuBtnType button)
	{
		// Built inactive and activated last, so the Unity callbacks of the added components run
		// only once belongsView, both tweens and the button are already in place.
		GameObject panel = new GameObject(type + "Panel");
		panel.SetActive(false);
		panel.transform.parent = view.transform;
		UIViewComponent component = panel.AddComponent<UIViewComponent>();
		component.belongsView.Add(type);
		component.onTweens = new TweenPlayer[] { new TweenPlayer { tween = panel.AddComponent<TweenScale>() } };
		component.offTweens = new TweenPlayer[] { new TweenPlayer { tween = panel.AddComponent<TweenScale>() } };
		GameObject btn = new GameObject(button + "Btn");
		btn.transform.parent = panel.transform;
		btn.AddComponent<MenuBtn>().type = button;
		panel.SetActive(true);
		return btn.GetComponent<MenuBtn>();
	}

	[Fact]
	public void HostEndsThroughTheSignatureChecksQuit()
	{
		// Main returns 0 and the log shows AccountController.Awake calling Application.Quit, with
		// the host stopping before any frame has run.
		string log = Log(() => Assert.Equal(0, Program.Main(new string[] { "5" })));
		Assert.Contains("Application.Quit (called from AccountController.Awake)", log);
		Assert.Contains("host: ended by Application.Quit after 0 frames", log);
	}

	[Fact]
	public void ButtonsOpenAndCloseViewsAndOnlyTheViewInFrontTakesClicks()
	{
		MenuBtn toGems = Panel(Find<MainViewController>(), UIViewType.Title_Main, MenuBtnType.to_gems);
		MenuBtn back = Panel(Find<OptionsViewController>(), UIViewType.Option, MenuBtnType.pop_view);
		// Marked as a back button, so the Escape key below pops the Option view through it.
		back.isBackBtn = true;
		GameObject optionPanel = back.transform.parent.gameObject;
		// The Option panel stays hidden until the Option view is pushed.
		Assert.False(optionPanel.activeSelf);
		Find<TitleSplashController>().splashEnded();
		Click(MenuBtnType.to_option);
		Assert.Equal(new[] { UIViewType.Title_Main, UIViewType.Option }, Menu.ownedViews);
		Assert.True(optionPanel.activeSelf);
		// Ignored because Option is in front; only the top view's buttons act on clicks.
		toGems.SendMessage("OnClick");
		EngineLoop.Step(2);
		Assert.Equal(UIViewType.Option, Menu.GetTopView());
		Input.SetKeyDown(KeyCode.Escape);
		EngineLoop.Step(2);
		Assert.Equal(UIViewType.Title_Main, Menu.GetTopView());
		// Right after Escape the panel is still active while its close tween plays, and 30 steps
		// later it has been deactivated.
		Assert.True(optionPanel.activeSelf);
		EngineLoop.Step(30);
		Assert.False(optionPanel.activeSelf);
		toGems.SendMessage("OnClick");
		EngineLoop.Step(2);
		Assert.Equal(UIViewType.Gem, Menu.GetTopView());

		// A panel with no open tweens gives its drag camera back when it opens.
		GameObject list = new GameObject("ListPanel");
		list.SetActive(false);
		UIViewComponent listPanel = list.AddComponent<UIViewComponent>();
		listPanel.belongsView = new System.Collections.Generic.List<UIViewType> { UIViewType.Mail };
		// With no tweens or objects to wait on, opening the Mail view activates the panel at once.
		listPanel.onTweens = listPanel.offTweens = new TweenPlayer[0];
		listPanel.onObjects = listPanel.offObjects = new GameObject[0];
		UIDraggableCamera drag = new GameObject("drag").AddComponent<UIDraggableCamera>();
		drag.transform.parent = list.transform;
		list.SetActive(true);
		// The drag camera starts disabled and is enabled, with momentum 35, only when its view
		// opens.
		Assert.False(drag.enabled);
		Click(MenuBtnType.to_mail);
		Assert.True(list.activeSelf);
		Assert.True(drag.enabled);
		Assert.Equal(35f, drag.momentumAmount);

		// A float parameter set in the inspector reads the same on a device whose decimal mark is a comma.
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// German culture uses a comma as the decimal mark and a period to group digits, so the 1.5
		// assertion holds only if the inspector string is parsed independently of the current
		// culture.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			GameObject floatBtn = new GameObject("floatBtn");
			floatBtn.SetActive(false);
			MenuBtn speed = floatBtn.AddComponent<MenuBtn>();
			speed.hasParameterFromInspector = true;
			speed.parameterFromInspectorType = MenuBtnPrmType._float;
			speed.parameterFromInspector = "1.5";
			// Activated last, so the inspector string is converted when the button starts.
			floatBtn.SetActive(true);
			Assert.Equal(1.5f, speed.parameter);
		}
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void CoinsReplaceTheGemShopAndTheReturnToTitleEmptiesTheStack()
	{
		Click(MenuBtnType.to_option);
		Click(MenuBtnType.to_gems);
		Click(MenuBtnType.to_coins);
		// Coin takes Gem's place in the stack rather than being pushed above it.
		Assert.Equal(new[] { UIViewType.Title_Main, UIViewType.Title_splash, UIViewType.Option, UIViewType.Coin }, Menu.ownedViews);
		Click(MenuBtnType.to_title_from_game);
		Assert.Empty(Menu.ownedViews);
	}

	[Fact]
	public void PopupsQueueTheirTextsAndPicturePopupsShowTheirPicture()
	{
		PopupViewController popup = Find<PopupViewController>();
		// The second popup waits behind the first; each pop_view shows the next text, and the
		// Popup view leaves the stack only after the last one.
		Menu.ShowPopUp("first", "ONE");
		Menu.ShowPopUp("second", "TWO");
		EngineLoop.Step(2);
		Assert.Equal("first", popup.textLabel.text);
		Click(MenuBtnType.pop_view);
		Assert.Equal(new[] { "second", "TWO" }, new[] { popup.textLabel.text, popup.titleLabel.text });
		Assert.Equal(UIViewType.Popup, Menu.GetTopView());
		Click(MenuBtnType.pop_view);
		Assert.False(Menu.ContainsView(UIViewType.Popup));
		Menu.ShowPicturePopup("unlocked", "icon_gem", "NEW");
		EngineLoop.Step(2);
		PicturePopupViewController picture = Find<PicturePopupViewController>();
		// Arguments map as text, then sprite name, then title.
		Assert.Equal(new[] { "unlocked", "NEW", "icon_gem" }, new[] { picture.textLabel.text, picture.titleLabel.text, picture.pictureSpr.spriteName });
		Assert.Equal(UIViewType.Picture_popup, Menu.GetTopView());

		// Two popups asked for while the account reloads are shown once each, in turn.
		Click(MenuBtnType.pop_view);
		AccountController account = AccountController.GetInstance();
		// reloadData clears DataLoaded at once, so both popups below are requested in the middle
		// of a reload.
		account.StartCoroutine(account.reloadData());
		Assert.False(account.DataLoaded);
		Menu.ShowPopUp("third", "THREE");
		Menu.ShowPopUp("fourth", "FOUR");
		// Waits at most 30 steps for the reload to finish.
		for (int i = 0; i < 30 && !account.DataLoaded; i++) EngineLoop.Step(1);
		EngineLoop.Step(2);
		// Only one Popup view is stacked even though two popups were queued.
		Assert.Single(Menu.ownedViews, v => v == UIViewType.Popup);
		Assert.Equal("third", popup.textLabel.text);
		Click(MenuBtnType.pop_view);
		Assert.Equal("fourth", popup.textLabel.text);
		Click(MenuBtnType.pop_view);
		Assert.False(Menu.ContainsView(UIViewType.Popup));
	}

	[Fact]
	public void ConfirmDialogsShowTheirTextsAndReturnTheAnswer()
	{
		ConfirmViewController confirm = Find<ConfirmViewController>();
		bool allowed = false;
		// The last argument is a condition that is read when the positive button is pressed; the
		// title and button labels come back in upper case.
		Menu.StartCoroutine(Menu.ShowConfirmDialog("Buy it?", "yes", "no", "shop", UIViewType.Confirm, () => allowed));
		EngineLoop.Step(2);
		Assert.Equal(new[] { "Buy it?", "SHOP", "YES", "NO" }, new[] { confirm.textLabel.text, confirm.titleLabel.text, confirm.positiveLabel.text, confirm.negativeLabel.text });
		// While the condition is false, the press leaves the dialog open.
		confirm.positiveBtn.SendMessage("OnClick");
		EngineLoop.Step(2);
		Assert.True(Menu.ContainsView(UIViewType.Confirm));
		allowed = true;
		confirm.positiveBtn.SendMessage("OnClick");
		EngineLoop.Step(2);
		Assert.False(Menu.ContainsView(UIViewType.Confirm));
		Assert.True(Menu.confirmResponse);
		// This overload takes no title or condition, and its positive button still carries
		// confirm_positive.
		Menu.StartCoroutine(Menu.ShowConfirmDialog("Quit?", "yes", "no"));
		EngineLoop.Step(2);
		Assert.Equal(MenuBtnType.confirm_positive, confirm.positiveBtn.type);
		// The negative answer closes the dialog and sets confirmResponse to false.
		Click(MenuBtnType.confirm_negative);
		Assert.False(Menu.ContainsView(UIViewType.Confirm));
		Assert.False(Menu.confirmResponse);
	}

	[Fact]
	public void DialogsEndOnTheirButtonAndLoadingOnItsAnimation()
	{
		bool dialogDone = false, loadingDone = false;
		// Arguments map as text, button label, then title.
		Menu.StartCoroutine(Then(Menu.ShowDialog("Not Enough Coins", "OK", "SHOP"), () => dialogDone = true));
		EngineLoop.Step(2);
		DialogViewController dialog = Find<DialogViewController>();
		Assert.Equal(new[] { "Not Enough Coins", "SHOP", "OK" }, new[] { dialog.textLabel.text, dialog.titleLabel.text, dialog.btnLabel.text });
		Click(MenuBtnType.confirm_dialog);
		Assert.True(dialogDone);
		Assert.False(Menu.ContainsView(UIViewType.Dialog));
		// The loading screen ends only when its animation reports that it has finished, not after
		// a number of steps.
		Menu.StartCoroutine(Then(Menu.ShowLoading(), () => loadingDone = true));
		EngineLoop.Step(5);
		Assert.Equal(UIViewType.Loading, Menu.GetTopView());
		Assert.False(loadingDone);
		Find<LoadingViewController>().finishedLoadingAnimation();
		EngineLoop.Step(2);
		Assert.True(loadingDone);
	}

	[Fact]
	public void DebugConsoleSetsPropertiesThatLabelsFollowAndOpensViews()
	{
		// c_prop selects a property by name and c_val sets its value; a label created afterwards
		// reads 3 after one step.
		Menu.c_prop("lvl");
		Menu.c_val(3);
		UIPropertyLabel label = new GameObject("lvl").AddComponent<UIPropertyLabel>();
		label.parameters.Add(UIPropertyType.lvl);
		EngineLoop.Step(1);
		Assert.Equal("3", label.GetComponent<UILabel>().text);
		// No step is run before the check, so the label follows a change at once.
		Menu.c_val(4);
		Assert.Equal("4", label.GetComponent<UILabel>().text);
		// Views are named by their UIViewType name as a string.
		Menu.c_addView("Option");
		EngineLoop.Step(1);
		Assert.Equal(UIViewType.Option, Menu.GetTopView());
		Menu.c_removeView("Option");
		EngineLoop.Step(1);
		Assert.False(Menu.ContainsView(UIViewType.Option));
	}

	[Fact]
	public void ConsoleIgnoresUnknownNamesAndWidgetsFollowTheirKindOfProperty()
	{
		// Widgets that start before their properties are set follow them once set.
		GameObject early = new GameObject("early");
		early.AddComponent<UISprite>();
		early.AddComponent<UIPropertySprite>().property = UIPropertyType.charSprite;
		UIPropertySilder earlySlider = early.AddComponent<UIPropertySilder>();
		earlySlider.valueProperty = UIPropertyType.exp;
		earlySlider.divisorProperty = UIPropertyType.expNeeded;
		EngineLoop.Step(1);
		// "level" is not a property name, so no value is set and lvl stays null.
		Menu.c_prop("level");
		Menu.c_val(3);
		Assert.Null(Menu.GetProperty(UIPropertyType.lvl));
		// Adding a view already on the stack only logs a message.
		Assert.Contains("view already owned", Log(() => Menu.c_addView("Title_Main")));
		Menu.c_prop("loggedIn");
		Menu.c_val(false);
		Menu.c_prop("exp");
		Menu.c_val(30f);
		Menu.c_prop("expNeeded");
		Menu.c_val(120f);
		Menu.c_prop("charSprite");
		Menu.c_val("char_01");
		GameObject widgets = new GameObject("widgets");
		widgets.SetActive(false);
		UIEnable enable = new GameObject("login").AddComponent<UIEnable>();
		enable.transform.parent = widgets.transform;
		enable.property = UIPropertyType.loggedIn;
		// Reversed, the object is shown while loggedIn is false and hidden once it becomes true.
		enable.reverse = true;
		// The slider shows exp divided by expNeeded: 30 / 120 = 0.25, then 60 / 120 = 0.5.
		UIPropertySilder slider = widgets.AddComponent<UIPropertySilder>();
		slider.valueProperty = UIPropertyType.exp;
		slider.divisorProperty = UIPropertyType.expNeeded;
		widgets.AddComponent<UISprite>();
		widgets.AddComponent<UIPropertySprite>().property = UIPropertyType.charSprite;
		UIPropertyLabel label = widgets.AddComponent<UIPropertyLabel>();
		label.parameters.AddRange(new[] { UIPropertyType.exp, UIPropertyType.expNeeded });
		// The single F1 format applies only to the first parameter, so exp reads 30.0 while
		// expNeeded keeps its plain 120.
		label.formats.Add("F1");
		label.formatEntireText = true;
		label.text = "{0} / {1}";
		widgets.SetActive(true);
		EngineLoop.Step(1);
		Assert.True(enable.gameObject.activeSelf);
		Assert.Equal(0.25f, widgets.GetComponent<UISlider>().value);
		Assert.Equal("30.0 / 120", widgets.GetComponent<UILabel>().text);
		Menu.c_prop("loggedIn");
		Menu.c_val(true);
		Menu.c_prop("exp");
		Menu.c_val(60f);
		Menu.c_prop("charSprite");
		Menu.c_val("char_02");
		Assert.False(enable.gameObject.activeSelf);
		Assert.Equal(0.5f, widgets.GetComponent<UISlider>().value);
		Assert.Equal("char_02", widgets.GetComponent<UISprite>().spriteName);
		// The widgets that started before their properties were set follow the same later changes.
		Assert.Equal(0.5f, early.GetComponent<UISlider>().value);
		Assert.Equal("char_02", early.GetComponent<UISprite>().spriteName);
	}
}
