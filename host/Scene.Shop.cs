using System;
using System.Collections.Generic;
using UnityEngine;

// The title scene's part for hearts, coins, gems and prices: the shop's buttons on their views, each with its labels
// and its index into the price table (5 gem packs, 4 gold prices).
public static partial class TitleScene
{
	static void AuthorShop(Dictionary<Type, Component> made)
	{
		EnergyViewController energy = Made<EnergyViewController>(made);
		if (energy != null)
			ShopButton<AddEnergyBtn>(energy.transform, "AddEnergyBtn");
		GemsViewController gems = Made<GemsViewController>(made);
		if (gems == null) return;
		for (int i = 0; i < 5; i++)
			ShopButton<IAPBtn>(gems.transform, "IAPBtn" + i).index = i;
		GameObject coin = new GameObject("Coin");
		coin.transform.parent = gems.transform;
		for (int i = 0; i < 4; i++)
			ShopButton<ExchangeCoinsBtn>(coin.transform, "ExchangeCoinsBtn" + i).index = i;
		ShopButton<AddCoinsBtn>(coin.transform, "AddCoinsBtn").coins = 1000;
		// The promotion panel is open only while its view is.
		GameObject promotion = new GameObject("Gem_promote");
		promotion.transform.parent = gems.transform;
		Panel(promotion, UIViewType.Gem_promote);
		ShopButton<IAPPromotionBtn>(promotion.transform, "IAPPromotionBtn");
	}

	static T ShopButton<T>(Transform parent, string name) where T : Component
	{
		T button = (T)Widget(parent, name, typeof(T));
		AddWidgets(button);
		return button;
	}
}
