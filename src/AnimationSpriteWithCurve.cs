/*
 * Plays a frame animation on a sprite. On wake it collects the atlas sprite names that start with
 * the prefix (all names if the prefix is empty) and sorts them. Each frame it evaluates the curve
 * at elapsed time divided by time, and uses the truncated result as an index into that list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Animates a sprite using the provided curve.
/// </summary>

public class AnimationSpriteWithCurve : MonoBehaviour
{
	public AnimationCurve curve;
	public float time;
	public string namePrefix;
	public bool loop;

	private UISprite _sprite;
	private float _timer = 0f;
	private List<string> _spriteNames = new List<string> ();
	
	void Awake ()
	{
		_sprite = GetComponent<UISprite> ();
		var list = _sprite.atlas.spriteList;

		for (int i = 0, imax =list.Count; i < imax; ++i) {
			var sprite = list [i];
			if (string.IsNullOrEmpty (namePrefix) || sprite.name.StartsWith (namePrefix)) {
				_spriteNames.Add (sprite.name);
			}
		}
		_spriteNames.Sort ();
	}

	// Update is called once per frame
	void Update ()
	{
		_timer += Time.deltaTime;
		if (_timer >= time) {
			if (loop) {
				_timer -= time;
			} else {
				return;
			}
		}

		// The cast truncates toward zero, so 2.9 shows entry 2. Out-of-range values are clamped to
		// the first or last name.
		int curveVal = (int)curve.Evaluate(_timer / time);

		_sprite.spriteName = _spriteNames [Mathf.Clamp(curveVal, 0, _spriteNames.Count - 1)];
	}
}
