using UnityEngine;

public class StarShell : MonoBehaviour {
	public float timer;
	public ParticleSystem flare;
	public ParticleSystem smoke;
	public bool up;
	public bool down;
	public int turnsActive;

	// Use this for initialization
	void Start () {
		timer = 0.0f;
		up = true;
		down = false;
		turnsActive = 5;
		smoke.Play();
	}
	
	void FixedUpdate () {
		//starshell will essentially be a projectile
		//until it reaches a certain altitude, then it will light itself and become stationary
		if (up)
		{
			timer += Time.fixedDeltaTime;
			// After five seconds of climbing the flare pauses and the shell stops rising.
			if (timer > 5.0f)
			{
				flare.Pause();
				up = false;
			}
		}
		else if (down)
		{
			timer += Time.fixedDeltaTime;
			if (!flare.isPlaying)
			{
				flare.Play();
				smoke.Stop();
			}
		}

		// Returns to the pool after ten seconds, but timer only advances while up or down is set.
		if (timer > 10.0f)
		{
			ObjectPoolManager.DestroyPooled(this.gameObject);
		}
	}
}
