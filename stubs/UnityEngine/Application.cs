// Stand-in for Unity's engine Application, PlayerPrefs, Screen, Debug, Gizmos, GUILayout, Android bridge: no engine here.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, Unknown, Hungarian = Hugarian
	}

	public static class Application
	{
		static string s_PersistentPath;

		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentPath == null)
				{
					// Each run gets a new temp folder that Reset deletes, so files and PlayerPrefs
					// do not outlast a run, unlike Unity's fixed per-app folder.
					s_PersistentPath = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
					Directory.CreateDirectory(s_PersistentPath);
				}
				return s_PersistentPath;
			}
		}
		/// <summary>
		/// Always English, whereas Unity reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static bool isEditor { get { return false; } }
		public static string loadedLevelName { get; private set; }

		internal static void Reset()
		{
			if (s_PersistentPath != null && Directory.Exists(s_PersistentPath)) Directory.Delete(s_PersistentPath, true);
			s_PersistentPath = null;
			loadedLevelName = "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void Quit()
		{
			System.Reflection.MethodBase caller = new System.Diagnostics.StackFrame(1).GetMethod();
			Debug.Log("Application.Quit (called from " + caller.DeclaringType.Name + "." + caller.Name + ")");
			// Unity's Quit ends the player; here it only sends OnApplicationQuit, saves
			// PlayerPrefs and sets a flag, and later calls stop after the log.
			if (EngineLoop.QuitRequested) return;
			EngineLoop.SendToAll("OnApplicationQuit", Messages.NoArg);
			PlayerPrefs.Save();
			EngineLoop.QuitRequested = true;
		}

		// Destroys every root not kept by DontDestroyOnLoad, lets the host build the scene, then sends OnLevelWasLoaded(0)
		// to the live behaviours (the kept ones and, as in Unity, those of the new scene).
		public static void LoadLevel(string name)
		{
			foreach (GameObject g in EngineLoop.s_Objects.ToArray())
				if (g.transform.parent == null && !g.m_Kept) Object.DestroyNow(g);
			EngineLoop.s_PendingDestroys.RemoveAll(d => Object.IsNull(d.Key));
			loadedLevelName = name;
			if (EngineLoop.LoadLevelHandler != null) EngineLoop.LoadLevelHandler(name);
			// The index sent is always 0, whereas Unity sends the loaded level's build index.
			EngineLoop.SendToAll("OnLevelWasLoaded", 0);
		}

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}

	// Kept in a file in the persistent folder; written by Save (and on Quit).
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) s_Values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
					}
				return s_Values;
			}
		}
		internal static void Reset() { s_Values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Values) lines.Add(Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value));
			File.WriteAllLines(FilePath, lines.ToArray());
		}
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 480 x 854 size, unlike Unity, which gives the real screen's size.
		/// </summary>
		public static int width { get { return 480; } }
		public static int height { get { return 854; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}

	// Immediate-mode GUI: nothing is drawn, no button is ever pressed.
	public static class GUILayout
	{
		public static bool Button(string text) { return false; }
		public static void Label(string text) { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	// There is no Android device here: every call answers default.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className) { }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
