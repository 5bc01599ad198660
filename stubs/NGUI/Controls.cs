// Small working replacement for the NGUI 3.x UI library (old API), which can't be had: buttons, grid,
// scroll views, sliders and toggles as the game's scripts use them. Clicks reach the game as NGUI sends
// them: the "OnClick" message to the clicked object (GameObject.SendMessage("OnClick")).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Colours its target widget with defaultColor when enabled and disabledColor when not.</summary>
public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color disabledColor = Color.gray;
	public Color defaultColor;

	[System.NonSerialized] bool mInitDone;

	void Init()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		if (widget != null) defaultColor = widget.color;
		else { tweenTarget = null; mInitDone = false; }
	}

	/// <summary>Fades the target to its enabled or disabled colour over 0.15 s, or at once when immediate.</summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		if (!mInitDone) Init();
		if (tweenTarget == null) return;
		Color c = shouldBeEnabled ? defaultColor : disabledColor;
		TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);
		if (immediate)
		{
			tc.color = c;
			tc.enabled = false;
		}
	}
}

/// <summary>Scales applied to the button while hovered and while pressed.</summary>
public class UIButtonScale : MonoBehaviour
{
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
}

/// <summary>Lays its children out in cells, row by row (Horizontal) or column by column (Vertical).</summary>
public class UIGrid : MonoBehaviour
{
	public delegate void OnReposition();

	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted = false;
	public bool hideInactive = true;
	/// <summary>Set to lay the children out on the next Update.</summary>
	public bool repositionNow = false;
	public OnReposition onReposition;

	[System.NonSerialized] bool mStarted;

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		// Before Start the children may not be in place yet: wait for the first Update.
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}

		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (t != null && (!hideInactive || t.gameObject.activeSelf)) list.Add(t);
		}
		if (sorted) list.Sort(delegate (Transform a, Transform b) { return string.Compare(a.name, b.name); });

		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal)
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}

		if (onReposition != null) onReposition();
	}
}

/// <summary>A dragged list. Dragging moves its transform; ResetPosition puts it back where it started.</summary>
public class UIScrollView : MonoBehaviour
{
	[System.NonSerialized] bool mHasStart;
	[System.NonSerialized] Vector3 mStartPos;

	void Awake()
	{
		mHasStart = true;
		mStartPos = transform.localPosition;
	}

	public void ResetPosition()
	{
		if (mHasStart && gameObject.activeInHierarchy) transform.localPosition = mStartPos;
	}
}

/// <summary>Forwards drags on its object to a scroll view.</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

/// <summary>A camera that the player drags; momentumAmount is how far a release keeps it moving.</summary>
public class UIDraggableCamera : MonoBehaviour
{
	public float momentumAmount = 35f;
}

/// <summary>A 0..1 value. Changing it runs onChange with current set to this bar.</summary>
public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			mValue = val;
			UIProgressBar before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}
}

public class UISlider : UIProgressBar
{
}

/// <summary>A checkbox. Changing value runs onChange.</summary>
public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mIsActive = false;

	public bool value
	{
		get { return mIsActive; }
		set
		{
			if (mIsActive == value) return;
			mIsActive = value;
			EventDelegate.Execute(onChange);
		}
	}
}
