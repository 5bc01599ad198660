using UnityEngine;

// Builds the "title" scene as the game's scene file would hold it.
public static class TitleScene
{
	public static void Build()
	{
		EngineLoop.LoadLevelHandler = delegate(string name) { Build(); };
	}
}
