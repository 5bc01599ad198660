/*
 * Switches emission on or off for each assigned, non-null particle system.
 */
using UnityEngine;

public class EffectParticle : MonoBehaviour
{
	public ParticleSystem[] particleSystems;

	public void enable(bool b) {
		foreach (var item in particleSystems) {
			if (item != null) {
				item.enableEmission = b;
			}
		}
	}

}
