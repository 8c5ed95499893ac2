/*
 * Moves a launched aircraft away with a random sideways and upward push. It sets ActionDone once
 * after three seconds and, after six, hides the air wing and returns to the pool.
 */
using UnityEngine;

public class LaunchAircraft : MonoBehaviour {
	public float timer;
	public float xdirection;
	public float ydirection;
	public Vector3 crashDown;
	public bool endedTurn;
	public AirwingSource launchedAirwing;
	public float catapultHeight;

	// Use this for initialization
	void Start () {
		timer = 0f;
		// xdirection lies in 0 to 0.5 with a random sign, so 0.4 may become -0.4.
		xdirection = Random.value/2f;
		ydirection = Random.Range(0.1f,0.3f);
		if (Random.value < 0.5f) {
			xdirection *= -1f;
		}
		crashDown = new Vector3(xdirection,ydirection,0f);
		endedTurn = false;
	}
	
	void FixedUpdate () {
		// Leaving the HUD removes the aircraft at once, before the timers run.
		if (!GameDataManager.HUDActive) {
			ObjectPoolManager.DestroyPooled(gameObject);
			return;
		}
		timer += Time.fixedDeltaTime;
		if ((!endedTurn)&&(timer > 3f)) {
			GameDataManager.ActionDone = true;
			endedTurn = true;
		}
		if (timer > 6f) {
			launchedAirwing.HideAirwing();
			ObjectPoolManager.DestroyPooled(gameObject);
		}
		else if (timer > 1f) {
			GetComponent<Rigidbody>().AddRelativeForce(crashDown.x*Time.deltaTime* 20f, crashDown.y*Time.deltaTime* 10f, 0f);
		}
		Quaternion targetRotation = this.transform.rotation;
		// The look rotation is set only for a nonzero velocity, because looking along a zero
		// vector is undefined.
		if (GetComponent<Rigidbody>().velocity != Vector3.zero) {
			targetRotation.SetLookRotation (GetComponent<Rigidbody>().velocity);
		}
		transform.rotation = targetRotation;
	}
}
