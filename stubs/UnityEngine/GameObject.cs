// Stand-in for Unity's engine GameObject (components, activation, messages): no engine here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_Active = true;
		internal bool m_Asset;   // a prefab or loaded placeholder: not in the scene, gets no messages
		internal bool m_Kept;    // DontDestroyOnLoad
		internal string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			EngineLoop.s_Objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any string is stored here, whereas Unity rejects a tag not defined in the project.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!m_Active || m_Destroyed) return false;
				Transform p = m_Transform.m_Parent;
				return p == null ? !m_Asset : p.m_GameObject.activeInHierarchy;
			}
		}
		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			Transition(this, () => m_Active = value);
		}

		// Runs a change that may alter activeInHierarchy below root, then sends OnDisable / Awake+OnEnable as Unity does.
		internal static void Transition(GameObject root, Action change)
		{
			HashSet<GameObject> before = new HashSet<GameObject>();
			foreach (GameObject g in Subtree(root)) if (g.activeInHierarchy) before.Add(g);
			change();
			foreach (GameObject g in Subtree(root))
			{
				bool was = before.Contains(g), now = g.activeInHierarchy;
				if (was && !now) Messages.DisableObject(g);
				else if (!was && now) Messages.EnableObject(g);
			}
		}

		internal static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			Collect(root, list);
			return list;
		}
		static void Collect(GameObject g, List<GameObject> list)
		{
			list.Add(g);
			foreach (Transform c in g.m_Transform.m_Children.ToArray()) Collect(c.m_GameObject, list);
		}

		public Component AddComponent(Type type)
		{
			// Only the first type (m_Type0) of each RequireComponent is added here, whereas Unity
			// also adds the second and third types the attribute names.
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			if (c is MonoBehaviour) Cloner.FillDefaults(c, 0);
			m_Components.Add(c);
			if (activeInHierarchy) Messages.EnableComponent(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal void RemoveComponentInternal(Component c)
		{
			if (!m_Components.Contains(c)) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) Messages.DestroyBehaviour(mb);
			m_Components.Remove(c);
			c.m_Destroyed = true;
		}

		internal void DestroyInternal()
		{
			if (m_Destroyed) return;
			List<GameObject> all = Subtree(this);
			foreach (GameObject g in all) if (g.activeInHierarchy) Messages.DisableObject(g);
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) Messages.DestroyBehaviour(mb);
				}
			Transform p = m_Transform.m_Parent;
			if (p != null) { p.m_Children.Remove(m_Transform); m_Transform.m_Parent = null; }
			foreach (GameObject g in all)
			{
				EngineLoop.s_Objects.Remove(g);
				foreach (Component c in g.m_Components) c.m_Destroyed = true;
				g.m_Destroyed = true;
			}
		}

		// --- component lookup ---
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type)
		{
			List<Component> r = new List<Component>();
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) r.Add(c);
			return r.ToArray();
		}
		public T[] GetComponents<T>() where T : Component { return Cast<T>(GetComponents(typeof(T))); }

		public Component GetComponentInChildren(Type type)
		{
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> r = new List<Component>();
			CollectInChildren(this, type, includeInactive, r);
			return r.ToArray();
		}
		static void CollectInChildren(GameObject g, Type type, bool includeInactive, List<Component> r)
		{
			if (!includeInactive && !g.activeInHierarchy) return;
			foreach (Component c in g.m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) r.Add(c);
			foreach (Transform t in g.m_Transform.m_Children) CollectInChildren(t.m_GameObject, type, includeInactive, r);
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return Cast<T>(GetComponentsInChildren(typeof(T), false)); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				Component c = t.m_GameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() where T : Component { return (T)GetComponentInParent(typeof(T)); }

		internal static T[] Cast<T>(Component[] a)
		{
			T[] r = new T[a.Length];
			for (int i = 0; i < a.Length; i++) r[i] = (T)(object)a[i];
			return r;
		}

		// --- Unity 4 shortcuts ---
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		// --- messages ---
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
