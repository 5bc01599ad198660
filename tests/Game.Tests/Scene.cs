using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts as a player's session does: a fresh process (statics reset as Unity's domain reload does), the
// host's title scene, and the first frames. AccountController's signature check has asked to quit by then; tests, like
// the editor, go on behind it.
public abstract class SceneTest
{
	protected SceneTest()
	{
		Launch(new Dictionary<string, byte[]>());
	}

	// Quits and starts the game again, keeping its save files.
	protected static void Reopen()
	{
		Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		foreach (string file in Directory.GetFiles(Application.persistentDataPath))
			files[Path.GetFileName(file)] = File.ReadAllBytes(file);
		Launch(files);
	}

	static void Launch(Dictionary<string, byte[]> files)
	{
		foreach (Type type in typeof(GameController).Assembly.GetTypes())
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly && !type.IsGenericTypeDefinition && (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType == type))
					f.SetValue(null, null);
		EngineLoop.Reset();
		Muneris.Muneris.Reset();
		KakaoNativeExtension.Reset();
		foreach (KeyValuePair<string, byte[]> file in files)
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, file.Key), file.Value);
		TitleScene.Build();
		EngineLoop.Step(3);
	}

	protected static T Find<T>() where T : UnityEngine.Object
	{
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}

	// A player's tap on a button: NGUI's OnClick message, then the frames that follow.
	protected static void Press(GameObject button, int frames = 2)
	{
		button.SendMessage("OnClick");
		EngineLoop.Step(frames);
	}

	protected static void Press(Component button, int frames = 2)
	{
		Press(button.gameObject, frames);
	}

	protected static void Click(MenuBtnType type, object parameter = null)
	{
		MenuBtn.sendEvent(type, parameter);
		EngineLoop.Step(2);
	}
}
