// Stand-in for Unity's engine Resources and TextAsset: no engine here. Text assets are files under EngineLoop.ResourcesRoot;
// prefabs are the ones registered with EngineLoop.RegisterPrefab, or blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Loads text assets from files under EngineLoop.ResourcesRoot and prefabs from EngineLoop's
	/// registry.
	/// </summary>
	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];
		public string text { get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] s_TextExtensions = { ".xml", ".txt", ".bytes" };
		static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			if (type == null || typeof(TextAsset).IsAssignableFrom(type) || type == typeof(Object))
			{
				TextAsset t = LoadText(path);
				if (t != null || type != null && type != typeof(Object)) return t;
			}
			// A missing prefab or asset gives a new blank one in this stub, where Unity's
			// Resources.Load returns null; only .xml, .txt and .bytes files count as text.
			if (type == null || type == typeof(Object) || type == typeof(GameObject)) return Prefab(path);
			if (typeof(Component).IsAssignableFrom(type)) return Prefab(path).GetComponent(type);
			string key = type.FullName + ":" + path;
			Object a;
			if (!s_Assets.TryGetValue(key, out a) || Object.IsNull(a))
			{
				a = (Object)Activator.CreateInstance(type, true);
				a.name = LastSegment(path);
				s_Assets[key] = a;
			}
			return a;
		}

		internal static void Reset() { s_Assets.Clear(); }

		static TextAsset LoadText(string path)
		{
			foreach (string ext in s_TextExtensions)
			{
				string file = Path.Combine(EngineLoop.ResourcesRoot, path + ext);
				if (File.Exists(file)) return new TextAsset { name = LastSegment(path), m_Bytes = File.ReadAllBytes(file) };
			}
			return null;
		}

		static GameObject Prefab(string path)
		{
			GameObject go;
			if (EngineLoop.s_Prefabs.TryGetValue(path, out go) && !Object.IsNull(go)) return go;
			go = new GameObject(LastSegment(path));
			EngineLoop.RegisterPrefab(path, go);
			return go;
		}

		static string LastSegment(string path)
		{
			int i = path.LastIndexOf('/');
			return i < 0 ? path : path.Substring(i + 1);
		}
	}
}
