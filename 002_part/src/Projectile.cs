/*
 * Drives one pooled projectile from launch to removal. Start resets its per-shot state and reads
 * wind and volume from GameDataManager. FixedUpdate steers running and guided weapons. Update
 * applies wind and gravity forces, detects the water plane at y 1000, fires splash, explosion and
 * blast effects, spawns star shells and moves the follow camera. Behaviour branches on weaponType:
 * type 0 runs along a depth like a torpedo, and type 3 turns into a pooled Torpedo when it reaches
 * the water. CreateBlastEffect expands the shared Blastzone once and records the fall of shot,
 * while DestroyProjectile resets the blast zone, counts finished torpedoes and ends the action or
 * turn before pooling the object.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class Projectile : MonoBehaviour {

	public GameObject splashLarge;
	public GameObject splashMedium;
	public GameObject splashSmall;
	public GameObject torpedoPlume;
	public GameObject[] Explosion;
	public GameObject Puff;
	public GameObject Torpedo;
	public GameObject torpedoGuidance;
	/// <summary>
	/// Zero until the projectile has hit water or a target; it gates wind force, forward running
	/// and the water-splash branch.
	/// </summary>
	public int alreadyHit;
	public bool waterHit;
	public float torpedoDrift;
	/// <summary>
	/// A value from 1 to 9 makes Update or FixedUpdate create the explosion and then set it to 10;
	/// at 10 or more, Update only holds velocity at zero.
	/// </summary>
	public int explodeSprite;
	public int weaponType;
	public int whichNavy;
	public float projectileCalibre;
	public float projectileDamageModifier;
	public float projectileArmorPiercing;
	public float projectileThroughDeck;
	public Vector3 startPosition;
	public float launchAngle;
	private Vector3 currentPosition;
	private float timer;
	private float waketimer;
	/// <summary>
	/// Lifetime countdown in seconds; Update calls DestroyProjectile once it is no longer above
	/// zero, and impacts cut it to 5 seconds so the effects can play out.
	/// </summary>
	public float timerProjectile;
	public bool DoOnce;
	public bool DoOnce2;
	public bool DoOnce3;
	public bool hasTDC;
	public bool hasDetonators;
	public float xdestroy;
	public Rigidbody projectilebody;
	public bool landhit;
	public Renderer projectilerenderer;
	public bool shellfollow;
	public bool shellwhistle;
	public AudioClip whistle;
	public AudioSource projectileaudio;
	public float projectilepitch;
	public BoxCollider shellbox;
	public float windX;
	public float windY;
	public Blastzone blastzone;
	public bool isaircraft;
	public Aircraft aircraft;
	public bool cameraSet;

	/// <summary>
	/// Index into the slot arrays that DestroyProjectile marks as used when the torpedo is
	/// finished.
	/// </summary>
	public int torpedoID;
	public bool guidanceActive;
	public bool isLandBased;
	public UIFunctions uifunctions;
	public Vector3 targetposition;
	public float torpedoSpeed = 0.5f;
	public float torpedoTurnSpeed = 0.6f;
	public Vessel firingVessel;
	public bool secondaryShell;
	public bool cameraFollowObject;
	public bool torpedoSplash;
	public float torpedoTotalRunTime;
	public ParticleSystem trail;
	public Renderer wakeSurfaceRenderer;
	public float runDepth;
	public int torpdepthdirection;
	/// <summary>
	/// Set in Start for type 0, so the first DestroyProjectile call for a land-based torpedo is not
	/// counted in torpsDone.
	/// </summary>
	public bool initialRun;
	public bool starShell;
	public GameObject starshellObject;
	public float starHeight;

	void Start(){
		if (isLandBased) {
			// Only land-based projectiles look uifunctions up here; the other branches that use it
			// need the field already assigned.
			uifunctions = GameObject.FindWithTag ("UIFunctionsObject").GetComponent<UIFunctions> ();
		}
		cameraSet = false;
		if (weaponType == 2) {
			// Type 2 starts with cameraSet true, so Update never runs the one-time camera setup
			// for it.
			cameraSet = true;
		}
		if (torpedoGuidance != null) {
			torpedoGuidance.transform.localRotation = Quaternion.identity;
		}
		projectilerenderer.enabled = true;
		blastzone.Start ();
		if (name == "depthcharge1" || name == "depthcharge2") {
			projectilerenderer.enabled = false;
		}
		windX = GameDataManager.windX;
		windY = GameDataManager.windY;
		if (weaponType == 1) {
			// Type 1 shells keep the wind only when fired by the player's navy with windOnShells
			// on; every other case zeroes both components.
			if (whichNavy != GameDataManager.playerNavy) {
				windX = 0f;
				windY = 0f;
			} else {
				if (!GameDataManager.windOnShells) {
					windX = 0f;
					windY = 0f;
				}
			}
		}
		if (weaponType == 1 || weaponType == 2 || weaponType == 4 || weaponType == 0) {
			if (name != "depthcharge1" && name != "depthcharge2") {
				GetComponent<AudioSource> ().volume = GameDataManager.currentvolume;
			}
		}
		shellfollow = false;
		shellwhistle = false;
		landhit = false;
		DoOnce = false;
		DoOnce2 = false;
		DoOnce3 = false;

		// The launch point is later used by CreateBlastEffect to measure the range of the shot.
		startPosition = transform.position;
		int actionNum = GameDataManager.CurrentAction;
		alreadyHit = 0;
		explodeSprite = 0;
		waterHit = false;
		projectileThroughDeck = 0f;
		timer = 0.4f;
		timerProjectile = 103f;
		// Negative weapon types get no delay timer and a 60 second lifetime instead of 103.
		if (weaponType < 0) {
			timer = 0f;
			timerProjectile = 60f;
		}
		if (weaponType == 0) {
			// Ties the lifetime to torpedoSpeed; for example, the default 0.5 gives 0.5 / 6.67 ≈
			// 0.075.
			timerProjectile = torpedoSpeed / 6.67f;
			trail.Play ();
			// The wake starts invisible with a multiplier of 0, and FixedUpdate ramps it up.
			wakeSurfaceRenderer.material.SetFloat ("_MMultiplier", 0f);
			wakeSurfaceRenderer.material.SetColor ("_Color", Environment.whiteLevel);
			initialRun = true;
		} else if (weaponType == 5) {
			trail.Play ();
		}
		// Gives a burst height between 1001.75 and 1002.75, about 2 units above the water plane,
		// with jitter so bursts differ.
		starHeight = 1002.25f + UnityEngine.Random.Range (-0.5f, 0.5f);
	}

	void FixedUpdate () {
		// Torpedo movement starts only after Update has made its entry splash.
		if (weaponType == 0 && torpedoSplash) {
			float mMultiplier = wakeSurfaceRenderer.material.GetFloat ("_MMultiplier");
			if (alreadyHit == 0) {
				// Moves forward 1.5 units per second; Slerp with t = 1 snaps straight to the
				// yaw-only rotation, levelling pitch and roll.
				transform.Translate (Vector3.forward * Time.deltaTime * 1.5f);
				transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.Euler (0f, transform.eulerAngles.y, 0f), 1f);
			} else {
				// After a hit, the wake multiplier fades by 0.5 per second.
				wakeSurfaceRenderer.material.SetFloat ("_MMultiplier", mMultiplier - 0.5f * Time.fixedDeltaTime);
			}
			if (guidanceActive) {
				torpedoGuidance.transform.LookAt (targetposition);
				float angleY = torpedoGuidance.transform.localEulerAngles.y;
				// The guidance child is aimed at targetposition, and the body turns at most
				// torpedoTurnSpeed × 1.5 degrees per step toward it; the default 0.6 gives 0.9
				// degrees.
				transform.rotation = Quaternion.RotateTowards (transform.rotation, torpedoGuidance.transform.rotation, torpedoTurnSpeed * 1.5f);
				// Guidance stops once the heading is within 0.02 degrees of the aim or the target
				// point is closer than 1 unit.
				if (Vector3.Angle (transform.forward, torpedoGuidance.transform.forward) < 0.02f || Vector3.Distance (transform.position, targetposition) < 1f) {
					guidanceActive = false;
				}
			} else {
				// While unguided, the wake brightens by 0.1 per second up to the red channel of
				// Environment.whiteLevel.
				if (mMultiplier < Environment.whiteLevel.r) {
					wakeSurfaceRenderer.material.SetFloat ("_MMultiplier", mMultiplier + 0.1f * Time.fixedDeltaTime);
				}
			}
			// Run time drains at 1.5 per second, the same factor as the forward speed, so a run
			// time of 30 lets the torpedo travel about 30 units.
			torpedoTotalRunTime -= Time.deltaTime * 1.5f;
			if (torpedoTotalRunTime <= 0f && timerProjectile > 0f) {
				DestroyProjectile ();
			}
		} else if (weaponType == 5 && alreadyHit == 0 && guidanceActive) {
			Vector3 position = this.targetposition - base.transform.position;
			// The guidance child turns toward the target by at most 0.1 radians per second.
			float maxRadiansDelta = 0.1f * Time.fixedDeltaTime;
			Vector3 guidanceForward = Vector3.RotateTowards (this.torpedoGuidance.transform.forward, position, maxRadiansDelta, 0f);
			this.torpedoGuidance.transform.rotation = Quaternion.LookRotation (guidanceForward);
			float angleY = this.torpedoGuidance.transform.localEulerAngles.y;
			float angleX = this.torpedoGuidance.transform.localEulerAngles.x;
			// Euler angles come back in the range 0 to 360; mapping values above 180 to negatives
			// gives signed offsets, so 350 becomes -10 and the force can steer either way.
			if (angleY > 180f) {
				angleY -= 360f;
			}
			if (angleX > 180f) {
				angleX -= 360f;
			}
			// The yaw offset (× 2) pushes sideways and the pitch offset (× 4) pushes vertically,
			// with the sign flipped because a positive x angle pitches the nose down.
			base.GetComponent<Rigidbody> ().AddRelativeForce (angleY * Time.fixedDeltaTime * 2f, -angleX * Time.fixedDeltaTime * 4f, 0f);
		}
	}

	// Update is called once per frame
	void Update () {
		if (timerProjectile > 0f) {
			// Once the countdown reaches zero, DestroyProjectile is called on every frame until
			// the object leaves the pool.
			timerProjectile -= Time.deltaTime;
		} else {
			DestroyProjectile ();
		}
		if (isaircraft) {
			blastzone.transform.position = transform.position;
		}
		// An exploded or water-hit projectile is frozen and skips everything below, including the
		// HUD check and camera code, until its timer removes it.
		if (explodeSprite >= 10 || waterHit) {
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			return;
		}
		if (weaponType == 0 && alreadyHit == 0) {
			// The torpedo dives at 0.2 per second toward runDepth or climbs at 0.03 per second,
			// depending on torpdepthdirection; the 0.01 band stops the climb just short of
			// runDepth.
			if (transform.position.y > runDepth && torpdepthdirection == -1) {
				transform.Translate (Vector3.up * -0.2f * Time.deltaTime);
			} else if (transform.position.y < runDepth - 0.01f && torpdepthdirection == 1) {
				transform.Translate (Vector3.up * 0.03f * Time.deltaTime);
			}
			if (!torpedoSplash) {
				// The first frame below the water plane makes the entry splash and stops the
				// rigidbody, so FixedUpdate's translation takes over movement.
				if (transform.position.y < 1000f) {
					TorpedoSplash (projectilerenderer.transform.position);
					torpedoSplash = true;
					GetComponent<Rigidbody>().velocity = Vector3.zero;
				}
			}
		}
		currentPosition = transform.position;
		int actionNum = GameDataManager.CurrentAction;

		Quaternion newRotation = transform.rotation;
		// Above water the nose follows the velocity; a zero velocity is skipped because
		// LookRotation needs a nonzero direction.
		if (currentPosition.y > 1000f && GetComponent<Rigidbody>().velocity != Vector3.zero) {
			newRotation.SetLookRotation (GetComponent<Rigidbody> ().velocity);
			transform.rotation = newRotation;
		}

		if (weaponType > 0) {
			if (explodeSprite != 0 && explodeSprite < 10) {
				// Aircraft skip the explosion here but still return early.
				if (!isaircraft) {
					CreateExplosionEffect (projectileCalibre);
					explodeSprite = 10;
					CreateBlastEffect (currentPosition);
				}
				return;
			}
			if (alreadyHit == 0) {
				if (!guidanceActive) {
					// Unguided airborne projectiles get the wind plus a steady downward force of
					// -8 per second; wind is divided by 0.02, so a windX of 0.01 adds 0.5 ×
					// deltaTime.
					GetComponent<Rigidbody> ().AddForce (windX / 0.02f * Time.deltaTime, -8f * Time.deltaTime, windY / 0.02f * Time.deltaTime);
				}
			}
			// Using 999.98 leaves a small margin below the plane before a water hit counts.
			if (currentPosition.y < 999.98f && !waterHit) {
				if (isaircraft) {
					CreateSplashEffect (projectileCalibre);
					waterHit = true;
					alreadyHit = 1;
					projectileThroughDeck = 0f;
					CreateBlastEffect (currentPosition);
					return;
				} else {
					// Types 1, 2 and 5 splash once, with the splash sized by calibre, and then
					// stop.
					if ((weaponType < 3) || (weaponType == 5)) {
						if (alreadyHit == 0) {
							CreateSplashEffect (projectileCalibre);
							waterHit = true;
							alreadyHit = 1;
							projectileThroughDeck = 0f;
							CreateBlastEffect (currentPosition);
							return;
						} 
					} else if ((weaponType == 3)) {
						// A dropped torpedo hands over to a running Torpedo placed on the surface
						// with the same heading, pushes it forward and returns itself to the pool.
						GameObject waterTorpedo = ObjectPoolManager.CreatePooled (Torpedo, (new Vector3 (currentPosition.x, 1000f, currentPosition.z)), Quaternion.Euler (0f, newRotation.eulerAngles.y, newRotation.eulerAngles.z));
						TorpedoSplash(currentPosition);
						waterTorpedo.GetComponent<Rigidbody>().AddRelativeForce(Vector3.forward * 50f);
						GetComponent<Rigidbody>().velocity = Vector3.zero;
						ObjectPoolManager.DestroyPooled(gameObject);
						// The new torpedo becomes the current projectile of type 0 and is
						// registered with the aircraft manager through uifunctions.
						GameDataManager.currentProjectile = waterTorpedo;
						GameDataManager.currentProjectileType = 0;
						uifunctions.aircraftmanager.AddAerialTorpedo(waterTorpedo.GetComponent<Projectile>());
					} else if ((weaponType == 4)) {
						// Type 4 explodes on the surface and is removed at once.
						ObjectPoolManager.CreatePooled (Explosion [0], (new Vector3 (currentPosition.x, 1000f, currentPosition.z)), Quaternion.identity);
						DestroyProjectile ();
					}
					// Types 1 and 2 that are already marked as hit still get the blast effect
					// below water; the expand guard in CreateBlastEffect keeps the shot record to
					// one pass.
					if (weaponType > 0 && weaponType < 3 && alreadyHit < 2) {
						CreateBlastEffect (currentPosition);
						return;
					}
				}
			}
		}
		if (weaponType == 0 || weaponType == 5) {
			if (explodeSprite != 0 && explodeSprite < 10) {
				// A calibre of 0 selects the torpedo plume; the 5 second timer lets the effects
				// finish before the object is pooled.
				CreateSplashEffect (0f);
				explodeSprite = 10;
				timerProjectile = 5f;
				CreateBlastEffect(currentPosition);
				trail.Stop ();
			}
		}
		if (weaponType < 0 && explodeSprite != 0 && explodeSprite < 10) {
			timerProjectile = 5f;
			CreateExplosionEffect (projectileCalibre);
			explodeSprite = 10;
		}
		// With the HUD off, any projectile that reaches this point is stopped and returned to the
		// pool at once.
		if (!GameDataManager.HUDActive) {
			GetComponent<Rigidbody> ().velocity = Vector3.zero;
			ObjectPoolManager.DestroyPooled (gameObject);
			return;
		}
		if (weaponType == 1) {
			if (GetComponent<Rigidbody> ().velocity.y < 0f) {
				if (starShell) {
					// A star shell bursts on its way down once it falls below starHeight.
					if (transform.position.y < starHeight) {
						UIFunctions.autoNextTimer = 3f;
						GameObject starShellCurrent = ObjectPoolManager.CreatePooled (starshellObject, transform.position, Quaternion.Euler (0f, GameDataManager.smokeAngle, 0f));
						if (GameDataManager.followIJN) {
							ManualCameraZoom.target = starShellCurrent.transform;
						}
						firingVessel.uifunctions.StarShell (transform.position);
						// Grows combatai.starshells by one, copying the old entries and appending
						// the new StarShell; for example, 2 entries become 3.
						int ssLength = firingVessel.uifunctions.combatai.starshells.Length;
						StarShell[] starshells = new StarShell[ssLength + 1];
						for (int i = 0; i < ssLength; i++) {
							starshells [i] = firingVessel.uifunctions.combatai.starshells [i];
						}
						starshells [starshells.Length - 1] = starShellCurrent.GetComponent<StarShell> ();
						firingVessel.uifunctions.combatai.starshells = starshells;
						firingVessel.uifunctions.SetStarshellLight ();
						DestroyProjectile ();
						return;
					}
				}
				if (!shellwhistle) {
					// Heavier shells whistle lower; a calibre of 8 gives a pitch of 0.9 and 16
					// gives 0.8.
					projectileaudio.pitch = 1f - projectileCalibre / 80f;
					projectileaudio.PlayOneShot (whistle);
					shellwhistle = true;
				}
				if (!shellfollow) {
					shellfollow = true;
				}
			}
		}
		// All camera following below needs followIJN.
		if (!GameDataManager.followIJN) {
			return;
		}
		// Shells are followed only on the way down, after the frame that set shellfollow.
		if (weaponType == 1) {
			if (GetComponent<Rigidbody> ().velocity.y > 0f) {
				return;
			}
			if (!shellfollow) {
				return;
			}
		}
		if (name == "depthcharge1" || name == "depthcharge2") {
			return;
		}
		if (isaircraft) {
			return;
		}
		if (cameraFollowObject) {
			// The first followed frame optionally matches the camera yaw to the projectile's
			// heading.
			if (!cameraSet) {
				if (GameDataManager.followIJNAutoRotate) {
					ManualCameraZoom.x = transform.rotation.eulerAngles.y;
				}
				if (GameDataManager.followIJN) {
					ManualCameraZoom.target = transform;
				}
				cameraSet = true;
			}
			if (alreadyHit == 0) {
				ManualCameraZoom.target = transform;
			} 
			// Calls the camera's LateUpdate directly so it tracks the projectile within this
			// frame.
			GameDataManager.manualcamerazoom.LateUpdate ();
			return;
		}
		if (weaponType == 1 || weaponType == 0) {
			return;
		}
		if (GameDataManager.followIJN) {
			if (cameraFollowObject) {
				ManualCameraZoom.target = transform;
				GameDataManager.manualcamerazoom.LateUpdate ();
			}
		}
	}

	public void DestroyProjectile(){
		// Collapses the shared Blastzone back to its starting state so the pooled object can be
		// reused.
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		blastzone.expand = false;
		blastzone.collisionvolume.radius = 0.01f;
		blastzone.superstructurehit = false;
		blastzone.bouyancyhit = false;
		blastzone.damagedealt = false;
		blastzone.decalApplied = false;
		if (isaircraft) {
			// Aircraft only get their long timer set here and are not pooled by this method.
			aircraft.timerLong = 2f;
			return;
		}
		if (weaponType == 0) {
			if (!isLandBased) {
				// Every call counts one more finished torpedo for the firing vessel's combat AI.
				firingVessel.uifunctions.combatai.torpsDone++;
				// A torpedo that missed but still has run time is disabled in place, with the
				// script, box and blast collider off and the trail paused, instead of being
				// pooled; otherwise its slot is marked used and it is pooled.
				if (alreadyHit == 0 && torpedoTotalRunTime > 0f) {
					guidanceActive = false;
					trail.Pause ();
					enabled = false;
					shellbox.enabled = false;
					blastzone.collisionvolume.enabled = false;
				} else {
					shellbox.enabled = true;
					blastzone.collisionvolume.enabled = true;
					firingVessel.torpedoSource.torpedoSlotsUsed[torpedoID] = true;
					ObjectPoolManager.DestroyPooled (gameObject);
				}
				// Once torpsDone reaches totalTorpsinWater the action ends, and the player's turn
				// ends too if the torpedoes were theirs.
				if (firingVessel.uifunctions.combatai.torpsDone >= firingVessel.uifunctions.combatai.totalTorpsinWater) {
					CompleteAction ();
					GameDataManager.ActionDone = true;
					if (whichNavy == GameDataManager.playerNavy) {
						GameDataManager.PlayersTurn = false;
					}
				}
			} else {
				// Land-based torpedoes mark the allies array for navy 0 and the axis array for any
				// other navy.
				if (whichNavy == 0) {
					if (!initialRun) {
						uifunctions.combatai.torpsDone += 1;
					}
					initialRun = false;
					if (alreadyHit == 0 && torpedoTotalRunTime > 0f) {
						guidanceActive = false;
						trail.Pause ();
						shellbox.enabled = false;
						blastzone.collisionvolume.enabled = false;
						enabled = false;
					} else {
						uifunctions.aircraftmanager.alliesAerialTorpsUsed [torpedoID] = true;
						shellbox.enabled = true;
						blastzone.collisionvolume.enabled = true;
						ObjectPoolManager.DestroyPooled (gameObject);
					}
				} else {
					if (!initialRun) {
						uifunctions.combatai.torpsDone += 1;
					}
					initialRun = false;
					if (alreadyHit == 0 && torpedoTotalRunTime > 0f) {
						guidanceActive = false;
						trail.Pause ();
						shellbox.enabled = false;
						blastzone.collisionvolume.enabled = false;
						enabled = false;
					} else {
						uifunctions.aircraftmanager.axisAerialTorpsUsed [torpedoID] = true;
						shellbox.enabled = true;
						blastzone.collisionvolume.enabled = true;
						ObjectPoolManager.DestroyPooled (gameObject);
					}
				}
				if (uifunctions.combatai.torpsDone >= uifunctions.combatai.totalTorpsinWater) {
					CompleteAction ();
					GameDataManager.ActionDone = true;
					if (whichNavy == GameDataManager.playerNavy) {
						GameDataManager.PlayersTurn = false;
					}
				}
			}
			return;
		} else if (weaponType != 1 || cameraFollowObject) {
			if (name != "depthcharge2") {
				CompleteAction ();
				if (GameDataManager.ActionDone) {
					if (whichNavy == GameDataManager.playerNavy) {
						GameDataManager.PlayersTurn = false;
					}
				}
			}
		}
		ObjectPoolManager.DestroyPooled (gameObject);
	}

	void CompleteAction(){
		// Only the camera-followed projectile can set ActionDone, and only if it is not set yet;
		// clearing cameraFollowObject makes later calls do nothing.
		if (cameraFollowObject && !GameDataManager.ActionDone) {
			GameDataManager.ActionDone = true;
			// Leaves aircraft-follow mode when the camera was on this non-aircraft projectile.
			if (ManualCameraZoom.target == transform && !isaircraft) {
				ManualCameraZoom.followingAircraft = false;
			}
		}
		cameraFollowObject = false;
	}

	public void CreateExplosionEffect(float calibre){
		// The impact visual comes from uifunctions.database by calibre; for aircraft, the first
		// smoke system is also stopped.
		uifunctions.database.CreateImpactEffect (calibre, transform.position);
		if (isaircraft) {
			if (aircraft.smoke [0].isPlaying) {
				aircraft.smoke [0].Stop ();
			}
		}
	}

	public void CreateSplashEffect(float calibre){
		if (isaircraft) {
			return;
		}
		if (name == "depthcharge1" || name == "depthcharge2") {
			// The y of 0 does not matter here because TorpedoSplash replaces it with the water
			// plane at 1000.
			TorpedoSplash(new Vector3(currentPosition.x, 0f, currentPosition.z));
		} else {
			// A calibre of 0 gives a plume, below 8 a small splash, below 12 a medium one and
			// otherwise a large one; for example, 10 gives medium.
			if (calibre == 0) {
				ObjectPoolManager.CreatePooled (torpedoPlume, (new Vector3 (currentPosition.x, 1000f, currentPosition.z)), Quaternion.identity);
			} else if (calibre < 8f) {
				ObjectPoolManager.CreatePooled (splashSmall, (new Vector3 (currentPosition.x, 1000f, currentPosition.z)), Quaternion.identity);
			} else if (calibre < 12f) {
				ObjectPoolManager.CreatePooled (splashMedium, (new Vector3 (currentPosition.x, 1000f, currentPosition.z)), Quaternion.identity);
			} else {
				ObjectPoolManager.CreatePooled (splashLarge, (new Vector3 (currentPosition.x, 1000f, currentPosition.z)), Quaternion.identity);
			}
		}
	}
	void TorpedoSplash(Vector3 splashlocation){
		// Always a small splash, placed on the water plane.
		ObjectPoolManager.CreatePooled (splashSmall, (new Vector3 (splashlocation.x, 1000f, splashlocation.z)), Quaternion.identity);
	}

	public void CreateBlastEffect(Vector3 location){
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		projectilerenderer.enabled = false;
		if (name != "depthcharge1" && name != "depthcharge2") {
			GetComponent<AudioSource> ().Stop ();
		}
		// expand doubles as a once-only flag, so repeat calls only stop the body, hide it and stop
		// the sound.
		if (!blastzone.expand) {
			blastzone.expand = true;
			// This is the straight-line range from launch to impact, stored in the shot history.
			float distance = Vector3.Distance (startPosition, transform.position);
			if (cameraFollowObject) {
				if (weaponType == 1) {
					GunSource selectGunSource = firingVessel.gunSource;
					if (secondaryShell) {
						selectGunSource = firingVessel.secondaryGunSource;
					}
					if (weaponType == 1 && whichNavy != GameDataManager.playerNavy) {
						// For the other navy, the entry at index shotsfired stores the absolute
						// landing x and z; the arrays must already extend past shotsfired.
						selectGunSource.shotHistory [selectGunSource.shotsfired] = new Vector4 (selectGunSource.shotHistory [selectGunSource.shotsfired].x, distance, transform.position.x, transform.position.z);
						selectGunSource.lastShotXY.x = transform.position.x;
						selectGunSource.lastShotXY.y = transform.position.z;
						selectGunSource.positionHistory [selectGunSource.shotsfired].z = transform.position.x;
						selectGunSource.positionHistory [selectGunSource.shotsfired].w = transform.position.z;
						selectGunSource.lastShotSolution = new Vector3 (selectGunSource.lastShotSolution.x, selectGunSource.lastShotSolution.y, distance);
					} else if (weaponType == 1 && whichNavy == GameDataManager.playerNavy) {
						// For the player's navy, the record holds the landing offset from the
						// firing vessel, and star shells are not recorded.
						float xblender = transform.position.x - firingVessel.transform.position.x;
						float yblender = transform.position.z - firingVessel.transform.position.z;
						if (!starShell) {
							selectGunSource.shotHistory [selectGunSource.shotsfired] = new Vector4 (selectGunSource.shotHistory [selectGunSource.shotsfired].x, distance, xblender, yblender);
							selectGunSource.positionHistory [selectGunSource.shotsfired].z = transform.position.x;
							selectGunSource.positionHistory [selectGunSource.shotsfired].w = transform.position.z;
						}
					}
				}
			}
		}
	}
}
