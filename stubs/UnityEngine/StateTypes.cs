// Stand-in for Unity's engine rendering, audio, camera, particle and collider types: no renderer and no sound here;
// each keeps its state and nothing more.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the state of rendering, audio, camera, particle and collider types, with no drawing
	/// and no sound.
	/// </summary>
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		internal byte[] m_Bytes = new byte[0];
		internal Texture2D() { }  // blank asset for Resources.Load
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		// Keeps the bytes; the size is read from a PNG header, else 0.
		public bool LoadImage(byte[] data)
		{
			m_Bytes = data ?? new byte[0];
			bool png = m_Bytes.Length >= 24 && m_Bytes[0] == 0x89 && m_Bytes[1] == (byte)'P' && m_Bytes[2] == (byte)'N' && m_Bytes[3] == (byte)'G';
			width = png ? (m_Bytes[16] << 24) | (m_Bytes[17] << 16) | (m_Bytes[18] << 8) | m_Bytes[19] : 0;
			height = png ? (m_Bytes[20] << 24) | (m_Bytes[21] << 16) | (m_Bytes[22] << 8) | m_Bytes[23] : 0;
			// Unity decodes PNG or JPG data and returns false for data it can't read; this stub
			// keeps any bytes, takes the size from a PNG header only, and always returns true.
			return true;
		}
	}

	public sealed class Shader : Object { }

	public class Material : Object
	{
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		internal Material() : this((Shader)null) { }  // blank asset for Resources.Load
		public Material(Shader shader) { this.shader = shader; renderQueue = 2000; }
		public Material(Material source) { name = source.name; CopyFrom(source); }

		void CopyFrom(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
		}
		internal override Object CopyAsset() { Material m = (Material)base.CopyAsset(); m.CopyFrom(this); return m; }

		public Shader shader { get; set; }
		public int renderQueue { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public bool HasProperty(string name)
		{
			return m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name) || m_Textures.ContainsKey(name);
		}
		public void SetColor(string name, Color c) { m_Colors[name] = c; }
		public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : new Color(0f, 0f, 0f, 0f); }
		public void SetFloat(string name, float v) { m_Floats[name] = v; }
		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetTexture(string name, Texture t) { m_Textures[name] = t; }
		public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }
	}

	public sealed class Font : Object { }

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		int[] m_Triangles = new int[0];

		// like Unity, the arrays are copied in and out
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); } }
		public Bounds bounds { get; set; }
		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
			{
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		Mesh m_Instance;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		public Mesh mesh
		{
			get
			{
				if (m_Mesh != null && m_Mesh != m_Instance) { m_Instance = (Mesh)m_Mesh.CopyAsset(); m_Instance.name = m_Mesh.name + " Instance"; m_Mesh = m_Instance; }
				return m_Mesh;
			}
			set { m_Mesh = m_Instance = value; }
		}
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		Material m_Instance;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		/// <summary>
		/// In Unity, isVisible is true when any camera renders the object; here it only means the
		/// renderer is enabled on an active object.
		/// </summary>
		public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); } }
		// the first get makes this renderer's own copy, as Unity does
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if (m != null && m != m_Instance) { m_Instance = new Material(m) { name = m.name + " (Instance)" }; sharedMaterial = m_Instance; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get { Material first = material; Material[] r = sharedMaterials; if (r.Length > 0) r[0] = first; return r; }
			set { sharedMaterials = value; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public sealed class AudioClip : Object
	{
		// set by whoever makes the clip (there is no sound data here)
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool isPlaying { get; private set; }
		// stand-in only: the clip given to the last PlayOneShot
		public AudioClip lastOneShot { get; private set; }
		/// <summary>
		/// Nothing plays the clip out, so isPlaying stays true until Stop, where in Unity it turns
		/// false when a non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { lastOneShot = c; }
	}

	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f;

		// the first enabled camera tagged MainCamera, else the first enabled one
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (!c.enabled) continue;
					// Unity's Camera.main returns null when no enabled camera is tagged
					// MainCamera; this stub falls back to the first enabled camera.
					if (c.gameObject.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		// A plain orthographic mapping over the screen, centred on the camera; z is the distance in front of it.
		float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }
		/// <summary>
		/// Always an orthographic mapping that ignores the camera's rotation, where Unity uses the
		/// camera's own projection, perspective by default.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (s.x - Screen.width / 2f) * UnitsPerPixel, c.y + (s.y - Screen.height / 2f) * UnitsPerPixel, c.z + s.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 s = WorldToScreenPoint(p);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z)); }
	}

	// as Unity, a particle system comes with the renderer that draws it
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public sealed class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public bool isPlaying { get; private set; }
		// as Unity, these act on the child systems too
		public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = true; }
		public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = false; }
		public void Clear() { }
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger;
	}
	public sealed class BoxCollider : Collider { public Vector3 center = Vector3.zero, size = Vector3.one; }
	public sealed class SphereCollider : Collider { public Vector3 center = Vector3.zero; public float radius = 0.5f; }
	public sealed class CapsuleCollider : Collider { public Vector3 center = Vector3.zero; public float radius = 0.5f, height = 2f; }
}
