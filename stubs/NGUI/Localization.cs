// Small working replacement for the NGUI 3.x UI library (old API), which can't be had: the old
// Localization component (language TextAssets of "key = value" lines) and the NGUITools helpers the
// game's scripts call.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the strings of the current language, read from the TextAsset in languages whose name is that
/// language. Get gives the key itself when the language has no such key.
/// </summary>
public class Localization : MonoBehaviour
{
	static Localization mInstance;

	/// <summary>The Localization in the scene; one is made when there is none.</summary>
	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = Object.FindObjectOfType(typeof(Localization)) as Localization;
				if (mInstance == null)
				{
					GameObject go = new GameObject("_Localization");
					Object.DontDestroyOnLoad(go);
					mInstance = go.AddComponent<Localization>();
				}
			}
			return mInstance;
		}
	}

	public TextAsset[] languages;

	[System.NonSerialized] Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	[System.NonSerialized] string mLanguage;

	/// <summary>Setting it loads the TextAsset of that name; an unknown name leaves no strings.</summary>
	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value) return;
			if (!string.IsNullOrEmpty(value) && languages != null)
			{
				foreach (TextAsset asset in languages)
				{
					if (asset != null && asset.name == value)
					{
						Load(asset);
						return;
					}
				}
			}
			mLanguage = null;
			mDictionary.Clear();
		}
	}

	void Awake()
	{
		if (mInstance == null) mInstance = this;
		// Until someone picks a language, the first one is used.
		if (mLanguage == null && languages != null && languages.Length > 0 && languages[0] != null)
			currentLanguage = languages[0].name;
	}

	void OnDestroy()
	{
		if (mInstance == this) mInstance = null;
	}

	/// <summary>Lines are "key = value": split at the first '=', both sides trimmed, "\n" in the value a new line; "//" lines are comments.</summary>
	void Load(TextAsset asset)
	{
		mLanguage = asset.name;
		mDictionary = new Dictionary<string, string>();
		string text = asset.text ?? "";
		foreach (string raw in text.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			if (line.StartsWith("//")) continue;
			string[] split = line.Split(new char[] { '=' }, 2, System.StringSplitOptions.RemoveEmptyEntries);
			if (split.Length == 2)
				mDictionary[split[0].Trim()] = split[1].Trim().Replace("\\n", "\n");
		}
	}

	public string Get(string key)
	{
		string val;
		return mDictionary.TryGetValue(key, out val) ? val : key;
	}
}

public static class NGUITools
{
	/// <summary>The T on go or on the nearest of its parents that has one.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		return FindInParents<T>(go.transform);
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		if (trans == null) return null;
		T comp = trans.GetComponent<T>();
		while (comp == null && trans.parent != null)
		{
			trans = trans.parent;
			comp = trans.GetComponent<T>();
		}
		return comp;
	}

	/// <summary>Centres of the camera view's left, top, right and bottom edges, halfway between its clip planes, relative to relativeTo when given.</summary>
	public static Vector3[] GetSides(Camera cam, Transform relativeTo)
	{
		float depth = Mathf.Lerp(cam.nearClipPlane, cam.farClipPlane, 0.5f);
		Vector3[] sides = new Vector3[]
		{
			cam.ViewportToWorldPoint(new Vector3(0f, 0.5f, depth)),
			cam.ViewportToWorldPoint(new Vector3(0.5f, 1f, depth)),
			cam.ViewportToWorldPoint(new Vector3(1f, 0.5f, depth)),
			cam.ViewportToWorldPoint(new Vector3(0.5f, 0f, depth)),
		};
		if (relativeTo != null)
			for (int i = 0; i < 4; ++i) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
		return sides;
	}
}
