using UnityEngine;

/// <summary>
/// Gives the particles the scene's current white level once, at start.
/// </summary>
public class SetParticleWhiteLevel : MonoBehaviour {

	public ParticleSystem particle;

	// Use this for initialization
	void Start () {
		particle.startColor = Environment.whiteLevel;
	}
}
