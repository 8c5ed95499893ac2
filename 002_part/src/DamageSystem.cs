/*
 * Tracks a vessel's damage state and its visible results: which subsystems exist, which are
 * destroyed, hull decals, intact or destroyed meshes, and the fires in the three-slot firesBurning
 * array. DamageInit has to run before the other methods, because it allocates firesBurning,
 * weaponsKilled and damageArray and applies the intact meshes. SetFire starts fires.
 * CheckFireSecondaries lets them spread and, through FireSecondary, damage hull compartments.
 * CheckFireStatus and CheckFireHeight put them out, and the noFireOut flag links these steps. A
 * destroyed subsystem is marked -10 in damageArrayValues, which uses the same slot numbers as
 * damageArray.
 */
using UnityEngine;
public class DamageSystem : MonoBehaviour {
	public Vessel parentVessel;
	public LOD lodsystem;
	public ParticleSystem[] fires;
	/// <summary>
	/// Parallel to fires; VesselStillBurning reads only these flags, not the particle systems.
	/// </summary>
	public bool[] firesBurning;
	public bool isBurning;
	public bool isSmoking;
	/// <summary>
	/// Set whenever a fire spreads or causes a secondary, so the next CheckFireStatus call skips
	/// its extinguishing roll and clears the flag.
	/// </summary>
	public bool noFireOut;
	public bool canSmoke;
	public int smokeCounter;
	public int smokedFor;
	public ParticleSystem[] funnelSmokeParticles;
	public ParticleSystem smoke;
	public BoxCollider smokeScreenCollider;
	public AudioSource fireSound;
	public AudioSource klaxonSound;
	public AudioSource screechSound;
	public AudioClip[] screeches;
	public int[] sensorObjectsKilled;
	public int[] weaponsKilled;
	/// <summary>
	/// Slot layout set by DamageInit: 0 hull, 1 bridge, 2 crew, 3–5 and 6–8 per rangefinder, 9 and
	/// 26 jammers, 11 air wing, 12 onward gun mounts, 20–21 secondary guns, 22 onward torpedo
	/// launchers, 24 sonar, 25 radar, and 27 always set.
	/// </summary>
	public bool[] damageArray;
	public int[] damageArrayValues;
	public PackedSprite[] damageSprites;
	/// <summary>
	/// Next slot in damageSprites to use; the decals are reused in a ring.
	/// </summary>
	public int spriteNumber;
	/// <summary>
	/// Local-space clamp for decals: x is the highest y, y the lowest y, z the highest z, w the
	/// lowest z.
	/// </summary>
	public Vector4 hullDimensions;
	public bool usesDamageMeshes;
	public bool destroyedMesh;
	public Mesh[] hull0Mesh;
	public Mesh[] transMesh;
	public Mesh[] deck0Mesh;
	public Mesh[] staticAircraftMesh;
	public Mesh[] staticAircraftMesh2;
	public MeshFilter hull0Filter;
	public MeshFilter transFilter;
	public MeshFilter deck0Filter;
	public MeshFilter staticAircraftFilter;
	public MeshFilter staticAircraftFilter2;
	public Mesh[] crewMesh;
	public Mesh[] gunCrewMesh;
	public MeshFilter crewFilter;
	public MeshFilter[] gunCrewFilter;
	public ParticleSystem sinkingBubbles;
	public void DamageInit () {
 		firesBurning = new bool[3];
		foreach(PackedSprite sprite in damageSprites) {
            sprite.gameObject.SetActive(false);
        }
 		// Each main gun mount counts twice. For example, 3 mounts, 2 secondary mounts and 2
 		// launchers give 3*2 + 2 + 2 = 10 weaponsKilled entries.
 		int weapons = 0;
 		if (parentVessel.hasGuns == true) {
 			sensorObjectsKilled = new int[parentVessel.gunSource.rangeFinders.Length];
			weapons += parentVessel.gunSource.gunMounts.Length*2;
			if (parentVessel.hasSecondaryGuns == true)
				weapons += parentVessel.secondaryGunSource.gunMounts.Length;
		}
		if (parentVessel.hasTorpedoes == true)
			weapons += parentVessel.torpedoSource.torpedoLaunchers.Length;
		weaponsKilled = new int[weapons];
		damageArray = new bool[28];
		damageArray[0] = true; // hull
		damageArray[1] = true; // bridge
		damageArray[2] = true; // crew
		damageArray[27] = true;
		if (parentVessel.hasGuns == true) {
			for (int i=0; i<parentVessel.gunSource.rangeFinders.Length; i++) {		
				// The rangefinder's name picks which pair of slots it enables; any name other than
				// rf0, rf1 or rf2 enables none.
				switch (parentVessel.gunSource.rangeFinders[i].name) {
			        case "rf0":
			            damageArray[3] = true;
			            damageArray[6] = true;
			            break;
			        case "rf1":
			            damageArray[4] = true;
			            damageArray[7] = true;
			            break;
			        case "rf2":
			            damageArray[5] = true;
			            damageArray[8] = true;
			            break;
			    }
			}
			for (int i=12; i<12+parentVessel.gunSource.gunMounts.Length; i++) {
				damageArray[i] = true;
			}
		}
		if (parentVessel.hasSecondaryGuns == true) {
			damageArray[20] = true;
			damageArray[21] = true;
		}
		if (parentVessel.hasTorpedoes == true) {
			for (int i=22; i<22+parentVessel.torpedoSource.torpedoLaunchers.Length; i++) {
				damageArray[i] = true; // torpedo launchers
			}
			// These two are cleared after the launcher loop, so they end false even when three or
			// more launchers would reach slot 24.
			damageArray[24] = false; // sonar, default false
			damageArray[25] = false; // radar, default false
		}
		if (parentVessel.shipData.isEscort == true) {
			damageArray[9] = true; // escort radar jammer
			damageArray[26] = true; // escort sonar jammer
		}
		if (parentVessel.shipData.isSubmarine == true) {
			damageArray[9] = true; // sub radar jammer
			damageArray[26] = true; // sub sonar jammer
		}
		if (parentVessel.hasAirWings == true) {
			damageArray[11] = true;
		}
		SetMeshes(0);
		sinkingBubbles.Stop();
		sinkingBubbles.startColor = Environment.whiteLevel;
		smokedFor = 0;
		// Only the MS and SS designations get canSmoke false; every other designation can smoke.
		if (parentVessel.shipData.shipDesignation != "MS" && parentVessel.shipData.shipDesignation != "SS")
			canSmoke = true;
		else
			canSmoke = false;
	}
	public void DestroySensor (int linkedGun) {
		// which sensor destroyed
		string whichRangefinder = "rf0";
		// Gun 0 keeps the default rf0. Gun 1 maps to rf1 and gun 2 to rf2, each clearing its pair
		// of slots to -10. Any other value marks nothing but still tilts rf0.
		if (linkedGun == 0) {
			damageArrayValues[3] = -10;
			damageArrayValues[6] = -10;
		}
		if (linkedGun == 1) {
			whichRangefinder = "rf1";
			damageArrayValues[4] = -10;
			damageArrayValues[7] = -10;
		}
		else if (linkedGun == 2) {
			whichRangefinder = "rf2";
			damageArrayValues[5] = -10;
			damageArrayValues[8] = -10;
		}
		for (int i=0; i<parentVessel.gunSource.rangeFinders.Length; i++) {
			if (parentVessel.gunSource.rangeFinders[i].name == whichRangefinder)
				parentVessel.gunSource.rangeFinders[i].localRotation = Quaternion.Euler(Random.Range(-3f, 3f)*2f, parentVessel.gunSource.rangeFinders[i].localEulerAngles.y, Random.Range(-3f, 3f)*2f);
		}
	}
	public void DestroyGun (int linkedGun) {
		parentVessel.gunSource.gunsReloadStatus[linkedGun] = -1; // gun cant reload
		parentVessel.gunSource.numberOfLoadedBarrels[linkedGun] = 0; // gun cant fire and firepos is now blocked
		parentVessel.gunSource.gunMounts[linkedGun].localRotation = Quaternion.Euler(Random.Range(-2f,2f), parentVessel.gunSource.gunMounts[linkedGun].localEulerAngles.y, Random.Range(-2f,2f));
		// A destroyed main gun adds 2 to its own entry, matching the double count per mount in
		// DamageInit.
		weaponsKilled[linkedGun] += 2;
		float x = 3f;
		if (Random.value < 0.5f) x *= -1f;
		float z = 5f;
		if (Random.value < 0.5f) z *= -1f;
		// The barrel is jammed at 7° by default. Otherwise it is raised 3–7° from its current
		// pitch and capped at 7. Because localEulerAngles.x is in 0–360, a pitch of 2 plus 4 gives
		// 6, while a pitch of 355 plus 4 gives 359, which is capped to 7.
		float elevationx = 7f;
		if (Random.value < 0.5f)
			elevationx = parentVessel.gunSource.gunBarrels[linkedGun].localEulerAngles.x + Random.Range(3f, 7f); // gun can only be blocked *upwards*
		if (elevationx > 7f)
			elevationx = 7f;
		// The variable named z goes into the yaw slot and x into the roll slot, so the barrel ends
		// up turned ±5° and rolled ±3°.
		parentVessel.gunSource.gunBarrels[linkedGun].localRotation = Quaternion.Euler(elevationx, z, x);
		// Gun mount slots start at 12, as in DamageInit.
		damageArrayValues[12+linkedGun] = -10;
		if (parentVessel.gunSource.usesGunCrews)
			gunCrewFilter[linkedGun].mesh = gunCrewMesh[1];
	}
	public void DrawDamageDecal (RaycastHit hit) {
		PackedSprite spriteObject = damageSprites[spriteNumber];
    	spriteObject.transform.position = hit.point;
    	spriteObject.transform.rotation = Quaternion.FromToRotation(Vector3.forward, hit.normal);
		// Clamping happens in local space after the world placement, which keeps decals inside the
		// hull box even when the hit point is outside it.
		if (spriteObject.transform.localPosition.y > hullDimensions.x)
			spriteObject.transform.localPosition = new Vector3(spriteObject.transform.localPosition.x, hullDimensions.x, spriteObject.transform.localPosition.z);
		if (spriteObject.transform.localPosition.y < hullDimensions.y)
			spriteObject.transform.localPosition = new Vector3(spriteObject.transform.localPosition.x, hullDimensions.y, spriteObject.transform.localPosition.z);
		if (spriteObject.transform.localPosition.z > hullDimensions.z)
			spriteObject.transform.localPosition = new Vector3(spriteObject.transform.localPosition.x, spriteObject.transform.localPosition.y, hullDimensions.z);
		if (spriteObject.transform.localPosition.z < hullDimensions.w)
			spriteObject.transform.localPosition = new Vector3(spriteObject.transform.localPosition.x, spriteObject.transform.localPosition.y, hullDimensions.w);
		// A hit within 0.1 of any earlier slot below spriteNumber returns before activating or
		// advancing, so the same sprite is retried on the next hit.
		for (int i=0; i<spriteNumber; i++) {
			if (Vector3.Distance(spriteObject.transform.position, damageSprites[i].transform.position) < 0.1f)
				return;
		}		
		spriteObject.gameObject.SetActive(true);
		// A pitch between 30° and 330° means a steep surface, so the pitch is flattened to 0; in
		// both cases the decal gets a random spin about its facing.
		if (spriteObject.transform.eulerAngles.x > 30 && spriteObject.transform.eulerAngles.x < 330)
        	spriteObject.transform.rotation = Quaternion.Euler(0, spriteObject.transform.eulerAngles.y, Random.Range(0f, 360f));
		else
			spriteObject.transform.rotation = Quaternion.Euler(spriteObject.transform.eulerAngles.x, spriteObject.transform.eulerAngles.y, Random.Range(0f, 360f));
		// Integer Random.Range excludes the maximum, so animations 0–5 are chosen.
		spriteObject.PlayAnim(Random.Range(0,6));
		spriteNumber++;
		if (spriteNumber == damageSprites.Length)
			spriteNumber = 0;
	}
	public void RemoveCrew () {
		// Index 1 of the crew and gun crew mesh arrays is the crewless variant used here and by
		// DestroyGun.
		if (crewFilter.mesh != null)
			crewFilter.mesh = crewMesh[1];
		if (parentVessel.hasGuns == true)
			if (parentVessel.gunSource.usesGunCrews == true)
				foreach (MeshFilter filter in gunCrewFilter) {
					filter.mesh = gunCrewMesh[1];
				}
	}
	public void AddSubCrew () {
		if (crewFilter.mesh != null)
			crewFilter.mesh = crewMesh[0];
		// A value of -10 means DestroyGun(0) has run, and that gun keeps its crewless mesh.
		if (damageArrayValues[12] != -10)
			if (parentVessel.gunSource.usesGunCrews == true)
				gunCrewFilter[0].mesh = gunCrewMesh[0];
	}
	public void SetMeshes (int index) {
		// Without damage meshes, the vessel is flagged destroyed even for index 0, so DamageInit
		// leaves destroyedMesh true for such ships.
		if (usesDamageMeshes == false) {
			destroyedMesh = true;
			return;
		}
		hull0Filter.mesh = hull0Mesh[index];
		crewFilter.mesh = crewMesh[index];
		foreach (MeshFilter gunCrewMeshFilter in gunCrewFilter) {
			gunCrewMeshFilter.mesh = gunCrewMesh[index];
		}
		// Deck, transparent and static aircraft meshes are optional and are skipped when their
		// arrays are empty; hull, crew and gun crew arrays must hold the index.
		if (deck0Mesh.Length > 0)
			deck0Filter.mesh = deck0Mesh[index];
		if (transMesh.Length > 0)
			transFilter.mesh = transMesh[index];
		if (staticAircraftMesh.Length > 0)
			staticAircraftFilter.mesh = staticAircraftMesh[index];
		if (staticAircraftMesh2.Length > 0)
			staticAircraftFilter2.mesh = staticAircraftMesh2[index];
		if (index == 1) {
			if (parentVessel.shipData.flagFlying == true)
				parentVessel.shipData.flag.transform.localPosition = parentVessel.shipData.altFlagLocation;
		}
		// Index 0 is the intact state. Any other index counts as destroyed and also spawns a
		// secondary effect at the vessel.
		if (index == 0) {
			destroyedMesh = false;
		}
		else {
			destroyedMesh = true;
			parentVessel.uifunctions.database.CreateSecondaryEffect(parentVessel.transform.position, parentVessel.shipData.shipDesignation, true);
		}
	}
	public void SetFire (int fireNumber, bool status) {
		if (parentVessel.isSubmarine == false) {
			// Fire objects are created on first use from the database prefab. Their fireLocations
			// entry gives local height in x and length in y.
			if (fires[fireNumber] == null) {
				ParticleSystem fireObject = Instantiate(parentVessel.uifunctions.database.shipFires[0], transform.position, Quaternion.identity) as ParticleSystem;
				fireObject.transform.parent = parentVessel.damagesystem.transform;
				fireObject.transform.localPosition = new Vector3(0, parentVessel.shipData.fireLocations[fireNumber].x, parentVessel.shipData.fireLocations[fireNumber].y);
				parentVessel.damagesystem.fires[fireNumber] = fireObject;
			}
			// Calling this on a fire that is already playing changes nothing.
			if (fires[fireNumber].isPlaying == false) {
				isBurning = true;
				firesBurning[fireNumber] = true;
				fires[fireNumber].Play();
				if (fireSound.isPlaying == false) {
					fireSound.volume = GameDataManager.currentvolume;
					fireSound.Play();
				}
			}
		}
	}
	void FireSecondary (ParticleSystem fire) {
		noFireOut = true;
		bool explodeSecondary = false;
		// There is a 5% chance the hit effect is the explosive kind, which also doubles the
		// damage.
		if (Random.value < 0.05f) {
			parentVessel.bouyancyCompartments[0].CreateHitEffect(new Vector3(fire.transform.position.x, 1000, fire.transform.position.z), true);
			explodeSecondary = true;
		}
		else
			parentVessel.bouyancyCompartments[0].CreateHitEffect(new Vector3(fire.transform.position.x, 1000, fire.transform.position.z), false);
		float fireDamage = Random.Range(0.04f, 0.08f);
		if (explodeSecondary == true)
			fireDamage *= 2f;
		// Each named fire damages one of two compartments at random: fire1 hits 2 or 3, fire2 hits
		// 4 or 5, and any other name hits 6 or 7.
		int whichCompartment = 0;
		if (fire.name == "fire1") {
			whichCompartment = 2;
			if (Random.value < 0.5f)
				whichCompartment = 3;
		}
		else if (fire.name == "fire2") {
			whichCompartment = 4;
			if (Random.value < 0.5f)
				whichCompartment = 5;
		}
		else {
			whichCompartment = 6;
			if (Random.value < 0.5f)
				whichCompartment = 7;
		}	
		// The damage is scaled by the compartment's maximum, so 0.06 against a maximum of 0.5 adds
		// 0.12 to compartment damage, total damage and total flooding alike.
		parentVessel.bouyancyCompartments[whichCompartment].compartmentCurrentDamage += fireDamage / parentVessel.bouyancyCompartments[whichCompartment].compartmentMaximumDamage;
		parentVessel.vesselTotalDamage += fireDamage / parentVessel.bouyancyCompartments[whichCompartment].compartmentMaximumDamage;
		parentVessel.vesselTotalFlooding += fireDamage / parentVessel.bouyancyCompartments[whichCompartment].compartmentMaximumDamage;
		if (parentVessel.shipData.isCarrier == true && parentVessel.vesselTotalFlooding > 0.2f) {
			// hull flooding too bad on carrier, cant launch or recover aircraft
			parentVessel.damagesystem.damageArrayValues[11] = -10;
			if (parentVessel.airwingsource.wingOnDeck != -1)
				parentVessel.airwingsource.ClearAirwing();
		}
	}
	public void CheckFireSecondaries () {
		if (parentVessel.isSubmarine == true)
			return;
		// A disengaging non-player ship that has smoked at least 4 times and moves at 10 or faster
		// skips all fire checks, if option 9 is off or the closest player vessel is farther than
		// 83.2.
		if (parentVessel.whichNavy != GameDataManager.playerNavy)
			if (parentVessel.shipData.disengage == true)
				if (smokedFor >= 4) {
					if (parentVessel.uifunctions.GetVesselSpeed(parentVessel) >= 10.0f) {
						if (parentVessel.uifunctions.gamedatamanager.optionsSettings[9] == false)
							return;
						if (Vector3.Distance(GameDataManager.playervesselsonlevel[parentVessel.uifunctions.combatai.ClosestPlayerVessel(parentVessel, "A")].transform.position, parentVessel.transform.position) > 83.2f) {
							return;
						}
					}
				}
		float chanceToFirstExplode = 0.05f;
		float chanceToTotalExplode = 0.1f;
		// Each playing fire has a 5% chance to cause a secondary. Each secondary doubles the
		// spread chance, so two secondaries raise it from 0.1 to 0.4.
		for (int i=0; i<fires.Length; i++) {
			if (fires[i] != null)
				if (fires[i].isPlaying == true)
					if (Random.value < chanceToFirstExplode) {
						FireSecondary(fires[i]);
						chanceToTotalExplode *= 2f;
					}
		}
		// Spreading lights a neighbouring fire: fire 0 or 2 lights fire 1, and fire 1 lights 0 or
		// 2 at random.
		for (int i=0; i<fires.Length; i++) {
			if (fires[i] != null)
				if (fires[i].isPlaying == true)
				if (Random.value < chanceToTotalExplode) {
					if (i == 0) {
						SetFire(1, true);
						noFireOut = true;
					}
					else if (i == 2) {
						SetFire(1, true);
						noFireOut = true;
					}
					else
						if (Random.value < 0.5f) {
							SetFire(0, true);
							noFireOut = true;
						}
						else {
							SetFire(2, true);
							noFireOut = true;
						}
			}
		}
	}
	public void CheckFireStatus () {
		if (parentVessel.isSubmarine == true)
			return;
		if (noFireOut == true) {
			noFireOut = false;
			return;
		}
		if (isBurning == false)
			return;
		// Crew rank raises the chance, so rank 2 gives 0.5 per fire. The roll applies to every
		// created fire, whether it is playing or not.
		float baseChanceToPutFireOut = 0.3f + (0.1f*parentVessel.shipData.shipXPRank);
		for (int i=0; i<fires.Length; i++) {
			if (fires[i] != null)
				if (Random.value < baseChanceToPutFireOut) {
					fires[i].Stop();
					firesBurning[i] = false;
				}
		}
		isBurning = VesselStillBurning();
	}
	public void CheckFireHeight () {
		for (int i=0; i<fires.Length; i++) {
			if (fires[i] != null)
			if (fires[i].isPlaying == true) { // not put out
				// Slerp with t = 1 returns the target directly, so the plume snaps to point along
				// the current smoke angle.
				fires[i].transform.rotation = Quaternion.Slerp(fires[i].transform.rotation, Quaternion.Euler(270f, GameDataManager.smokeAngle, 0f), 1.0f);
				if (fires[i].transform.position.y < 999.9f) { // fire put out as minimum height reached
					fires[i].Stop();
					firesBurning[i] = false;
				}
			}
		}
		// This call stops the sounds when no fire remains; its result is discarded, so isBurning
		// is only refreshed by CheckFireStatus.
		VesselStillBurning();
	}
	public void CheckSmokeScreenHeight () {
		// Slerp with t = 1 snaps the smoke to 90° off the shared smoke angle.
		smoke.transform.rotation = Quaternion.Slerp(smoke.transform.rotation, Quaternion.Euler(0f, GameDataManager.smokeAngle-90f, 0f), 1.0f);
	}
	bool VesselStillBurning () {
		bool notfinished = false;
		for (int i=0; i<firesBurning.Length; i++) {
			if (firesBurning[i] == true)
				notfinished = true;
		}
		// Sounds stop only when every flag is false; the fire sound is restarted by SetFire.
		if (notfinished == false) {
			fireSound.Stop();
			klaxonSound.Stop();
		}
		return notfinished;
	}
}
