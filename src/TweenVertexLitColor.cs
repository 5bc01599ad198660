/*
 * Tweens a UITexture's material between two sets of main colour, specular colour and shininess,
 * using UITweener's timing. Awake caches the material and copies the underscore-prefixed inspector
 * fields into the tweener's curve, delay, duration, style and time-scale settings. Begin starts a
 * tween from the material's current values toward the given targets.
 */
using UnityEngine;

public class TweenVertexLitColor : UITweener {
    [HideInInspector]
    public Material material;

    public Color mainColorStart;
    public Color specColorStart;
    public float shininessStart;

    public Color mainColorEnd;
    public Color specColorEnd;
    public float shininessEnd;

    public AnimationCurve _curve;
    public float _delay;
    public float _duration;
    public Style _style;
    public bool _ignoreTimeScale;

    void Awake() {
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

    protected override void OnUpdate(float factor, bool isFinished) {
        material.SetColor("_Color", Color.Lerp(mainColorStart, mainColorEnd, factor));
        material.SetColor("_SpecColor", Color.Lerp(specColorStart, specColorEnd, factor));
        // Shininess stays within 0.1 to 1 whatever the end values are. For example, with start 0
        // and end 2, factor 0.25 gives 0.5, while factor 0.02 gives 0.04, which is raised to 0.1.
        material.SetFloat("_Shininess", Mathf.Clamp(Mathf.Lerp(shininessStart, shininessEnd, factor), 0.1f, 1));
    }

    static public TweenVertexLitColor Begin(GameObject go, float duration, Color main, Color spec, float shini) {
        TweenVertexLitColor comp = UITweener.Begin<TweenVertexLitColor>(go, duration);

        comp.mainColorStart = comp.material.GetColor("_Color");
        comp.specColorStart = comp.material.GetColor("_SpecColor");
        comp.shininessStart = comp.material.GetFloat("_Shininess");
        comp.mainColorEnd = main;
        comp.specColorEnd = spec;
        comp.shininessEnd = shini;

        // A zero or negative duration applies the end values at once and disables the tweener, so
        // it never runs.
        if (duration <= 0) {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
