// Stand-in for Unity's engine player loop and Time: no engine here. EngineLoop is the driver the host and tests step.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public static float FixedDeltaTime = 1f / 30f;
		public static Action<string> LoadLevelHandler;
		public static string ResourcesRoot = FindResourcesRoot();
		public static bool QuitRequested { get; internal set; }

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
		internal static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

		static string FindResourcesRoot()
		{
			for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
			{
				string p = Path.Combine(d.FullName, "Resources");
				if (Directory.Exists(p)) return p;
			}
			return "Resources";
		}

		// Destroys every object and starts afresh: clean scene, Time at 0, new persistent folder, empty PlayerPrefs, no prefabs.
		public static void Reset()
		{
			foreach (GameObject g in s_Objects.ToArray()) if (g.transform.parent == null) Object.DestroyNow(g);
			foreach (GameObject g in s_Prefabs.Values) Object.DestroyNow(g);
			s_Objects.Clear();
			s_PendingDestroys.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Prefabs.Clear();
			Resources.Reset();
			Time.Reset();
			Input.Reset();
			Application.Reset();
			PlayerPrefs.Reset();
			QuitRequested = false;
		}

		// A prefab for Resources.Load(path). It leaves the scene and becomes an asset: it gets no messages
		// (add its components after registering it); Instantiate gives live copies.
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			MakeAsset(prefab);
			s_Prefabs[path] = prefab;
		}

		internal static void MakeAsset(GameObject prefab)
		{
			prefab.m_Asset = true;
			foreach (GameObject g in GameObject.Subtree(prefab)) s_Objects.Remove(g);
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		static void Frame()
		{
			// Each frame advances time by the fixed FixedDeltaTime times timeScale, unlike Unity,
			// where frame time is measured from the clock; this stub also never sends FixedUpdate.
			Time.Advance(FixedDeltaTime);
			List<MonoBehaviour> live = LiveBehaviours();
			foreach (MonoBehaviour mb in live)
				if (!mb.m_Started && Runs(mb)) { mb.m_Started = true; Messages.Call(mb, "Start", Messages.NoArg); }
			foreach (MonoBehaviour mb in live) if (mb.m_Started && Runs(mb)) Messages.Call(mb, "Update", Messages.NoArg);
			RunInvokes();
			foreach (Coroutine c in s_Coroutines.ToArray()) if (c.Ready(false)) c.Advance();
			foreach (GameObject g in s_Objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.m_Components.ToArray())
					{
						Animation a = c as Animation;
						if (a != null && a.enabled) a.Tick(Time.deltaTime);
					}
			foreach (MonoBehaviour mb in LiveBehaviours()) if (mb.m_Started && Runs(mb)) Messages.Call(mb, "LateUpdate", Messages.NoArg);
			foreach (Coroutine c in s_Coroutines.ToArray()) if (c.Ready(true)) c.Advance();
			foreach (KeyValuePair<Object, float> d in s_PendingDestroys.ToArray())
				if (d.Value <= Time.time) { s_PendingDestroys.Remove(d); Object.DestroyNow(d.Key); }
			Input.EndFrame();
		}

		static bool Runs(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_Enabled && mb.gameObject.activeInHierarchy; }

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> r = new List<MonoBehaviour>();
			foreach (GameObject g in s_Objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.m_Components)
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null) r.Add(mb);
					}
			return r;
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in s_Invokes.ToArray())
			{
				if (inv.due > Time.time || !s_Invokes.Contains(inv)) continue;
				if (inv.rate > 0f) inv.due += inv.rate; else s_Invokes.Remove(inv);
				if (!inv.owner.m_Destroyed && inv.owner.gameObject.activeInHierarchy && !Messages.Call(inv.owner, inv.method, Messages.NoArg))
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
			}
		}

		// Sends a message to every live behaviour (OnApplicationQuit, OnApplicationPause...).
		internal static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour mb in LiveBehaviours()) if (!mb.m_Destroyed) Messages.Call(mb, message, arg);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; private set; } = 1f / 30f;
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Here realtimeSinceStartup grows only by the stepped frame time, not by wall-clock time
		/// as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
		}
		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = EngineLoop.FixedDeltaTime;
			time = unscaledTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
