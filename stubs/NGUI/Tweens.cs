// Small working replacement for the NGUI 3.x UI library (old API), which can't be had: tweens that run
// over their duration each frame and fire onFinished, UIPlayTween playing the tweens of its group, and
// EventDelegate, as the game's scripts use them.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
}

/// <summary>A callback kept in a list (onFinished, onChange) and run by Execute.</summary>
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>A one-shot delegate leaves its list once it has run.</summary>
	public bool oneShot;

	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public bool Execute()
	{
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	/// <summary>Runs every delegate of the list; a delegate may add to or remove from the list while it runs.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}

	/// <summary>Adds the callback unless the list already holds it.</summary>
	public static void Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		for (int i = 0; i < list.Count; ++i)
			if (list[i] != null && list[i].mCallback == callback) return;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
	}
}

/// <summary>
/// Base of tweens: moves a factor from 0 to 1 (or back) over duration seconds after delay, shaped by
/// animationCurve, and hands it to OnUpdate each frame. A Once tween disables itself at the end and runs onFinished.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[System.NonSerialized] bool mStarted = false;
	[System.NonSerialized] float mStartTime = 0f;
	[System.NonSerialized] float mDuration = 0f;
	[System.NonSerialized] float mAmountPerDelta = 1000f;
	[System.NonSerialized] float mFactor = 0f;

	/// <summary>Factor change per second, signed by the direction of play.</summary>
	public float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs((duration > 0f) ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

	protected virtual void Start() { Update(); }

	protected void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;

		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		mFactor += amountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);

			// Stays on only if a callback above started it again.
			if (duration == 0f || (mFactor == 1f && mAmountPerDelta > 0f || mFactor == 0f && mAmountPerDelta < 0f))
				enabled = false;

			EventDelegate.Execute(onFinished);
		}
		else Sample(mFactor, false);
	}

	/// <summary>Applies the tween at the given factor (0..1) through the curve.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		OnUpdate((animationCurve != null) ? animationCurve.Evaluate(val) : val, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void Play() { Play(true); }

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	/// <summary>Plays from the current factor towards 1 (forward) or 0 (reverse).</summary>
	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
		Update();
	}

	/// <summary>Goes back to the start of the current direction; the delay counts again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = (amountPerDelta < 0f) ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Plays the other way from where it is.</summary>
	public void Toggle()
	{
		if (mFactor > 0f) mAmountPerDelta = -amountPerDelta;
		else mAmountPerDelta = Mathf.Abs(amountPerDelta);
		enabled = true;
	}

	/// <summary>Finds the group-0 tween of type T on go (adding one if none), and starts it from 0 over duration.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp != null && comp.tweenGroup != 0)
		{
			comp = null;
			foreach (T c in go.GetComponents<T>())
			{
				if (c != null && c.tweenGroup == 0)
				{
					comp = c;
					break;
				}
			}
		}
		if (comp == null) comp = go.AddComponent<T>();

		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.mAmountPerDelta);
		comp.style = Style.Once;
		comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
		comp.enabled = true;

		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Tweens the alpha of the panel on its object, else of the first widget on it or below it.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float alpha
	{
		get
		{
			UIRect r = Target();
			return (r != null) ? r.alpha : 0f;
		}
		set
		{
			UIRect r = Target();
			if (r != null) r.alpha = value;
		}
	}

	UIRect Target()
	{
		UIRect r = GetComponent<UIPanel>();
		if (r == null) r = GetComponentInChildren<UIWidget>();
		return r;
	}

	protected override void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }
}

/// <summary>Tweens the colour of the first widget on its object or below it.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color color
	{
		get
		{
			UIWidget w = GetComponentInChildren<UIWidget>();
			return (w != null) ? w.color : Color.black;
		}
		set
		{
			UIWidget w = GetComponentInChildren<UIWidget>();
			if (w != null) w.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }

	/// <summary>Tweens go's colour from its current one to color over duration.</summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Tweens the local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}

/// <summary>Moves, rotates and scales its object from one transform's place to another's.</summary>
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	[System.NonSerialized] bool mCached;
	[System.NonSerialized] Vector3 mPos;
	[System.NonSerialized] Quaternion mRot;
	[System.NonSerialized] Vector3 mScale;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null) return;
		Transform t = transform;
		if (!mCached)
		{
			// With no "from", the tween starts from where the object was when it first ran.
			mCached = true;
			mPos = t.position;
			mRot = t.rotation;
			mScale = t.localScale;
		}
		Vector3 pos = (from != null) ? from.position : mPos;
		Vector3 scale = (from != null) ? from.localScale : mScale;
		Quaternion rot = (from != null) ? from.rotation : mRot;
		t.position = pos * (1f - factor) + to.position * factor;
		t.localScale = scale * (1f - factor) + to.localScale * factor;
		t.rotation = Quaternion.Slerp(rot, to.rotation, factor);
	}
}

/// <summary>
/// Plays every tween of tweenGroup on tweenTarget (and its children when includeChildren) in playDirection,
/// and runs onFinished once all of them are done.
/// </summary>
public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup = 0;
	public AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Forward;
	public bool resetOnPlay = false;
	public bool includeChildren = false;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[System.NonSerialized] int mActive = 0;

	public void Play(bool forward)
	{
		mActive = 0;
		GameObject go = (tweenTarget == null) ? gameObject : tweenTarget;

		// A hidden target is left alone.
		if (!go.activeInHierarchy) return;

		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		if (playDirection == AnimationOrTween.Direction.Reverse) forward = !forward;

		foreach (UITweener tw in tweens)
		{
			if (tw.tweenGroup != tweenGroup) continue;
			++mActive;
			EventDelegate.Add(tw.onFinished, OnFinished, true);
			if (playDirection == AnimationOrTween.Direction.Toggle)
			{
				tw.Toggle();
			}
			else
			{
				if (resetOnPlay) tw.ResetToBeginning();
				tw.Play(forward);
			}
		}
	}

	void OnFinished()
	{
		if (--mActive == 0) EventDelegate.Execute(onFinished);
	}
}
