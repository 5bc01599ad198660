// Stand-in for Unity's engine MonoBehaviour (messages by reflection, coroutines, Invoke): no engine here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Keeps coroutines and Invoke timers in EngineLoop's shared lists and sends Unity's messages
	/// by reflection, caching each method it looks up by type and name. A started coroutine runs to
	/// its first yield at once. Ready then tells from what it yielded whether it may resume, and
	/// Finish resumes the coroutine that waits on it.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_OnEnableSent, m_Started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return Coroutine.Start(this, routine, methodName);
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineLoop.s_Coroutines.ToArray())
				if (c.m_Owner == this && c.m_Method == methodName) c.Stop();
		}
		public void StopAllCoroutines() { Coroutine.StopAll(this); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineLoop.s_Invokes.Add(new Invocation { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });
		}
		public void CancelInvoke() { EngineLoop.s_Invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { EngineLoop.s_Invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
	}

	class Invocation
	{
		public MonoBehaviour owner;
		public string method;
		public float due, rate;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_Method;
		internal bool m_Done;
		internal Coroutine m_Waiter;      // the coroutine waiting for this one
		// what this one waits for
		internal int m_ResumeFrame;       // yield null and anything else: the next frame
		internal float m_ResumeTime = -1f; // WaitForSeconds
		internal bool m_EndOfFrame;
		internal Coroutine m_WaitChild;
		internal WWW m_WaitWww;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_Method = method };
			EngineLoop.s_Coroutines.Add(c);
			c.Advance();
			return c;
		}

		internal void Stop()
		{
			m_Done = true;
			EngineLoop.s_Coroutines.Remove(this);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in EngineLoop.s_Coroutines.ToArray()) if (c.m_Owner == owner) c.Stop();
		}

		internal bool Ready(bool endOfFrame)
		{
			if (m_Done) return false;
			if (endOfFrame) return m_EndOfFrame;
			if (m_EndOfFrame) return false;
			if (m_WaitChild != null) return false;
			if (m_WaitWww != null) return m_WaitWww.isDone;
			if (m_ResumeTime >= 0f) return Time.time >= m_ResumeTime && Time.frameCount >= m_ResumeFrame;
			return Time.frameCount >= m_ResumeFrame;
		}

		internal void Advance()
		{
			m_ResumeTime = -1f; m_EndOfFrame = false; m_WaitChild = null; m_WaitWww = null;
			bool more;
			try { more = m_Routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (m_Done) return;
			if (!more) { Finish(); return; }
			object y = m_Routine.Current;
			m_ResumeFrame = Time.frameCount + 1;
			WaitForSeconds wfs = y as WaitForSeconds;
			IEnumerator nested = y as IEnumerator;
			if (wfs != null) m_ResumeTime = Time.time + wfs.m_Seconds;
			else if (y is WaitForEndOfFrame) m_EndOfFrame = true;
			else if (y is WWW) m_WaitWww = (WWW)y;
			else if (nested != null) y = Start(m_Owner, nested, null);
			Coroutine child = y as Coroutine;
			if (child != null && !child.m_Done) { m_WaitChild = child; child.m_Waiter = this; }
		}

		void Finish()
		{
			m_Done = true;
			EngineLoop.s_Coroutines.Remove(this);
			Coroutine w = m_Waiter;
			if (w != null && !w.m_Done && w.m_WaitChild == this) w.Advance();
		}
	}

	// Finds and sends Unity's messages (Awake, OnEnable, Start, Update...), private or inherited ones too.
	static class Messages
	{
		static readonly Dictionary<string, MethodInfo> s_Cache = new Dictionary<string, MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			MethodInfo m;
			if (s_Cache.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition && (m == null || mi.GetParameters().Length == 0)) m = mi;
			s_Cache[key] = m;
			return m;
		}

		internal static readonly object NoArg = new object();  // lifecycle messages: methods without parameters only

		// Calls the method if the behaviour has it; returns whether it has it.
		internal static bool Call(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null || (arg == NoArg && m.GetParameters().Length > 0)) return false;
			try
			{
				object r = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
				IEnumerator routine = r as IEnumerator;
				if (routine != null && name == "Start") Coroutine.Start(mb, routine, null);
			}
			catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
			return true;
		}

		internal static bool Send(GameObject go, string name, object arg)
		{
			if (!go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed) any |= Call(mb, name, arg);
			}
			return any;
		}

		internal static void EnableComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.m_Destroyed) return;
			if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, "Awake", NoArg); }
			if (mb.m_Enabled && !mb.m_OnEnableSent && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) SendOnEnable(mb);
		}
		internal static void EnableObject(GameObject g)
		{
			foreach (Component c in g.m_Components.ToArray())
				if (g.activeInHierarchy) EnableComponent(c);
		}
		internal static void DisableObject(GameObject g)
		{
			foreach (Component c in g.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				if (mb.m_OnEnableSent) SendOnDisable(mb);
				Coroutine.StopAll(mb);
			}
		}
		internal static void SendOnEnable(MonoBehaviour mb) { mb.m_OnEnableSent = true; Call(mb, "OnEnable", NoArg); }
		internal static void SendOnDisable(MonoBehaviour mb) { mb.m_OnEnableSent = false; Call(mb, "OnDisable", NoArg); }

		internal static void DestroyBehaviour(MonoBehaviour mb)
		{
			if (mb.m_Destroyed) return;
			if (mb.m_OnEnableSent) SendOnDisable(mb);
			Coroutine.StopAll(mb);
			mb.CancelInvoke();
			bool awoken = mb.m_Awoken;
			mb.m_Awoken = false;
			if (awoken) Call(mb, "OnDestroy", NoArg);
		}
	}
}
