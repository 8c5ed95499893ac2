/*
 * Handles depth charges in three setups. An array sinks as one body and fires its child charges by
 * depth; a single charge explodes when explodeSprite is set; an aerial charge falls with the wind,
 * splashes and sinks to its set depth. Start resets the children or its own blast zone for reuse
 * from the pool, and Update moves aerial charges and the follow camera. FixedUpdate sets off
 * explosions and starts a 0.5 second timer, after which DestroyProjectile ends the action and
 * pools the object.
 */
using UnityEngine;

public class Projectile_DepthCharge : MonoBehaviour {

	public GameObject dcExplosionEffect;
	public GameObject dcSurfaceEffect;
	public GameObject splashEffect;
	public GameObject dcmesh;
	public Blastzone blastzone;
	public ParticleSystem dcBubbles;
	public int explodeSprite;
	public int alreadyHit;
	public int whichNavy;
	public float sinkSpeed;
	public float dcExplodeDepth;
	public bool dcSplash;
	public bool isContactExploded;
	public bool isArray;
	public bool isAerial;
	public bool cameraFollowObject;
	public bool cameraSet;
	public Projectile_DepthCharge[] chargeObjects;
	public GameObject[] hhObjects;
	public float[] explodeDepth;
	public Transform cameraPosition;
	public int explodeCount;
	public bool done;
	public float timer;
	public bool timerON;
	public bool isDC;
	public bool isHH;
	public bool isSQ;
	public float windX;
	public float windY;

	// Use this for initialization
	void Start () {
		windX = GameDataManager.windX;
		windY = GameDataManager.windY;
		if (isArray) {
			if (GameDataManager.followIJN) {
				ManualCameraZoom.target = cameraPosition;
			}
			// Creates one depth offset per child charge.
			explodeDepth = new float[chargeObjects.Length];
			if (isDC) {
				for (int i = 0; i < chargeObjects.Length; i++) {
					// Each charge gets a random depth offset within ±0.4 and a position jitter
					// within ±0.1.
					explodeDepth [i] = Random.Range (-0.4f, 0.4f);
					chargeObjects [i].transform.localPosition = new Vector3 (Random.Range (-0.1f, 0.1f), Random.Range (-0.1f, 0.1f), Random.Range (-0.1f, 0.1f));
				}
			} else if (isSQ) {
				// Fills six fixed indices with alternating offsets of ±0.2, so isSQ arrays need at
				// least six charges.
				explodeDepth [0] = 0.2f;
				explodeDepth [1] = -0.2f;
				explodeDepth [2] = 0.2f;
				explodeDepth [3] = -0.2f;
				explodeDepth [4] = 0.2f;
				explodeDepth [5] = -0.2f;
			}  else if (isHH) {
				foreach (GameObject hh in hhObjects) {
					hh.SetActive (true);
				}
			}
			explodeCount = 0;
			done = false;
			timerON = false;
			timer = 0f;
			// Rearms every child for reuse, with calibre 12 and a damage modifier of 1.
			foreach (Projectile_DepthCharge go in chargeObjects) {
				go.dcSplash = false;
				go.dcmesh.SetActive (true);
				go.dcBubbles.Play ();
				go.explodeSprite = 0;
				go.blastzone.explodeSprite = 0;
				go.blastzone.projectileDamageModifier = 1f;
				go.blastzone.projectileCalibre = 12f;
			}
		} else if (isAerial) {
			timerON = false;
			timer = 0f;
			dcSplash = false;
			explodeSprite = 0;
			blastzone.explodeSprite = 0;
			blastzone.projectileDamageModifier = 1f;
			blastzone.projectileCalibre = 12f;
			blastzone.expand = false;
			blastzone.collisionvolume.radius = 0.01f;
			cameraSet = false;
		}
	}

	private void Update() {
		if (!isAerial) {
			return;
		}
		// Above the water plane the charge falls with the wind divided by 0.04 and a downward
		// force of -12.5 per second; the first frame at or below the plane splashes and stops the
		// body, and later frames sink it at sinkSpeed.
		if (transform.position.y > 1000f) {
			GetComponent<Rigidbody>().AddForce(windX / 0.04f * Time.deltaTime, -12.5f * Time.deltaTime, windY / 0.04f * Time.deltaTime);
		} else if (!dcSplash) {
				DCSplash (transform.position);
				dcSplash = true;
				GetComponent<Rigidbody>().velocity = Vector3.zero;
			} else {
				transform.Translate (Vector3.up * -sinkSpeed * Time.deltaTime, Space.Self);
				// Sets explodeSprite so that FixedUpdate's single-charge branch creates the
				// explosion.
				if (transform.position.y < dcExplodeDepth && explodeSprite == 0) {
					explodeSprite = 1;
				}
			}
		if (cameraFollowObject) {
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
			GameDataManager.manualcamerazoom.LateUpdate ();
			return;
		}
	}

	void FixedUpdate () {
		if (isAerial) {
			// The removal timer starts once the charge is more than 0.1 below its set depth.
			if (dcExplodeDepth - transform.position.y > 0.1f) {
				timerON = true;
			}
		}
		// Removal is checked before the timer grows, so it happens on the first step after the
		// timer passes 0.5 seconds.
		if (timer > 0.5f) {
			DestroyProjectile ();
		}
		if (timerON) {
			timer += Time.deltaTime;
			return;
		}
		if (isArray) {
			for (int i = 0; i < chargeObjects.Length; i++) {
				// Child i fires once the array's y plus its offset passes the set depth while the
				// array is below 999.9; for example, offset 0.3 with depth 998 fires below y
				// 997.7.
				if (transform.position.y + explodeDepth [i] < dcExplodeDepth && chargeObjects [i].explodeSprite == 0) {
					if (transform.position.y < 999.9f) {
						chargeObjects [i].explodeSprite = 1;
						explodeCount++;
					}
				}
			}
			// Depth charge and Squid arrays stop sinking when all charges have gone off; other
			// arrays keep sinking, and are done 1 unit below the set depth, as a charge that went
			// off on contact is.
			if (isDC || isSQ) {
				if (explodeCount < chargeObjects.Length) {
					transform.Translate (Vector3.up * -sinkSpeed * Time.deltaTime);
				} else {
					timerON = true;
				}
			} else {
				transform.Translate (Vector3.up * -sinkSpeed * Time.deltaTime);
				if (transform.position.y < dcExplodeDepth - 1f) {
					timerON = true;
				}
			}
		} else {
			// The explosion and surface effects are spawned only once, and the mesh is hidden
			// while the blast zone expands.
			if (explodeSprite != 0 && explodeSprite < 10) {
				ObjectPoolManager.CreatePooled(dcExplosionEffect, transform.position, Quaternion.Euler(-90f, 0f, 0f));
				ObjectPoolManager.CreatePooled(dcSurfaceEffect, new Vector3 (transform.position.x, 1000f, transform.position.z), Quaternion.identity);
				explodeSprite = 10;
				dcmesh.SetActive (false);
				dcBubbles.Stop ();
				blastzone.expand = true;
				if (isAerial) {
					GetComponent<Rigidbody>().velocity = Vector3.zero;
				}
			}
		}
		if (isContactExploded) {
			if (transform.position.y < dcExplodeDepth - 1f) {
				DestroyProjectile ();
			}
		}
	}

	void DCSplash(Vector3 splashlocation){
		ObjectPoolManager.CreatePooled (splashEffect, (new Vector3 (transform.position.x, 1000f, transform.position.z)), Quaternion.identity);
	}

	void CompleteAction(){
		if (!GameDataManager.ActionDone) {
			GameDataManager.ActionDone = true;
		}
	}

	public void DestroyProjectile(){
		// Only arrays and camera-followed charges end the action and the player's turn.
		if (isArray || cameraFollowObject) {
			CompleteAction ();
			if (GameDataManager.ActionDone) {
				if (whichNavy == GameDataManager.playerNavy) {
					GameDataManager.PlayersTurn = false;
				}
			}
		}
		if (isAerial) {
			GetComponent<Rigidbody>().velocity = Vector3.zero;
		}
		ObjectPoolManager.DestroyPooled (gameObject);
	}
}
