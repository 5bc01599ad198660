using UnityEngine;

/// <summary>
/// A renderer of the runner and the materials it wears: normal, invisible (or invincible) and
/// winged.
/// </summary>
[System.Serializable]
public class DynamicMat
{
	public Renderer renderer;
	public Material matNormal;
	public Material matInvisible;
	public Material matWing;
}
