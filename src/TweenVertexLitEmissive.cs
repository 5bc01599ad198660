/*
 * Tweens the _Emission colour of a UITexture's material from one colour to another. Awake caches
 * the material and copies the underscore-prefixed inspector fields into the tweener settings.
 * Begin starts from the material's current emission and moves toward the given colour.
 */
using UnityEngine;

public class TweenVertexLitEmissive : UITweener
{
	[HideInInspector]
	public Material material;
	
	public Color emissiveColorStart;
	
	public Color emissiveColorEnd;
	
	public AnimationCurve _curve;
    public float _delay;
    public float _duration;
    public Style _style;
    public bool _ignoreTimeScale;
	
	void Awake()
	{
		material = GetComponent<UITexture>().material;
		
		this.animationCurve = _curve;
        this.delay = _delay;
        this.duration = _duration;
        this.style = _style;
        ignoreTimeScale = _ignoreTimeScale;
	}
	/// <summary>
	/// Tween's update function.
	/// </summary>
	
	protected override void OnUpdate (float factor, bool isFinished)
	{
		material.SetColor("_Emission", Color.Lerp(emissiveColorStart, emissiveColorEnd, factor));
	}
	
	static public TweenVertexLitEmissive Begin (GameObject go, float duration, Color emis)
	{
		TweenVertexLitEmissive comp = UITweener.Begin<TweenVertexLitEmissive>(go, duration);
		
		comp.emissiveColorStart = comp.material.GetColor("_Emission");
		comp.emissiveColorEnd = emis;
		
		// With no positive duration, the end colour is applied immediately and the tweener stays
		// disabled.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
