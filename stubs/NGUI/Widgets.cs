// Small working replacement for the NGUI 3.x UI library (old API), which can't be had: the widgets
// (rects, anchors, labels, sprites, textures, panels, root, atlas, font) as the game's scripts use them.
// There is no renderer: widgets keep their state (text, sprite, colour, size, depth) and nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of widgets and panels: anchors (kept as state), corners and sides.</summary>
public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;
		[System.NonSerialized] public UIRect rect;
		[System.NonSerialized] public Camera targetCam;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		/// <summary>Keeps the offset with the smallest size: from the target's start (0), middle (0.5) or end (1).</summary>
		public void SetToNearest(float abs0, float abs1, float abs2)
		{
			float a0 = Mathf.Abs(abs0);
			float a1 = Mathf.Abs(abs1);
			float a2 = Mathf.Abs(abs2);
			if (a0 < a1 && a0 < a2) Set(0f, abs0);
			else if (a1 < a0 && a1 < a2) Set(0.5f, abs1);
			else Set(1f, abs2);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	/// <summary>The camera that draws this rect; set by whoever lays out the UI (none by default).</summary>
	public Camera anchorCamera { get; set; }

	public Transform cachedTransform { get { return transform; } }

	public abstract float alpha { get; set; }

	/// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public abstract Vector3[] worldCorners { get; }

	/// <summary>Side centres (left, top, right, bottom), relative to the given transform when one is given.</summary>
	public abstract Vector3[] GetSides(Transform relativeTo);

	/// <summary>Corners and sides of a w x h box centred on this transform.</summary>
	protected Vector3[] Box(float w, float h, bool sides, Transform relativeTo)
	{
		float x0 = -0.5f * w, y0 = -0.5f * h, x1 = x0 + w, y1 = y0 + h;
		float cx = 0.5f * (x0 + x1), cy = 0.5f * (y0 + y1);
		Transform t = cachedTransform;
		Vector3[] p = sides
			? new Vector3[] { new Vector3(x0, cy, 0f), new Vector3(cx, y1, 0f), new Vector3(x1, cy, 0f), new Vector3(cx, y0, 0f) }
			: new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		for (int i = 0; i < 4; ++i)
		{
			p[i] = t.TransformPoint(p[i]);
			if (relativeTo != null) p[i] = relativeTo.InverseTransformPoint(p[i]);
		}
		return p;
	}
}

/// <summary>A drawn element: colour, depth and a size in pixels, pivot at its centre.</summary>
public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int depth = 0;
	public int width = 100;
	public int height = 100;

	public override float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	public override Vector3[] worldCorners { get { return Box(width, height, false, null); } }

	public override Vector3[] GetSides(Transform relativeTo) { return Box(width, height, true, relativeTo); }
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;

	[SerializeField] UIFont mFont;
	[SerializeField] Font mTrueTypeFont;

	/// <summary>Setting a bitmap font drops the dynamic one, and the other way round.</summary>
	public UIFont bitmapFont
	{
		get { return mFont; }
		set { mFont = value; mTrueTypeFont = null; }
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set { mTrueTypeFont = value; mFont = null; }
	}

	/// <summary>Whichever font is in use: the bitmap font, else the dynamic one.</summary>
	public Object ambigiousFont
	{
		get { return (mFont != null) ? (Object)mFont : (Object)mTrueTypeFont; }
		set
		{
			UIFont bf = value as UIFont;
			if (bf != null) bitmapFont = bf;
			else trueTypeFont = value as Font;
		}
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	[SerializeField] float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
}

/// <summary>Holds widgets; its alpha multiplies theirs when drawn. Without clipping it spans the screen.</summary>
public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public override Vector3[] worldCorners { get { return Box(Screen.width, Screen.height, false, null); } }

	public override Vector3[] GetSides(Transform relativeTo) { return Box(Screen.width, Screen.height, true, relativeTo); }
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();
}

public class UIFont : MonoBehaviour
{
}
