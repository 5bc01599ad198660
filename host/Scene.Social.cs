using System;
using System.Collections.Generic;
using UnityEngine;

// The title scene's part for friends, Facebook, analytics, Muneris messages, Propeller and the event banner.
public static partial class TitleScene
{
	static void AuthorSocial(Dictionary<Type, Component> made)
	{
	}
}
