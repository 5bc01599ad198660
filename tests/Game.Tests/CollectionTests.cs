/*
 * Tests that drive the title-scene menu from end to end. Each test writes account values through
 * Data (gold, gems, player level, and item levels in arrays such as e, p and c), then opens views
 * with Click and finds them with Find. It then checks their labels, the account data, the
 * activated item ids and the top view type. Values are written before the view opens so that it
 * renders with them. Clicks and presses that change the account go through Do or PressAndSettle,
 * so the reload is over before the next click and before the assertions read anything.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Characters, equipment, skills, components and the draws, each started from its button in the title scene.
public class CollectionTests : SceneTest
{
	/// <summary>
	/// Account values that the tests write before a click and read back after it to see what a
	/// purchase, level-up or draw changed.
	/// </summary>
	static RAD Data { get { return KakaoController.Instance.R_data; } }
	/// <summary>
	/// Fetched again on each use, so every assertion sees the activated ids as they stand after the
	/// latest click.
	/// </summary>
	static List<string> Items { get { return GameController.GetInstance().getActivatedItems(); } }

	// A click once the account is not reloading (the game ignores it then), and the frames its save takes.
	static void Do(MenuBtnType type, object parameter = null)
	{
		Settle();
		Click(type, parameter);
		Settle();
	}

	/// <summary>
	/// Does the same settling as Do, but for a button component pressed directly rather than a menu
	/// type sent through Click.
	/// </summary>
	static void PressAndSettle(Component button)
	{
		Settle();
		Press(button);
		Settle();
	}

	/// <summary>
	/// Steps three frames, then up to 30 single frames until DataLoaded is true, so it returns
	/// after at most 33 frames even if loading never finishes.
	/// </summary>
	static void Settle()
	{
		EngineLoop.Step(3);
		for (int i = 0; i < 30 && !AccountController.GetInstance().DataLoaded; i++) EngineLoop.Step(1);
	}

	static UIViewType Top { get { return MenuController.GetInstance().GetTopView(); } }

	[Fact]
	public void CharactersPageUnlockLevelAndSelect()
	{
		// Level 15 passes the player-level gate on character 2 that
		// CharacterGatesLockTheCoinPriceOnly shows at level 14.
		Data.gold = 100000;
		Data.lvl = 15;
		Click(MenuBtnType.to_character);
		Click(MenuBtnType.select_next_char);
		CharacterViewController view = Find<CharacterViewController>();
		Assert.Equal(new[] { "Character 2", "1", "ui_rarity_Icon_B", "3% more coins" },
			new[] { view.nameLabel.text, view.lvLabel.text, view.gradeSpr.spriteName, view.skillLabel.text });
		Assert.Equal(Values.CharMultiple(2, 1).ToString(), view.multipleLabel.text);
		RenderCharacterController render = Find<RenderCharacterController>();
		// Entry 1 (zero-based) belongs to the second character, so the render camera has moved to
		// that character's point.
		Assert.Equal(render.entries[1].camPt.position, render.renderCamera.transform.position);

		// The coin price takes 35000 of the 100000, and the bought character becomes the selected
		// one.
		PressAndSettle(view.price1Btn);
		Assert.Equal("p_02_01", Data.charID);
		Assert.Equal(65000, Data.gold);
		Assert.Equal(2, AccountController.GetInstance().PublicData.getCharNum());
		Assert.Contains("p_02_01", Items);

		// These three steps level character 2, unlock its component and level that component;
		// together they cost 17500, so 65000 - 17000 - 500 = 47500 is left.
		Do(MenuBtnType.lv_char, 2);
		Do(MenuBtnType.unlock_char_comp, 2);
		Do(MenuBtnType.lv_char_comp, 2);
		Assert.Equal("2", view.lvLabel.text);
		Assert.Equal(65000 - 17000 - 500, Data.gold);
		// After the level-up both activated ids end in 02, and the owned ids match them.
		Assert.Equal(new[] { "p_02_02", "ps_02_02" }, Items.FindAll(id => id.StartsWith("p")));
		Assert.Equal(new[] { "p_02_02", "ps_02_02" }, AccountController.GetInstance().getOwnedIds(true).FindAll(id => id.StartsWith("p")));

		// Going back to character 1 and pressing select makes p_01_01 active again and the only
		// activated p id.
		Click(MenuBtnType.select_prev_char);
		PressAndSettle(view.selectBtn);
		Assert.Equal("p_01_01", Data.charID);
		Assert.Equal("SELECTED", view.selectBtnLabel.text);
		Assert.Equal(new[] { "p_01_01" }, Items.FindAll(id => id.StartsWith("p")));
	}

	[Fact]
	public void EquipmentListDetailUpgradeAndEquip()
	{
		Data.gold = 10000;
		// Equipment 1 is owned at level 1, while equipment 2 is not set and counts as locked in
		// the info check below.
		Data.e[1] = 1;
		Click(MenuBtnType.to_equ);
		EquipmentItemViewController row = Find<EquipmentsViewController>().grid.transform.GetChild(0).GetComponent<EquipmentItemViewController>();
		Assert.Equal(new[] { "EXP Gear", "Lv 1", "5% more EXP" }, new[] { row.nameLabel.text, row.lvDescLabel.text, row.descLabel.text });

		// A locked equipment's info hides the price, which an upgradable one shows again.
		Click(MenuBtnType.to_equ_info, 2);
		EquipmentInfoViewController info = Find<EquipmentInfoViewController>();
		Assert.False(info.priceObj.activeSelf);
		Click(MenuBtnType.pop_view);
		Click(MenuBtnType.to_equ_info, 1);
		Assert.True(info.priceObj.activeSelf);
		Assert.Equal("400", info.priceLabel.text);
		// The level-up costs the 400 shown on the label, so 10000 becomes 9600.
		PressAndSettle(info.lvBtn);
		Assert.Equal("2", info.lvLabel.text);
		Assert.Equal(9600, Data.gold);

		Click(MenuBtnType.pop_view);
		// Equipping the level-2 id also activates the pair id that goes with the current
		// character.
		PressAndSettle(row.selectBtn);
		Assert.Equal("e_01_02", Data.equID);
		Assert.Equal(1, AccountController.GetInstance().PublicData.getEquNum());
		// Equipment 1 pairs with a grade C character, as the starting one is.
		Assert.Equal(new[] { "e_01_02", Values.EquPairID(1) }, Items.FindAll(id => id.StartsWith("e_")));
		Assert.True(row.selectSpr.enabled);

		// A second press on the same row unequips it: equID becomes empty and no e_ id stays
		// active.
		PressAndSettle(row.selectBtn);
		Assert.Equal(string.Empty, Data.equID);
		Assert.Equal(0, AccountController.GetInstance().PublicData.getEquNum());
		Assert.DoesNotContain(Items, id => id.StartsWith("e_"));
	}

	[Fact]
	public void SkillUnlocksAtEquipmentLevelTenAndLevelsUp()
	{
		Data.gold = 10000;
		// Level 9 plus the level-up below reaches 10, which unlocks skill 201 at level 1 and opens
		// a popup that is closed next.
		Data.e[1] = 9;
		Do(MenuBtnType.lv_equ, 1);
		Assert.Contains("s_201_01", Items);
		Assert.Equal(UIViewType.Popup, Top);

		Click(MenuBtnType.pop_view);
		Click(MenuBtnType.to_skill);
		// The num assertion checks that the eighth row of the grid is skill 201.
		SkillItemViewController row = Find<SkillsViewController>().grid.transform.GetChild(7).GetComponent<SkillItemViewController>();
		Assert.Equal(201, row.num);
		Assert.Equal("Lv.1", row.lvDescLabel.text);
		Assert.Equal(new[] { Strings.SpriteNames.Skill(201), "ui_rarity_Icon_C" }, new[] { row.iconSpr.spriteName, row.gradeSpr.spriteName });

		Click(MenuBtnType.to_skill_info, 201);
		SkillInfoViewController info = Find<SkillInfoViewController>();
		int price = PriceController.SkillUpgrade(201, 2).gold;
		Assert.Equal(price.ToString(), info.priceLabel.text);
		PressAndSettle(info.lvBtn);
		Assert.Equal("2", info.lvLabel.text);
		// The expected gold subtracts 2000 for the equipment level-up at the start and the
		// looked-up price of skill level 2.
		Assert.Equal(10000 - 2000 - price, Data.gold);
		Assert.Equal(new[] { "s_201_02" }, Items.FindAll(id => id.StartsWith("s_")));
	}

	[Fact]
	public void ComponentsLevelToEightUnlockSelectAndCollectionInfo()
	{
		Data.gold = 10000;
		// Component 1 starts at level 7, so the list counts 1 of 22 and the info view shows the
		// next price, 2100.
		Data.c[1] = 7;
		Click(MenuBtnType.to_components);
		ComponentsViewController list = Find<ComponentsViewController>();
		Assert.Equal("1/22", list.countLabel.text);
		Click(MenuBtnType.to_comp_info, 1);
		ComponentInfoViewController info = Find<ComponentInfoViewController>();
		Assert.Equal(new[] { "7", "2100" }, new[] { info.lvLabel.text, info.priceLabel.text });

		// Level 8 is the top: 10000 - 2100 = 7900 is left, MAX LV is shown, and c_12_01 is also
		// owned and announced by a popup.
		PressAndSettle(info.lvBtn);
		Assert.Equal(new[] { "c_01_08", "c_12_01" }, AccountController.GetInstance().getAllOwnedComps());
		Assert.Equal(7900, Data.gold);
		Assert.Equal(UIViewType.Popup, Top);
		Assert.Equal("MAX LV", info.unavailLabel.text);

		Do(MenuBtnType.select_comp, 1);
		Assert.Equal("c_01_08", Data.compID);
		Assert.Equal(new[] { "c_01_08" }, Items.FindAll(id => id.StartsWith("c_")));

		MenuController.GetInstance().PopAllViews();
		Click(MenuBtnType.to_collection);
		// Presses the fifth entry of the collection grid, which opens its info view.
		PressAndSettle(Find<CollectionsViewController>().grid.transform.GetChild(4));
		Assert.Equal(UIViewType.Collection_info, Top);
		CollectionInfoController collection = Find<CollectionInfoController>();
		Assert.Equal(new[] { "Increases Coins Score", "ui_rarity_Icon_B" }, new[] { collection.descLabel.text, collection.rankSpr.spriteName });

		// Once the views are gone (as on a scene reload), a level up or the components view no longer reaches them.
		string count = list.countLabel.text;
		Object.DestroyImmediate(info.gameObject);
		Object.DestroyImmediate(list.gameObject);
		// Passes if no handler is left, or if none of those left targets the destroyed info view,
		// so a later level-up cannot call into it.
		Assert.True(ComponentsController.OnCompLvlUp == null || System.Array.TrueForAll(ComponentsController.OnCompLvlUp.GetInvocationList(), d => d.Target != (object)info));
		MenuController.GetInstance().PopAllViews();
		Data.c[2] = 1;
		Click(MenuBtnType.to_components);
		Assert.Equal(count, list.countLabel.text);
	}

	[Fact]
	public void DrawsBoosterSpinsComponentAndEquipmentWithTheirResults()
	{
		Data.gold = 20000;
		Data.gems = 10;
		Click(MenuBtnType.draw_booster);
		Do(MenuBtnType.start_draw_booster, 0);
		SpinObjectsAnimation spinner = Find<DrawBoosterViewController>().spinAnimation;
		Assert.Equal(SpinObjectsAnimation.State.Spinning, spinner.state);
		// Sixty frames let the spinner stop on the drawn booster's object and bring up the result
		// view.
		EngineLoop.Step(60);
		string booster = DrawBoosterController.GetInstance().getCurrentBoosters()[0];
		Assert.True(spinner.objects[Values.SpinIndex(booster)].activeSelf);
		Assert.Equal(SpinObjectsAnimation.State.Stopped, spinner.state);
		Assert.Equal(UIViewType.Draw_booster_result, Top);
		// The booster draw used here costs 1200 coins: 20000 becomes 18800.
		Assert.Equal(18800, Data.gold);
		DrawBoosterViewController boosterView = Find<DrawBoosterViewController>();
		Assert.True(boosterView.rbSpr1.enabled);
		Assert.Equal(Strings.SpriteNames.Booster(booster), boosterView.rbSpr1.spriteName);

		MenuController.GetInstance().PopAllViews();
		Click(MenuBtnType.to_draw_comp);
		DrawComponentsViewController drawComp = Find<DrawComponentsViewController>();
		PressAndSettle(drawComp.nrmBtn);
		Assert.Equal(9, Data.gems);
		// The normal component draw takes one gem, 10 becoming 9. Its result is either one owned
		// component or 500 coins added.
		Assert.True(AccountController.GetInstance().getAllOwnedComps().Count == 1 || Data.gold == 18800 + 500);

		// 15000 is exactly the normal equipment draw price, as the gold falling to 0 shows;
		// DrawsRefuseWithoutTheirPrice is refused at 14999.
		Data.gold = 15000;
		MenuController.GetInstance().PopAllViews();
		Click(MenuBtnType.to_draw_equ);
		PressAndSettle(Find<DrawEquipmentsViewController>().nrmBtn);
		Assert.Equal(0, Data.gold);
		string drawn = AccountController.GetInstance().getAllOwnedEqus()[0];
		Assert.Equal(UIViewType.Draw_equ_result, Top);
		Assert.Equal("You have unlocked " + Strings.EquName(drawn) + "!", Find<DrawEquipmentsResultViewController>().message.text);

		// Once the component draw view is gone (as on a scene reload), the view events no longer reach its
		// destroyed buttons, and go on to the listeners after it.
		Object.DestroyImmediate(drawComp.gameObject);
		List<UIViewType> added = new List<UIViewType>();
		MenuController.OnViewAdded += added.Add;
		MenuController.GetInstance().PopAllViews();
		Click(MenuBtnType.to_draw_comp);
		// Popping views adds none, so the only view recorded is the reopened Draw_comp, reported
		// once.
		Assert.Equal(new[] { UIViewType.Draw_comp }, added);
	}

	[Fact]
	public void CharacterGatesLockTheCoinPriceOnly()
	{
		Data.gems = 30;
		Data.gold = 1000000;
		// Level 14 is one short of character 2's gate. Character 3 has no such gate, since its
		// coin price shows, and character 7 needs all stages cleared.
		Data.lvl = 14;
		Data.eng_snt = 50;
		Click(MenuBtnType.to_character);
		CharacterViewController view = Find<CharacterViewController>();
		Click(MenuBtnType.select_next_char);
		Assert.Equal("REACH PLAYER LEVEL 15", view.lockedLabel.text);
		Assert.False(view.price1Btn.gameObject.activeInHierarchy);
		Click(MenuBtnType.select_next_char);
		Assert.True(view.price1Btn.gameObject.activeInHierarchy);
		Assert.False(view.lockedGrp.activeSelf);
		for (int i = 0; i < 4; i++) Click(MenuBtnType.select_next_char);
		Assert.Equal("COMPLETE ALL STAGES", view.lockedLabel.text);
		// With the next button's collider off, no further character can be reached from character
		// 7.
		Assert.False(view.nextBtn.GetComponent<Collider>().enabled);

		// Buying now with gems passes the gate.
		for (int i = 0; i < 5; i++) Click(MenuBtnType.select_prev_char);
		// Five steps back from character 7 reach character 2, which is bought with gems (30
		// becomes 0) while gold is untouched.
		PressAndSettle(view.price2Btn);
		Assert.Equal("p_02_01", Data.charID);
		Assert.Equal(0, Data.gems);
		Assert.Equal(1000000, Data.gold);

		// Level 10 is the cap: no price is looked up or paid past it.
		Data.p[2] = 10;
		Do(MenuBtnType.lv_char, 2);
		Assert.Equal(10, Data.p[2]);
		Assert.Equal(1000000, Data.gold);
	}

	[Fact]
	public void EquipmentPairsFollowTheSelectedCharacter()
	{
		// Equipment 3 and character 4 are owned at level 1, so both can be selected below.
		Data.e[3] = 1;
		Data.p[4] = 1;
		Do(MenuBtnType.select_equ, 3);
		Assert.Equal(new[] { "e_03_01" }, Items.FindAll(id => id.StartsWith("e_")));
		Do(MenuBtnType.select_char, 4);
		// The pair id of equipment 3 is active only while character 4 is selected; going back to
		// character 1 drops it.
		Assert.Equal(new[] { "e_03_01", Values.EquPairID(3) }, Items.FindAll(id => id.StartsWith("e_")));
		Do(MenuBtnType.select_char, 1);
		Assert.Equal(new[] { "e_03_01" }, Items.FindAll(id => id.StartsWith("e_")));
	}

	[Fact]
	public void EquipmentDrawRefundsMaxedAndLevelsOwned()
	{
		// With all eight at level 10, the premium coin draw takes the whole 50000 and pays back
		// only the refund, so gold ends equal to the refund.
		for (int i = 1; i <= 8; i++) Data.e[i] = 10;
		Data.gold = 50000;
		Data.gems = 25;
		Do(MenuBtnType.start_draw_equ, "premium_gold");
		int refund = Values.DrawEquipmentRefundCoins(Values.DrawEquipmentType.Premium);
		Assert.Equal(refund, Data.gold);
		Assert.Equal("You have drawn " + refund + " coins.", Find<DrawEquipmentsResultViewController>().message.text);

		for (int i = 1; i <= 8; i++) Data.e[i] = 1;
		MenuController.GetInstance().PopAllViews();
		// At level 1 the gem draw spends all 25 gems and raises exactly one owned equipment to
		// level 02 instead of refunding, so gold stays at the refund.
		Do(MenuBtnType.start_draw_equ, "premium_gem");
		Assert.Equal(0, Data.gems);
		Assert.Equal(refund, Data.gold);
		Assert.Single(AccountController.GetInstance().getAllOwnedEqus(), id => id.EndsWith("_02"));
		Assert.True(DrawEquipmentsController.GetInstance().DrawnLvUp);
	}

	[Fact]
	public void DrawsRefuseWithoutTheirPrice()
	{
		Data.gems = 19;
		// With 19 gems the premium component draw is refused: nothing is spent or drawn, and a
		// popup is shown.
		Do(MenuBtnType.start_draw_comp, "premium");
		Assert.Equal(19, Data.gems);
		Assert.Empty(AccountController.GetInstance().getAllOwnedComps());
		Assert.Equal(UIViewType.Popup, Top);

		Data.gold = 14999;
		// 14999 is one coin under the normal equipment price, so nothing is spent or drawn.
		Do(MenuBtnType.start_draw_equ, "normal");
		Assert.Equal(14999, Data.gold);
		Assert.Empty(AccountController.GetInstance().getAllOwnedEqus());

		// The heart draw takes a heart; the first one is free while a free draw is owed.
		Click(MenuBtnType.draw_booster);
		Data.hearts = 5;
		Data.fr_rb = 1;
		// With fr_rb at 1 the first heart draw leaves the 5 hearts; the second one takes a heart,
		// 5 becoming 4.
		Do(MenuBtnType.start_draw_booster, 1);
		Assert.Equal(5, Data.hearts);
		Do(MenuBtnType.start_draw_booster, 1);
		Assert.Equal(4, Data.hearts);
	}
}
