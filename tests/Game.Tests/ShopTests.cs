/*
 * Drives the title scene's shop through SceneTest's Click, Press and Find and through stepped
 * EngineLoop frames, then checks the account's RAD data, view labels and the RAD file on disk.
 * Hearts regenerate as stepped seconds pass, gems buy hearts and coins, and Muneris VirtualStore
 * packages add gems only once TestPayNextPurchase marks a purchase as paid. PriceController
 * supplies the costs from its table, and its Buyable check and Buy coroutine take and save them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Muneris.VirtualStore;
using UnityEngine;
using Xunit;

// Hearts, coins, gem packs and prices, from the shop's buttons and views in the title scene.
public class ShopTests : SceneTest
{
	/// <summary>
	/// Fetched from the singleton on every access rather than cached, so it follows whichever
	/// account object is current, as after Reopen.
	/// </summary>
	static RAD Data { get { return AccountController.GetInstance().Data; } }
	static MenuController Menu { get { return MenuController.GetInstance(); } }

	// What the game last wrote to its RAD file.
	static RAD Saved() { return ESXMLSerializer.Deserialize<RAD>(AccountController.GetInstance()._config.radFileName); }

	// Time passing in one-second frames, so that minutes pass quickly.
	static void Seconds(int seconds)
	{
		// Kept so that finally can restore it; without this, a throwing Step would leave later
		// code running with one-second frames.
		float frame = EngineLoop.FixedDeltaTime;
		EngineLoop.FixedDeltaTime = 1f;
		// Step(n) runs n frames, and each frame now counts as one second of fixed time, so
		// Seconds(600) passes ten minutes in 600 frames.
		try { EngineLoop.Step(seconds); }
		finally { EngineLoop.FixedDeltaTime = frame; }
	}

	/// <summary>
	/// Returns the first live object of type T that matches, or null when none does. It lets a
	/// caller pick one of several buttons of the same type, for example by index.
	/// </summary>
	static T Button<T>(Predicate<T> which) where T : UnityEngine.Object
	{
		return Array.Find(UnityEngine.Object.FindObjectsOfType<T>(), which);
	}

	// The game closed and started again on this device: its save files stay, all else starts afresh as in SceneTest.
	[Fact]
	public void SpentHeartComesBackAfter600SecondsWithTheViewsFollowing()
	{
		Click(MenuBtnType.to_energy);
		EnergyViewController energy = Find<EnergyViewController>();
		// Spends one of the five hearts the asserts start from, which starts the 600-second
		// countdown for that heart.
		AccountController.GetInstance().useHeart(1);
		Seconds(1);
		Assert.Equal(4, Data.hearts);
		Assert.False(energy.energySpr[4].enabled);
		Assert.True(energy.energySpr[3].enabled);
		// After one second the label shows the time left of 600 s, 9:59 or 9:58 depending on how
		// the frames fall.
		Assert.Matches("^9:5[89]$", Find<MainViewController>().energyLabel.text);
		// 1 + 597 = 598 s have passed, so the heart is not yet back; five more seconds make 603 s
		// and cross the 600 s mark.
		Seconds(597);
		Assert.Equal(4, Data.hearts);
		Seconds(5);
		Assert.Equal(5, Data.hearts);
		Assert.True(energy.energySpr[4].enabled);
		Assert.Equal("0", Find<MainViewController>().energyLabel.text);

		// Once the view is gone (as on a scene reload), opening the energy view no longer reaches it.
		UnityEngine.Object.DestroyImmediate(energy.gameObject);
		// The old view object is destroyed before this heart is spent, so its sprite 4 keeps the
		// enabled state it had, even after the energy view is reopened.
		AccountController.GetInstance().useHeart(1);
		Seconds(1);
		Click(MenuBtnType.pop_view);
		Click(MenuBtnType.to_energy);
		Assert.Equal(4, Data.hearts);
		Assert.True(energy.energySpr[4].enabled);
	}

	[Fact]
	public void HeartsComeBackForTheTimeTheGameWasClosed()
	{
		// Sets the regen time 1300 s in the past; at 600 s per heart this covers three full
		// periods from a count of 1.
		double due = TimeController.Instance.getCurrentTimeFromCache() - 1300d;
		Data.hearts = 1;
		Data.heartRegenTime = due;
		// Written to the RAD file before Reopen, because the reopened game reads its account back
		// from the save.
		ESXMLSerializer.Serialize(AccountController.GetInstance()._config.radFileName, Data);
		Reopen();
		// Due at -1300, -700 and -100 s: three hearts; the next one 500 s from now.
		Assert.Equal(4, Data.hearts);
		// The next due time moves on by three periods: due + 3 × 600 = due + 1800, which is 500 s
		// from now.
		Assert.Equal(due + 1800d, Data.heartRegenTime);

		// Account data made afresh has no heart due.
		RAD fresh = new RAD();
		// Checked after init and not only after construction: zero is the value that means no
		// heart is pending.
		fresh.init();
		Assert.Equal(0d, fresh.heartRegenTime);
	}

	[Fact]
	public void AddEnergyBtnBuysHeartsWithGemsOrShowsNotEnoughGems()
	{
		// With 7 gems and a heart pack priced 5 gems, the first press is affordable and the second
		// is not.
		Data.gems = 7;
		AddEnergyBtn button = Find<AddEnergyBtn>();
		Assert.Equal("5", button.priceLabel.text);
		Press(button, 3);
		// Hearts go from 5 to 10 (the pack quantity, 5, is also checked in the price test), and
		// gems go 7 - 5 = 2.
		Assert.Equal(10, Data.hearts);
		Assert.Equal(2, Data.gems);
		// With 2 gems against a price of 5, nothing changes and only the dialog text is set.
		Press(button, 3);
		Assert.Equal(10, Data.hearts);
		Assert.Equal(2, Data.gems);
		Assert.Equal("Not Enough Gems", Menu.dialogText);
	}

	[Fact]
	public void CoinShopTurnsGemsIntoCoinsAndAddsCoins()
	{
		int added = 0;
		// OnCoinAdded is a static event; the handler keeps the last amount passed to it.
		AddCoinsBtn.OnCoinAdded += coins => added = coins;
		Data.gems = 60;
		// Exchange option index 1 costs 50 gems for 137500 coins, as its labels show.
		ExchangeCoinsBtn exchange = Button<ExchangeCoinsBtn>(b => b.index == 1);
		Assert.Equal("50", exchange.priceLabel.text);
		Assert.Equal("137500", exchange.goldLabel.text);
		Press(exchange, 3);
		// AddCoinsBtn then adds 1000 coins: 60 - 50 = 10 gems, and 137500 + 1000 = 138500 gold
		// from a start of zero.
		Press(Find<AddCoinsBtn>(), 3);
		Assert.Equal(10, Data.gems);
		Assert.Equal(138500, Data.gold);
		Assert.Equal(1000, added);
		// The file on disk already holds the new total, so the coin path saves RAD as well as
		// changing it in memory.
		Assert.Equal(138500, Saved().gold);
	}

	[Fact]
	public void GemPackIsAddedOnlyWhenTheStoreAnswersPaid()
	{
		// Adds a package with an id, a price text and a gem count; the IAPBtn with index 1 is
		// expected to show that price and count.
		VirtualStore.ProductPackages.Add(new ProductPackage("gem_pack2", "$4.99", 55));
		Click(MenuBtnType.to_gems);
		IAPBtn pack = Button<IAPBtn>(b => b.index == 1);
		Assert.Equal("$4.99", pack.priceLabel.text);
		Assert.Equal("55", pack.gemLabel.text);
		// Without a paid answer from the store no gems are added, and the popup reports that the
		// purchase was not paid.
		Press(pack, 3);
		Assert.Equal(0, Data.gems);
		Assert.Contains("not paid", Menu.popupText);
		// Marks the next purchase as paid; the 55 gems then arrive and are written to the save.
		VirtualStore.TestPayNextPurchase();
		Press(pack, 3);
		Assert.Equal(55, Data.gems);
		Assert.Equal(55, Saved().gems);
	}

	[Fact]
	public void PromotionPackIsDrawnByWeightAndBoughtLikeAGemPack()
	{
		VirtualStore.ProductPackages.Add(new ProductPackage("promo_a", "$1.99", 30));
		VirtualStore.ProductPackages.Add(new ProductPackage("promo_b", "$2.99", 70));
		// Weights of 0 and 1 make the weighted draw certain to pick promo_b.
		MunerisController.GetInstance().PromotionPackageChances["promo_a"] = 0f;
		MunerisController.GetInstance().PromotionPackageChances["promo_b"] = 1f;
		Assert.True(IAPPromotionBtn.drawId());
		Menu.AddView(UIViewType.Gem_promote);
		// Two frames let the added view build its button before Find looks for it.
		EngineLoop.Step(2);
		IAPPromotionBtn button = Find<IAPPromotionBtn>();
		Assert.Equal("$2.99", button.priceLabel.text);
		VirtualStore.TestPayNextPurchase();
		Press(button, 3);
		// 70 gems from promo_b's package, added to zero, once the purchase is answered as paid.
		Assert.Equal(70, Data.gems);
	}

	[Fact]
	public void GemsViewShowsTheOffersPanelOnlyWhenThereAreOffers()
	{
		// Taken before the view opens, so the same panel object is checked after each opening.
		GameObject offers = Find<GemsViewController>().offerPanel;
		Click(MenuBtnType.to_gems);
		Assert.False(offers.activeSelf);
		Click(MenuBtnType.pop_view);
		// Making the offers takeover available is what turns the panel on the next time the view
		// opens.
		Muneris.Takeover.Takeovers.Available.Add("offers");
		Click(MenuBtnType.to_gems);
		Assert.True(offers.activeSelf);
	}

	[Fact]
	public void PricesComeFromTheShippedTable()
	{
		// These values come from the shipped price table, so a change to the table fails these
		// asserts.
		Assert.Equal(30, PriceController.CharUnlock(2, true).gems);
		Assert.Equal(2500, PriceController.CharUpgrade(1, 2).gold);
		Assert.Equal(400, PriceController.SkillUpgrade(101, 2).gold);
		Assert.Equal(1800000, PriceController.Gold()[3].quantity);
		Assert.Equal("gem_pack5", PriceController.Gem()[4].packageID);
		Assert.Equal(5, PriceController.Heart().quantity);
		Assert.Equal(25, PriceController.PremiumDraw_gem().gems);
		Assert.Equal(5, PriceController.Res().heart);
		Assert.Equal(2000, PriceController.CS(Values.CS_TYPE.Wing).gold);
		// Later draws cost the last paid entry; a held gift makes the first draw and the wing free.
		Assert.Equal(600, PriceController.CDraw(5).gold);
		Assert.Equal(3, PriceController.Wing().heart);
		// Setting fr_rb and fr_wg to 1 holds the gifts: draw 0 and the wing become gift-tagged,
		// while draw 1 still costs 600 gold.
		Data.fr_rb = 1;
		Data.fr_wg = 1;
		Assert.Equal("gift", PriceController.CDraw(0).tag);
		Assert.Equal(600, PriceController.CDraw(1).gold);
		Assert.Equal("gift", PriceController.Wing().tag);
	}

	[Fact]
	public void BuyableRefusesShortCoinsFirstAndBuyTakesAllThreeAndSaves()
	{
		Data.gems = 1;
		// The player has 0 gold against 100 and 1 gem against 5; the dialog names coins, so coins
		// are checked first.
		Assert.False(PriceController.Instance.Buyable(new PriceSingle(100, 5), true));
		// The dialog appears only after frames have run.
		EngineLoop.Step(2);
		Assert.Equal("Not Enough Coins", Menu.dialogText);
		Data.gold = 100;
		Data.gems = 5;
		// Buy is a coroutine, so it has to be started and given frames to finish: 100 - 60 = 40
		// gold and 5 - 5 = 0 gems, both saved.
		PriceController.Instance.StartCoroutine(PriceController.Instance.Buy(new PriceSingle(60, 5), true));
		EngineLoop.Step(5);
		Assert.Equal(40, Data.gold);
		Assert.Equal(0, Data.gems);
		Assert.Equal(40, Saved().gold);
		// The wing price of 3 hearts, taken from 5, leaves 2.
		PriceController.Instance.StartCoroutine(PriceController.Instance.Buy(PriceController.Wing()));
		EngineLoop.Step(5);
		Assert.Equal(2, Data.hearts);
	}
}
