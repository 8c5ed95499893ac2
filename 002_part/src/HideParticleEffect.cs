/*
 * Only holds a particle renderer reference and has no behaviour of its own.
 */
using UnityEngine;

public class HideParticleEffect : MonoBehaviour {
	public ParticleRenderer smokeRenderer;
}
