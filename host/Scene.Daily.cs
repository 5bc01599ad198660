using System;
using System.Collections.Generic;
using UnityEngine;

// The title scene's part for daily reward, daily missions, achievements, gifts and mail.
public static partial class TitleScene
{
	static void AuthorDaily(Dictionary<Type, Component> made)
	{
	}
}
