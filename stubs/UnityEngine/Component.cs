// Stand-in for Unity's engine Component and Behaviour: no engine here.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.m_Transform; } }
		/// <summary>
		/// In this stub any string is stored as the tag, unlike Unity, where setting a tag that is
		/// not defined in the project's tag list raises an error.
		/// </summary>
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public T[] GetComponents<T>() where T : Component { return m_GameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() where T : Component { return m_GameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return m_GameObject.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }
		public T GetComponentInParent<T>() where T : Component { return m_GameObject.GetComponentInParent<T>(); }

		public Animation animation { get { return m_GameObject.animation; } }
		public AudioSource audio { get { return m_GameObject.audio; } }
		public Renderer renderer { get { return m_GameObject.renderer; } }
		public Camera camera { get { return m_GameObject.camera; } }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb == null || m_Destroyed) return;
				if (value && mb.m_Awoken && !mb.m_OnEnableSent && m_GameObject.activeInHierarchy) Messages.SendOnEnable(mb);
				else if (!value && mb.m_OnEnableSent) Messages.SendOnDisable(mb);
			}
		}
	}
}
