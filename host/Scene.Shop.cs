using System;
using System.Collections.Generic;
using UnityEngine;

// The title scene's part for hearts, coins, gems and prices.
public static partial class TitleScene
{
	static void AuthorShop(Dictionary<Type, Component> made)
	{
	}
}
