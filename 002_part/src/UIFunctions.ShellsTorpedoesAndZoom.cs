/*
 * Resolves the weapon and view steps of a turn: launching queued torpedoes, firing gun salvos
 * shell by shell, ageing star shells, working out torpedo intercepts and range readouts, and
 * switching the camera between zoomed and normal views. CheckAllLiveTorpedoes first ages star
 * shells, then hands each waiting torpedo to a staggered ActivateTorpedo coroutine, and gives the
 * turn away if any were launched. FireGuns chains three coroutine levels: mount, then barrel, then
 * single shell. Most state is shared through the static GameDataManager and the combatai and
 * aircraftmanager objects, so call order across these methods matters.
 */
using UnityEngine;
using System.Collections;

public partial class UIFunctions : MonoBehaviour
{
	/// <summary>
	/// Returns every torpedo of one side to the pool without launching it. Ship slots that hold a
	/// torpedo are flagged used, so CheckAllLiveTorpedoes will skip them. Aerial torpedoes whose
	/// used flag is still false are destroyed and then flagged.
	/// </summary>
	void ClearAllTorps(bool playernavy)
	{
		Vessel[] fetchedVessels;
		if(playernavy)
		{
			fetchedVessels = GameDataManager.playervesselsonlevel;
		}
		else
		{
			fetchedVessels = GameDataManager.enemyvesselsonlevel;
		}
		foreach(Vessel currentvessel in fetchedVessels)
		{
			// Only vessels with torpedoes or air wings are read, and each of them is expected to
			// carry a torpedoSource.
			if(currentvessel.hasTorpedoes || currentvessel.hasAirWings)
			{
				for(int k = 0; k < currentvessel.torpedoSource.torpedoesInWater.Length; k++)
				{
					if(currentvessel.torpedoSource.torpedoesInWater[k] != null)
					{
						currentvessel.torpedoSource.torpedoSlotsUsed[k] = true;
						ObjectPoolManager.DestroyPooled(currentvessel.torpedoSource.torpedoesInWater[k].gameObject);
					}
				}
			}
		}
		// The aircraft pool is chosen by comparing the side with GameDataManager.playerNavy. For
		// example, the player side with playerNavy 1 clears the axis pool, while the enemy side
		// with playerNavy 1 clears the allies pool.
		if(playernavy)
		{
			if(GameDataManager.playerNavy == 0)
			{
				for(int i = 0; i < aircraftmanager.alliesTorpNumber; i++)
				{
					if(!aircraftmanager.alliesAerialTorpsUsed[i])
					{
						aircraftmanager.alliesAerialTorpsUsed[i] = true;
						ObjectPoolManager.DestroyPooled(aircraftmanager.alliesAerialTorps[i].gameObject);
					}	
				}
			}
			else
			{
				for(int i = 0; i < aircraftmanager.axisTorpNumber; i++)
				{
					if(!aircraftmanager.axisAerialTorpsUsed[i])
					{
						aircraftmanager.axisAerialTorpsUsed[i] = true;
						ObjectPoolManager.DestroyPooled(aircraftmanager.axisAerialTorps[i].gameObject);
					}
				}
			}
		}
		else
		{
			if(GameDataManager.playerNavy == 1)
			{
				for(int i = 0; i < aircraftmanager.alliesTorpNumber; i++)
				{
					if(!aircraftmanager.alliesAerialTorpsUsed[i])
					{
						aircraftmanager.alliesAerialTorpsUsed[i] = true;
						ObjectPoolManager.DestroyPooled(aircraftmanager.alliesAerialTorps[i].gameObject);
					}	
				}
			}
			else
			{
				for(int i = 0; i < aircraftmanager.axisTorpNumber; i++)
				{
					if(!aircraftmanager.axisAerialTorpsUsed[i])
					{
						aircraftmanager.axisAerialTorpsUsed[i] = true;
						ObjectPoolManager.DestroyPooled(aircraftmanager.axisAerialTorps[i].gameObject);
					}
				}
			}
		}
	}
	
	public void SetStarshellLight()
	{
	}
	
	/// <summary>
	/// Star shells age only at night. Every shell loses one turn, and the array is then rebuilt in
	/// two passes: first counting the survivors so the new array has exactly the right size, then
	/// copying them in. For example, turnsActive [1,3] becomes [0,2], so one shell is kept and the
	/// first one is marked down.
	/// </summary>
	void CheckStarShells()
	{
		if(!GameDataManager.isNight)
		{
			return;
		}
		for(int i = 0; i < combatai.starshells.Length; i++)
		{
			combatai.starshells[i].turnsActive--;
		}
		int count = 0;
		for(int i = 0; i < combatai.starshells.Length; i++)
		{
			if(combatai.starshells[i].turnsActive > 0)
			{
				count++;
			}
		}
		StarShell[] filter = new StarShell[count];
		int k = 0;
		for(int i = 0; i < combatai.starshells.Length; i++)
		{
			if(combatai.starshells[i].turnsActive > 0)
			{
				filter[k] = combatai.starshells[i];
				k++;
			}
			else
			{
				combatai.starshells[i].down = true;
			}
		}
		combatai.starshells = filter;
	}
	
	/// <summary>
	/// Launches every queued torpedo of one side, ship-launched first and aerial second. Returns
	/// true only if at least one was launched, in which case the turn passes away from the player.
	/// </summary>
	public bool CheckAllLiveTorpedoes(bool playernavy)
	{
		// Star shells are aged here so that they tick once each time a side's torpedoes are
		// checked.
		CheckStarShells();
		
		bool firstTorp = true;
		
		int torpedoSide = 0;
		
		// Both counters are reset on every call, so totalTorpsinWater counts only this side's
		// volley.
		combatai.totalTorpsinWater = 0;
		
		combatai.torpsDone = 0;
		
		cameraFollowingTorpedo = null;
		
		Vessel[] fetchedVessels;
		if(playernavy)
		{
			fetchedVessels = GameDataManager.playervesselsonlevel;
			combatai.playertorpchecked = true;
		}
		else
		{
			fetchedVessels = GameDataManager.enemyvesselsonlevel;
			combatai.enemytorpchecked = true;
		}
		foreach(Vessel currentvessel in fetchedVessels)
		{
			if(currentvessel.hasTorpedoes || currentvessel.hasAirWings)
			{
				for(int j = 0; j < currentvessel.torpedoSource.torpedoesInWater.Length; j++)
				{
					if(!currentvessel.torpedoSource.torpedoSlotsUsed[j])//if used slot, they already have an assigned parabola position
					{
						if(currentvessel.torpedoSource.torpedoesInWater[j] != null)
						{	
							Projectile activeTorpedo = currentvessel.torpedoSource.torpedoesInWater[j];
							// The counter goes up before it is passed to ActivateTorpedo, so the
							// launch delays run 0.15 s, 0.30 s, 0.45 s and so on; even the first
							// torpedo waits.
							combatai.totalTorpsinWater++;
							StartCoroutine(ActivateTorpedo(activeTorpedo, combatai.totalTorpsinWater));
							// Only the first torpedo found gets the camera, and the HUD is
							// dismissed once, at that point.
							if(firstTorp)
							{
								activeTorpedo.cameraFollowObject = true;
								cameraFollowingTorpedo = activeTorpedo;
								HUD.StartTransition("Dismiss Back");
							}
							else
							{
								activeTorpedo.cameraFollowObject = false;
							}
							firstTorp = false;
							torpedoSide = activeTorpedo.whichNavy;
						}
					}
				}
			}
		}
		// The aerial pool is picked from the navy of the first vessel in the list, not from the
		// playernavy argument. The side's array must therefore hold at least one vessel, or
		// reading index 0 throws.
		if(fetchedVessels[0].whichNavy == 0)
		{
			aircraftmanager.alliesTorpNumberDone = 0;
			for(int i = 0; i < aircraftmanager.alliesTorpNumber; i++)
			{
				if(!aircraftmanager.alliesAerialTorpsUsed[i])
				{
					Projectile activeTorpedo = aircraftmanager.alliesAerialTorps[i];
					combatai.totalTorpsinWater++;
					StartCoroutine(ActivateTorpedo(activeTorpedo, combatai.totalTorpsinWater));
					if(firstTorp)
					{
						activeTorpedo.cameraFollowObject = true;
						cameraFollowingTorpedo = activeTorpedo;
						HUD.StartTransition("Dismiss Back");
					}
					else
					{
						activeTorpedo.cameraFollowObject = false;
					}
					firstTorp = false;
					torpedoSide = activeTorpedo.whichNavy;
				}	
			}
		}
		else
		{
			aircraftmanager.axisTorpNumberDone = 0;
			for(int i = 0; i < aircraftmanager.axisTorpNumber; i++)
			{
				if(!aircraftmanager.axisAerialTorpsUsed[i])
				{
					Projectile activeTorpedo = aircraftmanager.axisAerialTorps[i];
					combatai.totalTorpsinWater++;
					StartCoroutine(ActivateTorpedo(activeTorpedo, combatai.totalTorpsinWater));
					if(firstTorp)
					{
						activeTorpedo.cameraFollowObject = true;
						cameraFollowingTorpedo = activeTorpedo;
						HUD.StartTransition("Dismiss Back");
					}
					else
					{
						activeTorpedo.cameraFollowObject = false;
					}
					firstTorp = false;
				}
			}
		}
		// firstTorp stays true only when neither loop launched anything.
		if(!firstTorp)//if a torp exists
		{
			GameDataManager.PlayersTurn = false;
			GameDataManager.ActionDone = false;
			enemyactionText.Text = "Torpedoes in the water";
			EnemyActionDisplay.StartTransition("Bring In Forward");
			// The banner background uses element 1 when the launching side is navy 0, and element
			// 0 otherwise.
			if(fetchedVessels[0].whichNavy == 0)
			{
				levelloadmanager.enemyactionbackground[1].SetActive(true);
				levelloadmanager.enemyactionbackground[0].SetActive(false);
			}
			else
			{
				levelloadmanager.enemyactionbackground[1].SetActive(false);
				levelloadmanager.enemyactionbackground[0].SetActive(true);
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Waits i × 0.15 s and then arms the torpedo. It probes every opposing vessel to decide
	/// whether any lies ahead and within range, and if none does, the run time is cut so the
	/// torpedo finishes almost at once.
	/// </summary>
	IEnumerator ActivateTorpedo(Projectile activeTorpedo, int i)
	{
		float time = i * 0.15f;
		yield return new WaitForSeconds(time);
		// The guidance yaw is saved because the LookAt probes below overwrite the rotation.
		float guideY = activeTorpedo.torpedoGuidance.transform.localRotation.eulerAngles.y;
		bool haveTarget = false;
		// A torpedo of the player's navy probes the enemy vessels; any other torpedo probes the
		// player's vessels.
		if(activeTorpedo.whichNavy == GameDataManager.playerNavy)
		{
			for(int j = 0; j < GameDataManager.enemyvesselsonlevel.Length; j++)
			{
				activeTorpedo.torpedoGuidance.transform.LookAt(GameDataManager.enemyvesselsonlevel[j].transform.position);
				// A local yaw above 270 or below 90 means the target is within 90° of dead ahead.
				// For example, 300 counts as ahead and 200 is ignored. The target must also be
				// closer than 75.
				if(activeTorpedo.torpedoGuidance.transform.localRotation.eulerAngles.y > 270f || activeTorpedo.torpedoGuidance.transform.localRotation.eulerAngles.y < 90f)
				{
					float distance = Vector3.Distance(activeTorpedo.transform.position, GameDataManager.enemyvesselsonlevel[j].transform.position);
					if(distance < 75f)
					{
						haveTarget = true;
					}
				}
			}
		}
		else
		{
			for(int j = 0; j < GameDataManager.playervesselsonlevel.Length; j++)
			{
				activeTorpedo.torpedoGuidance.transform.LookAt(GameDataManager.playervesselsonlevel[j].transform.position);
				if(activeTorpedo.torpedoGuidance.transform.localRotation.eulerAngles.y > 270f || activeTorpedo.torpedoGuidance.transform.localRotation.eulerAngles.y < 90f)
				{
					float distance = Vector3.Distance(activeTorpedo.transform.position, GameDataManager.playervesselsonlevel[j].transform.position);
					if(distance < 75f)
					{
						haveTarget = true;
					}
				}
			}
		}
		
		// Slerp with t = 1 returns its second rotation. This sets the guidance to the saved yaw
		// with zero pitch and roll.
		activeTorpedo.torpedoGuidance.transform.localRotation = Quaternion.Slerp(activeTorpedo.torpedoGuidance.transform.localRotation, Quaternion.Euler(0,guideY,0), 1f);
		
		activeTorpedo.enabled = true;
		activeTorpedo.gameObject.SetActive(true);
		// For example, a torpedoSpeed of 20 gives a timerProjectile of about 3.0.
		activeTorpedo.timerProjectile = activeTorpedo.torpedoSpeed / 6.67f;
		if(!haveTarget)
		{
			activeTorpedo.torpedoTotalRunTime = 0.1f;
		}
		// Velocity is cleared because the object comes from a pool and may still carry motion from
		// its last use.
		activeTorpedo.GetComponent<Rigidbody>().velocity = Vector3.zero;
		activeTorpedo.shellbox.enabled = true;
		activeTorpedo.blastzone.collisionvolume.enabled = true;
		activeTorpedo.trail.Play();
	}
	
	/// <summary>
	/// Walks the gun mounts from the last to the first, starting CreateShells for each mount whose
	/// gunfiringpattern entry is 1. Returns whether any mount fired. gunfiringpattern must have at
	/// least gunMounts.Length entries. For example, with pattern [1,0,1,0] mounts 2 and 0 fire. A
	/// star shell fires only the highest-indexed selected mount and returns at once.
	/// </summary>
	public bool FireGuns(Vessel activeVessel, GameObject shell, float actualElevation, Quaternion shellRotation, GunSource gunSourceFiring, bool starshell)
	{
		int shellnumber = gunSourceFiring.gunMounts.Length - 1;
		float shellIndex = 1;//1 is normal
		int numberOfShells = gunSourceFiring.gunMounts.Length - 1;//-1 for 0 indexed array
		bool secondaryFired = false;
		// shellnumber starts equal to i and both drop together, so the pattern entry read always
		// belongs to mount i.
		for(int i = gunSourceFiring.gunMounts.Length - 1; i > -1; i--)
		{
			if(gunfiringpattern[shellnumber] == 1)
			{
				int minusShellIndex = 1;
				if(numberOfShells == 0)
				{
					minusShellIndex = 0;
				}
				StartCoroutine(CreateShells(activeVessel, shell, i, shellRotation, shellnumber, minusShellIndex, gunSourceFiring, actualElevation, starshell));
				secondaryFired = true;
				if(starshell)
				{
					return true;
				}
				numberOfShells--;
			}
			shellnumber--;
		}
		return secondaryFired;
	}
	
	/// <summary>
	/// Delays each mount by its index × 0.2 s, so mount 0 fires first whatever order FireGuns used.
	/// It then spawns the mount's muzzle flash and one shell coroutine per barrel, each with a
	/// sideways offset.
	/// </summary>
	IEnumerator CreateShells(Vessel activeVessel, GameObject shell, int i, Quaternion shellRotation, int shellnumber, int shellindex, GunSource gunSourceFiring, float actualElevation, bool starshell)
	{
		yield return new WaitForSeconds(i * 0.2f);
		ObjectPoolManager.CreatePooled(database.muzzleFlashes[gunSourceFiring.muzzleFlashIndex], 
			gunSourceFiring.muzzleFlashes[i].transform.position, 
			gunSourceFiring.muzzleFlashes[i].transform.rotation);
		// With barrel distance d, the offsets are: two barrels ±d; three barrels d, 0, −d; four
		// barrels d, d/2, −d/2, −d. Any other count gives 0. For example, d = 0.4 with four
		// barrels gives 0.4, 0.2, −0.2, −0.4.
		for(int j = 0; j < gunSourceFiring.numberOfBarrels[i]; j++)
		{
			float zoffset = 0f;
			if(gunSourceFiring.numberOfBarrels[i] == 2)
			{
				if(j == 0)
				{
					zoffset = gunSourceFiring.barrelDistance[i];
				}
				else
				{
					zoffset = -gunSourceFiring.barrelDistance[i];
				}
			}
			if(gunSourceFiring.numberOfBarrels[i] == 3)
			{
				if(j == 0)
				{
					zoffset = gunSourceFiring.barrelDistance[i];
				}
				else if(j == 1)
				{
					zoffset = 0f;
				}
				else
				{
					zoffset = -gunSourceFiring.barrelDistance[i];
				}
			}
			if(gunSourceFiring.numberOfBarrels[i] == 4)
			{
				if(j == 0)
				{
					zoffset = gunSourceFiring.barrelDistance[i];
				}
				else if(j == 1)
				{
					zoffset = gunSourceFiring.barrelDistance[i] / 2f;
				}
				else if(j == 2)
				{
					zoffset = -gunSourceFiring.barrelDistance[i] / 2f;
				}
				else
				{
					zoffset = -gunSourceFiring.barrelDistance[i];
				}
			}
			StartCoroutine(CreateIndividualShell(activeVessel, shell, i, shellRotation, shellnumber, shellindex, zoffset, j, gunSourceFiring, actualElevation, starshell));
			// A star shell leaves after its first barrel, so only one shell is made.
			if(starshell)
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Spawns one pooled shell at barrel i and aims it at distanceMarker. Its pitch is then forced
	/// to the elevation, its velocity set, and a random scatter added to every shell except the one
	/// that completes the guns on target.
	/// </summary>
	IEnumerator CreateIndividualShell(Vessel activeVessel, GameObject shell, int i, Quaternion shellRotation, int shellnumber, int shellindex, float zoffset, int j, GunSource gunSourceFiring, float actualElevation, bool starshell)
	{
		yield return new WaitForSeconds(0f);
		gunSourceFiring.totalShellsFired++;
		shell = ObjectPoolManager.CreatePooled(shell, 
				gunSourceFiring.gunBarrels[i].position, 
				gunSourceFiring.gunBarrels[i].rotation);
		// The offset moves the shell along its own local right axis, which spreads the barrels
		// side by side.
		shell.transform.Translate(Vector3.right * zoffset);
		
		shell.gameObject.transform.LookAt(distanceMarker.transform.position);
		// Only the yaw from LookAt is kept. Pitch becomes actualElevation and roll is zeroed.
		shell.gameObject.transform.rotation = Quaternion.Euler(actualElevation, shell.gameObject.transform.eulerAngles.y, 0f);
		Vector3 forward = transform.TransformDirection(transform.forward);
		shell.GetComponent<Rigidbody>().velocity = shell.transform.forward * gunSourceFiring.fireForce;
			
		shellindex = 1;
	
		// The shell whose running count reaches totalGunsOnTarget fires true and takes the camera.
		// For example, with 6 guns on target, the 6th shell spawned is that shell.
		if(gunSourceFiring.totalShellsFired == gunSourceFiring.totalGunsOnTarget)
		{
			shellindex = 0;
		}
		
		Projectile shellProjectile = shell.GetComponent<Projectile>();
		
		if(shellindex != 0)
		{
			// Scatter grows with the gun's force. For example, a fireForce of 60 gives up to ±4.5
			// along the first axis (60/20 × 1.5) and up to ±3 sideways (60/15 × 0.75).
			float zmodifier = Random.Range(-1.5f, 1.5f);
			float xmodifier = Random.Range(-0.75f, 0.75f);
			shell.GetComponent<Rigidbody>().AddRelativeForce(forward * (gunSourceFiring.fireForce / 20f) * zmodifier);
			shell.GetComponent<Rigidbody>().AddRelativeForce(this.transform.TransformDirection(transform.right) * (gunSourceFiring.fireForce / 15f) * xmodifier);
			shellProjectile.cameraFollowObject = false;
		}
		else
		{
			shellProjectile.cameraFollowObject = true;
		}
		shellProjectile.projectileCalibre = gunSourceFiring.gunCalibre;
		shellProjectile.firingVessel = activeVessel;
		shellProjectile.launchAngle = actualElevation;
		// The pitch falls as calibre rises. For example, calibre 8 gives 1.0 and calibre 4 gives
		// 1.2.
		shellProjectile.projectilepitch = (-0.05f * gunSourceFiring.gunCalibre) + 1.4f;
		
		if(gunSourceFiring.isSecondary)
		{
			shellProjectile.secondaryShell = true;
		}
		else
		{
			shellProjectile.secondaryShell = false;
		}
		
		if(shellProjectile.whichNavy == GameDataManager.playerNavy)
		{
			// For player shells, an action other than 0 to 3 leaves projectileDamageModifier
			// unchanged.
			if(GameDataManager.CurrentAction == 0 || GameDataManager.CurrentAction == 2)//if gunfire or hedgehog
			{
				shellProjectile.projectileDamageModifier = 1f;
			}
			if(GameDataManager.CurrentAction == 1 || GameDataManager.CurrentAction == 3)//if illumination or squid
			{
				shellProjectile.projectileDamageModifier = 1.5f;
			}
		}
		else
		{
			shellProjectile.projectileDamageModifier = 1f;
		}
		
		// A star shell always takes the camera, even when it was scattered.
		if(starshell)
		{
			shellProjectile.starShell = true;
			shellProjectile.cameraFollowObject = true;
		}
		else
		{
			shellProjectile.starShell = false;
		}
	}
	
	/// <summary>
	/// Updates the torpedo range readout and marker, but only while the HUD is shown. Anything at
	/// or under 1000 is raised to 1000 and shown red. Beyond the active vessel's torpedo range it
	/// is also red; otherwise it is shown pale green.
	/// </summary>
	void TorpedoRangefinding(float distance)
	{
		if(!GameDataManager.HUDActive)
		{
			return;
		}
		if(distance <= 1000f)
		{
			distance = 1000f;
			TorpedoRangeDisplay.SetColor(Color.red);
		}
		else
		{
			if(distance > GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].torpedoSource.torpedoRange)
			{
				TorpedoRangeDisplay.SetColor(Color.red);
			}
			else
			{
				TorpedoRangeDisplay.SetColor(new Color32(210,234,188,255));
			}
		}
		// The format puts in a thousands separator and pads to four digits. For example, 1500.4
		// shows as "1,500".
		string readout = string.Format("{0:0,000}",distance);
		
		TorpedoRangeDisplay.Text = readout;
		// The same distance is scaled into the marker's local z. For example, 1000 gives about
		// 3.33 (1000 / 75.13 / 4).
		distanceMarker.transform.localPosition = new Vector3(0f, 0f, distance / 75.13f / 4f);
	}
	
	/// <summary>
	/// Writes the solution from CalculateTorpedoSolution as two lines: the angle with one decimal,
	/// then the range scaled by 300.52. For example, x = 5 shows "1,503".
	/// </summary>
	public void TorpedoRangeUpdate(Vector2 parameters)
	{
		parameters.x *= 300.52f;
		torpRange.Text = string.Format("{0:0.0}",parameters.y) + "\n";
		torpRange.Text += string.Format("{0:0,000}",parameters.x);
	}
	
	//parameters.x is range, y is relative angle
	public Vector2 CalculateTorpedoSolution(Vessel activeVessel, Vessel targetVessel)
	{
		// Predicts where the target will be and returns the range and the relative bearing to that
		// point. Travel time is floor(distance / (torpedoSpeed / 5)). The target is moved ahead
		// along its own forward axis by shipSpeed.z × time, and the time is worked out again from
		// that point.
		float totalDistance = Vector3.Distance(activeVessel.transform.position, targetVessel.transform.position);
		
		float timeTaken = Mathf.Floor(totalDistance / (activeVessel.torpedoSource.torpedoSpeed / 5f));
		
		// directionFinder is borrowed as a scratch transform. It is parented to the target here,
		// later to the shooter, and is finally left unparented.
		directionFinder.transform.parent = targetVessel.transform;
		directionFinder.transform.localPosition = Vector3.zero;
		directionFinder.transform.localRotation = Quaternion.identity;
		directionFinder.transform.Translate(Vector3.forward * targetVessel.shipSpeed.z * timeTaken, Space.Self);
		
		float newDistance = Vector3.Distance(activeVessel.transform.position, directionFinder.transform.position);
		float newTimeTaken = Mathf.Floor(newDistance / (activeVessel.torpedoSource.torpedoSpeed / 5f));
		
		// Only one refinement is made. For example, with distance 40 and speed 50 the time is 4;
		// shipSpeed.z 2 puts the point 8 ahead. If the new distance were 50, the time would become
		// 5 and the point is redone 10 ahead.
		if(newTimeTaken != timeTaken)
		{
			directionFinder.transform.localPosition = Vector3.zero;
			directionFinder.transform.localRotation = Quaternion.identity;
			directionFinder.transform.Translate(Vector3.forward * targetVessel.shipSpeed.z * newTimeTaken, Space.Self);
			newDistance = Vector3.Distance(activeVessel.transform.position, directionFinder.transform.position);
		}
		
		Vector3 foundPosition = directionFinder.transform.position;
		directionFinder.transform.parent = activeVessel.transform;
		directionFinder.transform.localPosition = Vector3.zero;
		
		directionFinder.transform.LookAt(foundPosition);
		
		// Local yaw relative to the shooter, in the 0 to 360 range that Unity reports.
		float relativeAngle = directionFinder.transform.localEulerAngles.y;
		
		directionFinder.transform.parent = null;
		
		return new Vector2(newDistance, relativeAngle);
	}
	
	/// <summary>
	/// Raises the active vessel's telegraph by one, capped at 5, and moves the marker to match.
	/// </summary>
	void IncreaseTelegraph()
	{
		GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue++;
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue > 5)
		{
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue = 5;
		}
		SetTelegraphMarker(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue);
	}
	
	/// <summary>
	/// Lowers the telegraph by one, floored at 0, and moves the marker to match.
	/// </summary>
	void DecreaseTelegraph()
	{
		GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue--;
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue < 0)
		{
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue = 0;
		}
		SetTelegraphMarker(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue);
	}
	
	/// <summary>
	/// The marker steps 9.08 per notch, centred on value 3. For example, value 3 gives y 4.54,
	/// value 5 gives 22.70, and value 0 gives −22.70.
	/// </summary>
	public void SetTelegraphMarker(int value)
	{
		float modifier = value;
		modifier -= 3f;
		telegraphMarker.transform.localPosition = new Vector3(-4.22f, 4.54f + (9.08f * modifier), 0f);
	}
	
	/// <summary>
	/// Every vessel within 16.64 of the burst has isIlluminated set to 3 and its visual range
	/// raised by 33.3 over the level's base.
	/// </summary>
	public void StarShell(Vector3 illuminationposition)
	{
		foreach(Vessel ship in levelloadmanager.tacticalmap.allVesselsList)
		{
			if(Vector3.Distance(illuminationposition, ship.transform.position) < 16.64f)
			{
				ship.shipData.isIlluminated = 3;
				ship.shipData.visualRange = LevelLoadManager.visualRange + 33.3f;
			}
		}
	}
	
	/// <summary>
	/// When the active vessel is submerged below depth 1, zooming is refused by resetting the
	/// toggle to 0. Otherwise the skybox is recentred on the vessel before the view is switched.
	/// </summary>
	public void ZoomViewButton()
	{
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submerged && GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submarineFunctions.currentDepth > 1)
		{
			binoculars.SetToggleState(0);
		}
		else
		{
			skyobjectcenterer.ForceSkyboxPosition(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform);
			ZoomView();
		}
	}
	
	/// <summary>
	/// Binocular state 1 zooms in unless the vessel is sinking; any other state, or a sinking
	/// vessel, restores the normal view. Submerged vessels get the periscope mask, scope tape
	/// height and a 0.2 near clip. Surfaced vessels get the binocular mask, director tape height
	/// and a 2 near clip.
	/// </summary>
	public void ZoomView()
	{
		if(ManualCameraZoom.underwater)
		{
			levelloadmanager.EnvironmentSwitch(false);
		}
		int number = binoculars.StateNum;
		if(number == 1 && !GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].isSinking)
		{
			zoomToggle.gameObject.SetActive(true);
			SetFOV();
			Transform thisVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform;
			// The camera mount sits at the vessel's x and z at a fixed height: 1000.2 surfaced,
			// 1000.048 submerged.
			float height = 1000.2f;
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submerged)
			{
				height = 1000f + 0.048f;
				periscopeMask.SetActive(true);
				binocularMask.SetActive(false);
				
				tapeBearingGameObject.transform.position = new Vector3(tapeBearingGameObject.transform.position.x, levelloadmanager.scopeTransformPosition.position.y, tapeBearingGameObject.transform.position.z);
				
				MainCamera.GetComponent<Camera>().nearClipPlane = 0.2f;
			}
			else
			{
				periscopeMask.SetActive(false);
				binocularMask.SetActive(true);
				
				tapeBearingGameObject.transform.position = new Vector3(tapeBearingGameObject.transform.position.x, levelloadmanager.directorTapePosition.position.y, tapeBearingGameObject.transform.position.z);
				
				MainCamera.GetComponent<Camera>().nearClipPlane = 2f;
			}
			cameraMount.transform.position = new Vector3(thisVessel.position.x, height, thisVessel.position.z);
			
			MainCamera.transform.localPosition = Vector3.zero;
			MainCamera.transform.localRotation = Quaternion.identity;
			
			ManualCameraZoom.cameraMount = cameraMount;
			ManualCameraZoom.binoculars = true;
			
			weatherholder.transform.localPosition = new Vector3(0f,0f,2.5f);
			
			GameDataManager.followIJN = false;
		}
		else
		{
			// In the normal view the skybox is recentred only on the player's turn.
			if(GameDataManager.PlayersTurn)
			{
				skyobjectcenterer.ForceSkyboxPosition(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform);
			}
			
			zoomToggle.gameObject.SetActive(false);
			
			if(followIJNButton.StateNum == 0)
			{
				GameDataManager.followIJN = true;
			}
			else
			{
				GameDataManager.followIJN = false;
			}
			
			MainCamera.GetComponent<Camera>().fieldOfView = 30f;
			periscopeMask.SetActive(false);
			binocularMask.SetActive(false);
			// The tape is white underwater or at night, and black by day.
			if(ManualCameraZoom.underwater)
			{
				tapeBearing.SetColor("_Color", Color.white);
				bearingMarker.SetColor(Color.white);
			}
			else
			{
				if(!GameDataManager.isNight)
				{
					tapeBearing.SetColor("_Color", Color.black);
					bearingMarker.SetColor (Color.black);
				}
				else
				{
					tapeBearing.SetColor("_Color", Color.white);
					bearingMarker.SetColor (Color.white);
				}
			}
			
			tapeBearingGameObject.transform.localPosition = new Vector3(tapeBearingGameObject.transform.localPosition.x, 7.25f, tapeBearingGameObject.transform.localPosition.z);
			
			MainCamera.GetComponent<Camera>().nearClipPlane = 0.2f;
			
			ManualCameraZoom.cameraMount = null;
			ManualCameraZoom.binoculars = false;
			
			weatherholder.transform.localPosition = new Vector3(0f,0f,0.5f);
		}
	}
	
	/// <summary>
	/// Forcing the toggle to 0 makes ZoomView take its normal-view branch.
	/// </summary>
	public void CancelZoom()
	{
		binoculars.SetToggleState(0);
		ZoomView();
	}
	
	/// <summary>
	/// Each zoom step halves the field of view, from 15 down to 1.875. Any other state leaves the
	/// field of view unchanged.
	/// </summary>
	public void SetFOV()
	{
		switch(zoomToggle.StateNum)
		{
			case 0:
				MainCamera.GetComponent<Camera>().fieldOfView = 15f;
			break;
			case 1:
				MainCamera.GetComponent<Camera>().fieldOfView = 7.5f;
			break;
			case 2:
				MainCamera.GetComponent<Camera>().fieldOfView = 3.75f;
			break;
			case 3:
				MainCamera.GetComponent<Camera>().fieldOfView = 1.875f;
			break;
		}
	}
	
	/// <summary>
	/// Turns the camera's yaw relative to the vessel into a vertical offset on the solution tape,
	/// then refreshes the solution. Nothing happens while CurrentAction is −1.
	/// </summary>
	public void SetBearingToView()
	{
		if(GameDataManager.CurrentAction != -1)
		{
			// The angle is wrapped into −180..180. For example, camera 350 and vessel 10 gives
			// 340, which becomes −20; camera 10 and vessel 350 gives −340, which becomes 20.
			float thisbearing = MainCamera.transform.eulerAngles.y - GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.eulerAngles.y;
			if(thisbearing > 360f)
			{
				thisbearing -= 360f;
			}
			else if(thisbearing < 0f)
			{
				thisbearing += 360f;
			}
			if(thisbearing > 180f)
			{
				thisbearing -= 360f;
			}
			// For example, −20 becomes an offset of about 0.026 once divided and negated.
			thisbearing /= 767.26f;
			tapeBearingSolution.SetTextureOffset("_MainTex", new Vector2(0f, -thisbearing));
			SolutionUpdate();
		}
	}
	
	/// <summary>
	/// Shows or hides the bearing marker. Colours change only when it is shown: white underwater,
	/// the level's tape colour otherwise.
	/// </summary>
	void SetBearingTape(bool status)
	{
		if(status)
		{
			bearingMarker.gameObject.SetActive(true);
			if(ManualCameraZoom.underwater)
			{
				tapeBearing.SetColor("_Color", Color.white);
				bearingMarker.SetColor (Color.white);
			}
			else
			{
				tapeBearing.SetColor("_Color",levelloadmanager.tapeColor);
				bearingMarker.SetColor (levelloadmanager.tapeColor);
			}
		}
		else
		{
			bearingMarker.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Places the ASW marker when the vessel carries ASW weapons, then searches for the nearest
	/// submerged enemy within sonar range. The readout and sonar marker are shown only when a
	/// contact is found.
	/// </summary>
	void SonarCheck()
	{
		// The marker is hidden first, so it only appears when this call finds a contact.
		sonar_marker.SetActive(false);
		
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].whichNavy != GameDataManager.playerNavy)
		{
			return;
		}
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].damagesystem.damageArrayValues.Length == 0)
		{
			return;
		}
		
		// The ASW marker goes 3.6 ahead along the vessel's heading and is then made level and
		// unparented. This happens before the damage check, so it is placed even with sonar
		// offline.
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.hasHedgeHog || GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.hasSquid)
		{
			asw_marker.transform.parent = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform;
			asw_marker.transform.localPosition = Vector3.zero;
			asw_marker.transform.localRotation = Quaternion.identity;
			asw_marker.transform.Translate(Vector3.forward * 3.6f);
			asw_marker.transform.rotation = Quaternion.identity;
			asw_marker.transform.parent = null;
			asw_marker.transform.position = new Vector3(asw_marker.transform.position.x, 1000.002f, asw_marker.transform.position.z);
		}
		
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].damagesystem.damageArrayValues[9] != 0)//9 is sonar damage
		{
			SetMessageText("Sonar offline");
			return;
		}
		
		// 500 is larger than any detection radius, which is at most 50, so distance < 500 below
		// means at least one contact.
		float distance = 500f;
		float checkDistance = 500f;
		int index = 0;
		float detectionDistance = 30f;
		
		for(int i = 0; i < combatai.enemyVessels.Length; i++)
		{
			if(combatai.enemyVessels[i].submerged)
			{
				// A boat deeper than periscope depth is heard 20 further off.
				detectionDistance = 30f;
				if(combatai.enemyVessels[i].submarineFunctions.currentDepth > 1)
				{
					detectionDistance += 20f;
				}
				checkDistance = Vector3.Distance(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position, combatai.enemyVessels[i].transform.position);
				if(checkDistance < detectionDistance)
				{
					// Every submerged enemy inside its radius is flagged detected, not just the
					// nearest.
					combatai.enemyVessels[i].detected = true;
					if(checkDistance < distance)
					{
						distance = checkDistance;
						index = i;
					}
				}
			}
		}
		if(distance < 500f)
		{
			// The ping plays only if the active vessel has not acted, the player is navy 0, and
			// the vessel is not a submarine. It plays at a quarter of the current volume.
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].takenaction == 0 && GameDataManager.playerNavy == 0 && !GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].isSubmarine)
			{
				sonarPing.GetComponent<AudioSource>().volume = GameDataManager.currentvolume * 0.25f;
				sonarPing.GetComponent<AudioSource>().Play();
			}
			float bearingAngle = GetBearingToVessel(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot], combatai.enemyVessels[index]);
			// Negative bearings are turned positive. For example, −30 becomes 330.
			if(bearingAngle < 0)
			{
				bearingAngle = 360f + bearingAngle;
			}
			sonarReadout.Text = "Sonar: Contact Bearing " + string.Format("{0:0.0}",bearingAngle) + "$ ";
			
			// Depths outside 1 to 4 are reported as periscope depth.
			switch(combatai.enemyVessels[index].submarineFunctions.currentDepth)
			{
				case 1:
					sonarReadout.Text += "Periscope Depth";
				break;
				case 2:
					sonarReadout.Text += "Shallow";
				break;
				case 3:
					sonarReadout.Text += "Deep";
				break;
				case 4:
					sonarReadout.Text += "Very Deep";
				break;
				default:
					sonarReadout.Text += "Periscope Depth";
				break;
			}
			// The map marker is shown only when the player's vessel is on the surface.
			if(!GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submerged)
			{
				sonar_marker.transform.position = new Vector3(combatai.enemyVessels[index].transform.position.x, 1000f, combatai.enemyVessels[index].transform.position.z);
				sonar_marker.SetActive(true);
			}
			
			sonarReadoutBackground.SetActive(true);
		}
		
	}
}
