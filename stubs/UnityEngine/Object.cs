// Stand-in for Unity's engine Object (fake null, Instantiate, Destroy, Find): no engine here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Gives Unity's fake null and equality through an id and a destroyed flag. Instantiate copies
	/// objects through Cloner, which maps each original to its copy so that references inside the
	/// copied hierarchy point to the copies. Destroy queues objects in EngineLoop with their due
	/// time.
	/// </summary>
	public class Object
	{
		static int s_NextId;
		int m_Id = ++s_NextId;
		internal bool m_Destroyed;
		string m_Name = "";

		public string name
		{
			get { GameObject go = OwnerObject(); return go != null && !ReferenceEquals(go, this) ? go.name : m_Name; }
			set { GameObject go = OwnerObject(); if (go != null && !ReferenceEquals(go, this)) go.name = value; else m_Name = value; }
		}
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Instantiate of an asset (Material, Mesh...): a copy of its state
		internal virtual Object CopyAsset() { Object o = (Object)MemberwiseClone(); o.m_Id = ++s_NextId; return o; }

		internal GameObject OwnerObject()
		{
			Component c = this as Component;
			return c != null ? c.m_GameObject : this as GameObject;
		}

		// Unity's fake null: a destroyed object equals null.
		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && ReferenceEquals(o, null)) return false;
			return this == o;
		}
		public override int GetHashCode() { return m_Id; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, true, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineLoop.s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		public static void DestroyImmediate(Object obj) { DestroyNow(obj); }

		internal static void DestroyNow(Object obj)
		{
			if (IsNull(obj)) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null) go.DestroyInternal();
			else if (c is Transform) Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
			else if (c != null) c.m_GameObject.RemoveComponentInternal(c);
			else obj.m_Destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = IsNull(target) ? null : target.OwnerObject();
			if (go != null) go.transform.root.gameObject.m_Kept = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineLoop.s_Objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			// as Unity, an array of the asked type, so callers may cast it to T[]
			Object[] r = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
			found.CopyTo(r);
			return r;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			T[] r = new T[all.Length];
			for (int i = 0; i < all.Length; i++) r[i] = (T)all[i];
			return r;
		}
	}

	// Instantiate: copies a GameObject with its children and components. Fields are copied as Unity serializes them
	// (public or [SerializeField], not [NonSerialized]); references into the copied hierarchy point to the copies.
	static class Cloner
	{
		internal static Object Clone(Object original, bool place, Vector3 pos, Quaternion rot)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original.OwnerObject();
			if (srcGo == null)
			{
				Object copy = original.CopyAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CreateCopies(srcGo, map);
			root.m_Asset = true;  // no messages until the copy is complete
			foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
				if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
			root.name = srcGo.name + "(Clone)";
			root.transform.m_LocalPosition = place ? pos : srcGo.transform.position;
			root.transform.m_LocalRotation = place ? rot : srcGo.transform.rotation;
			root.transform.m_LocalScale = srcGo.transform.localScale;
			GameObject.Transition(root, () => root.m_Asset = false);
			return (Object)map[original];
		}

		static GameObject CreateCopies(GameObject src, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name);
			go.m_Active = src.m_Active;
			go.m_Tag = src.m_Tag;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform, st = src.transform;
			t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = go;
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)n).m_Enabled = b.m_Enabled;
				go.m_Components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in st.m_Children)
			{
				GameObject cc = CreateCopies(child.gameObject, map);
				cc.transform.m_Parent = t;
				t.m_Children.Add(cc.transform);
			}
			return go;
		}

		// As Unity's serializer leaves a script: null serialized strings, arrays, lists and [Serializable] classes are made empty.
		internal static void FillDefaults(object o, int depth)
		{
			// Plain classes nested deeper than depth 7 are left as they are in this stub, where
			// Unity's serializer goes down to a depth of ten.
			if (depth > 7) return;
			for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f)) continue;
					Type ft = f.FieldType;
					object v = f.GetValue(o);
					if (v == null)
					{
						if (ft == typeof(string)) v = "";
						else if (ft.IsArray && ft.GetArrayRank() == 1) v = Array.CreateInstance(ft.GetElementType(), 0);
						else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
						else if (PlainSerializable(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
							v = Activator.CreateInstance(ft, true);
						if (v != null) f.SetValue(o, v);
					}
					if (v != null && PlainSerializable(v.GetType())) FillDefaults(v, depth + 1);
				}
		}
		static bool PlainSerializable(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(IEnumerable).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		// copies a component's serialized fields (the engine's own bookkeeping in Component/Behaviour/MonoBehaviour is not copied)
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f)) continue;
					object v;
					if (TryCopy(f.GetValue(src), f.FieldType, map, 0, out v)) f.SetValue(dst, v);
				}
			}
		}

		static bool TryCopy(object v, Type type, Dictionary<object, object> map, int depth, out object result)
		{
			result = v;
			if (v == null || type.IsPrimitive || type.IsEnum || v is string) return true;
			Object uo = v as Object;
			if (!ReferenceEquals(uo, null)) { object m; if (map.TryGetValue(uo, out m)) result = m; return true; }
			if (depth > 7) return false;
			Array arr = v as Array;
			if (arr != null)
			{
				Type et = type.GetElementType() ?? v.GetType().GetElementType();
				Array n = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++) { object e; if (TryCopy(arr.GetValue(i), et, map, depth + 1, out e)) n.SetValue(e, i); }
				result = n;
				return true;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = vt.GetGenericArguments()[0];
				IList n = (IList)Activator.CreateInstance(vt);
				foreach (object e in (IList)v) { object c; n.Add(TryCopy(e, et, map, depth + 1, out c) ? c : null); }
				result = n;
				return true;
			}
			if (vt.IsValueType) { result = CopyPlain(v, map, depth + 1); return true; }
			if (vt.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(vt))
			{
				result = CopyPlain(v, map, depth + 1);
				return true;
			}
			return false;
		}

		// a [Serializable] plain class: a new one with its serialized fields copied (others keep their initial values)
		static object CopyPlain(object src, Dictionary<object, object> map, int depth)
		{
			Type t = src.GetType();
			if (t.IsValueType) return src;
			object dst = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v;
					if (Serialized(f) && TryCopy(f.GetValue(src), f.FieldType, map, depth, out v)) f.SetValue(dst, v);
				}
			return dst;
		}
	}
}
