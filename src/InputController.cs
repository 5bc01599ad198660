using UnityEngine;

/// <summary>
/// Turns touches into swipes (a drag past swipeDistance pixels, by its main direction) and double
/// taps (two taps within doubleTapTime seconds).
/// </summary>
public class InputController : MonoBehaviour
{
	public enum inputAction
	{
		swipeLeft,
		swipeRight,
		swipeUp,
		swipeDown,
		doubleTap
	}

	public delegate void InputEventHandler(inputAction action);
	public static event InputEventHandler InputEvent;

	public float swipeDistance = 50f;
	public float doubleTapTime = 0.3f;

	private Vector2 _touchStart;
	private bool _swiped;
	private float _lastTapTime = -10f;

	void Update()
	{
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			Vector2 delta = touch.position - _touchStart;
			if (touch.phase == TouchPhase.Began)
			{
				_touchStart = touch.position;
				_swiped = false;
			}
			else if (!_swiped && delta.magnitude >= swipeDistance
				&& (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Ended))
			{
				// One swipe per touch, sent as soon as the drag is long enough.
				_swiped = true;
				if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
					raise(delta.x < 0 ? inputAction.swipeLeft : inputAction.swipeRight);
				else
					raise(delta.y < 0 ? inputAction.swipeDown : inputAction.swipeUp);
			}
			else if (!_swiped && touch.phase == TouchPhase.Ended)
			{
				if (Time.time - _lastTapTime <= doubleTapTime)
				{
					_lastTapTime = -10f;
					raise(inputAction.doubleTap);
				}
				else
				{
					_lastTapTime = Time.time;
				}
			}
		}
	}

	void raise(inputAction action)
	{
		if (InputEvent != null)
			InputEvent(action);
	}
}
