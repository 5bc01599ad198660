using System;
using System.Collections.Generic;
using UnityEngine;

// The title scene's part for characters, equipment, skills, components and the draws.
public static partial class TitleScene
{
	static void AuthorCollection(Dictionary<Type, Component> made)
	{
	}
}
