using UnityEngine;

/// <summary>
/// A flying strike: it carries one piece of ordnance (a Projectile riding with it, isaircraft)
/// on the heading it was launched on, and drops it when told (DropOrdnance) or by itself over an
/// enemy ship or at the end of its run (forcedrop). Anti-aircraft fire of the ships it passes can bring it down (KillAircraft).
/// When its timerLong runs out it leaves; its action ends with its ordnance, or with it when it let none go.
/// </summary>
public class Aircraft : MonoBehaviour
{
	public Projectile projectile;
	public Vessel takeoffVessel;
	public int whichNavy;
	public float startcameradist;
	public bool bombsAway;
	public bool forcedrop;
	public bool goingDown;
	public ParticleSystem[] smoke = new ParticleSystem[0];
	public float timerLong;
	public float flightTime = 20f;
	public float dropAfter = 12f;
	public float cruiseSpeed = 1.5f;
	AircraftManager manager;
	float flown;
	bool done;
	bool armed;

	void Start()
	{
		bombsAway = false;
		forcedrop = false;
		goingDown = false;
		done = false;
		flown = 0f;
		timerLong = flightTime;
		GetComponent<Rigidbody>().useGravity = false;
		foreach (ParticleSystem trail in smoke)
			trail.Stop();
		if (whichNavy == GameDataManager.playerNavy)
			GameDataManager.playerinair++;
		else
			GameDataManager.enemyinair++;
		manager = GameObject.FindWithTag("UIFunctionsObject").GetComponent<AircraftManager>();
		if (whichNavy == GameDataManager.playerNavy)
			manager.uifunctions.BombRelease.StartTransition("Bring In Forward");
		armed = false;
	}

	// The ordnance is taken once the launch has named the carrier it flies from, at the end of its
	// frame: a pooled aircraft starts again before that.
	void LateUpdate()
	{
		if (armed)
			return;
		armed = true;
		int loadout = whichNavy == 0 ? manager.alliesStrikeLoadout : manager.axisStrikeLoadout;
		if (takeoffVessel != null)
			loadout = takeoffVessel.airwingsource.airWingLoadout[takeoffVessel.airwingsource.currentStrike];
		projectile = ObjectPoolManager.CreatePooled(manager.ordnance[loadout], transform.position, transform.rotation).GetComponent<Projectile>();
		projectile.transform.parent = transform;
		projectile.isaircraft = true;
		projectile.aircraft = this;
		projectile.whichNavy = whichNavy;
		projectile.firingVessel = takeoffVessel;
		projectile.GetComponent<Rigidbody>().isKinematic = true;
	}

	void FixedUpdate()
	{
		if (done)
			return;
		Rigidbody body = GetComponent<Rigidbody>();
		if (goingDown)
		{
			if (transform.position.y < 1000f)
			{
				if (!bombsAway)
					projectile.DestroyProjectile();
				Finish();
			}
			return;
		}
		// Level flight at cruising speed along the heading it was launched on.
		body.velocity = new Vector3(transform.forward.x, 0f, transform.forward.z).normalized * cruiseSpeed;
		flown += Time.deltaTime;
		// Bombs are let go where they fall on a ship, the way they make while falling at the game's
		// 1.6 (GetGunElevationToDistance) ahead, and the wind's drift, pushed as the fall is (its
		// 8 a second against wind / 0.02, Projectile.Update); torpedoes are let go 4 units short of one.
		float dropRange = projectile.weaponType == 3 ? 4f : 0.3f;
		float height = transform.position.y - 1000f;
		Vector3 fall = projectile.weaponType == 3 ? Vector3.zero : body.velocity * Mathf.Sqrt(2f * height / 1.6f) + new Vector3(projectile.windX, 0f, projectile.windY) / 0.02f / 8f * height;
		foreach (Vessel vessel in whichNavy == GameDataManager.playerNavy ? GameDataManager.enemyvesselsonlevel : GameDataManager.playervesselsonlevel)
		{
			if (!vessel.gameObject.activeSelf || vessel.isSinking)
				continue;
			Vector3 offset = vessel.transform.position - transform.position - fall;
			if (!bombsAway && new Vector3(offset.x, 0f, offset.z).magnitude < dropRange)
			{
				forcedrop = true;
				DropOrdnance();
			}
			// Within 10 units a ship's anti-aircraft fire has its rating in hundredths a second to hit.
			if (Vector3.Distance(vessel.transform.position, transform.position) < 10f
				&& Random.value < vessel.shipData.antiAircraftValues.z * 0.01f * Time.deltaTime)
			{
				KillAircraft();
				return;
			}
		}
		if (!bombsAway && flown > dropAfter)
		{
			forcedrop = true;
			DropOrdnance();
		}
		timerLong -= Time.deltaTime;
		if (timerLong <= 0f)
			Finish();
	}

	/// <summary>
	/// Lets the ordnance go with the aircraft's way on it; the aircraft turns for home soon after.
	/// </summary>
	public void DropOrdnance()
	{
		if (bombsAway || goingDown)
			return;
		bombsAway = true;
		projectile.transform.parent = null;
		projectile.isaircraft = false;
		projectile.cameraFollowObject = whichNavy == GameDataManager.playerNavy;
		Rigidbody body = projectile.GetComponent<Rigidbody>();
		body.isKinematic = false;
		body.velocity = GetComponent<Rigidbody>().velocity;
		timerLong = Mathf.Min(timerLong, 2f);
	}

	/// <summary>
	/// Shot down or crashed: it trails smoke and falls into the sea.
	/// </summary>
	public void KillAircraft()
	{
		if (goingDown)
			return;
		goingDown = true;
		foreach (ParticleSystem trail in smoke)
			trail.Play();
		GetComponent<Rigidbody>().useGravity = true;
	}

	void Finish()
	{
		done = true;
		if (whichNavy == GameDataManager.playerNavy)
			GameDataManager.playerinair--;
		else
			GameDataManager.enemyinair--;
		// Ordnance let go ends the action itself when it is done (Projectile.DestroyProjectile);
		// ordnance never let go goes back with the aircraft.
		if (!bombsAway)
		{
			GameDataManager.ActionDone = true;
			ObjectPoolManager.DestroyPooled(projectile.gameObject);
		}
		takeoffVessel = null;
		ObjectPoolManager.DestroyPooled(gameObject);
	}
}
