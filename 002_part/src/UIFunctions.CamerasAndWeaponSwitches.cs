/*
 * Drives the combat UI for the active player ship and the per-turn upkeep of every vessel. Aim
 * sliders, tape readouts, camera and weapon panels are set up from the vessel at
 * GameDataManager.activePlayerSlot and from GameDataManager.CurrentAction. CheckIfPlayersTurn
 * chooses that slot and calls ResetSliders, so it must run before the panel-switch methods read
 * the slot. Torpedo fire is split into steps: MarkTorpedo fills one salvo slot per mark,
 * TorpedoesAway hands off to DoAction, and SpawnTorpedo launches slot i from the arrays
 * MarkTorpedo filled. CheckTorps, CheckGuns and RepairSubsystems advance reload and repair
 * counters by one turn per call.
 */
using UnityEngine;
using System.Collections;

public partial class UIFunctions : MonoBehaviour
{
	/// <summary>
	/// With torpedo fine-tune on, the slider's current position becomes an absolute origin and the
	/// slider recentres, so further movement is an offset from it. For example, a slider at .75
	/// gives an origin of 360 * (.75 - .5) = 90 degrees and the slider goes back to .5. With
	/// fine-tune off, a heading of 90 puts the slider at 90/360 + .5 = .75.
	/// </summary>
	void SetRotationOriginTorpedo ()
	{
		if (finetunesliders [1].StateNum == 1) {
			rotationorigin = 360 * (float)((-.5) + TorpedoSlider.Value);
			TorpedoSlider.Value = .5f;
			torpedoFineTuneDisplay.SetActive (true);
		} else {
			TorpedoSlider.Value = (((GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].CurrentHeading) /360f) + .5f);
			torpedoFineTuneDisplay.SetActive (false);
		}
	}

	/// <summary>
	/// Works like SetRotationOriginTorpedo but reads toggle 0 and the gun heading slider. It then
	/// calls SetElevationOrigin, which reads the same toggle, so bearing and elevation always enter
	/// or leave fine-tune together.
	/// </summary>
	void SetRotationOriginGuns ()
	{
		if (finetunesliders [0].StateNum == 1) {
			rotationorigin = 360 * (float)((-.5) + HeadingSlider.Value);
			HeadingSlider.Value = .5f;
		} else {
			HeadingSlider.Value = (((GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].CurrentHeading) / 360f) + .5f);
		}

		if (finetunesliders [0].StateNum == 1) {
			bearingFineTuneDisplay.SetActive (true);
		} else {
			bearingFineTuneDisplay.SetActive (false);
		}
		
		SetElevationOrigin ();
	}

	/// <summary>
	/// Elevation spans 0 to 45 across the slider. In fine-tune the current position becomes the
	/// origin, so .5 gives 22.5 and the slider recentres; otherwise an elevation of 9 puts the
	/// slider at 9/45 = .2.
	/// </summary>
	void SetElevationOrigin ()
	{
		if (finetunesliders [0].StateNum == 1) {
			elevationorigin = 45 * (ElevationSlider.Value);
			ElevationSlider.Value = .5f;
			elevationFineTuneDisplay.SetActive (true);
		} else {
			ElevationSlider.Value = ((GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].CurrentElevation) / 45f);
			elevationFineTuneDisplay.SetActive (false);
		}
	}

	/// <summary>
	/// Hides the HUD by moving it to z -500 and the bearing marker to z 500, and shows it by
	/// setting those z values back to 0. The objects stay active either way, and the marker keeps
	/// its x and y.
	/// </summary>
	void HudDisplayed (bool displayed)
	{
		if (displayed) {
			HUDholder.transform.localPosition = Vector3.zero;
			bearingMarker.transform.localPosition = new Vector3 (bearingMarker.transform.localPosition.x, bearingMarker.transform.localPosition.y, 0);
		} else {
			HUDholder.transform.localPosition = new Vector3 (0, 0, -500);
			bearingMarker.transform.localPosition = new Vector3 (bearingMarker.transform.localPosition.x, bearingMarker.transform.localPosition.y, 500);
		}
	}

	/// <summary>
	/// The test reads the global GameDataManager.CurrentAction and matches five aircraft-related
	/// commands, including the spotter recon entries from both the smoke and misc command sets.
	/// </summary>
	bool IsAircraftAction (int currentAction)
	{
		if (GameDataManager.CurrentAction == (int)GameDataManager.ActionMoveCommands.launchAircraft || GameDataManager.CurrentAction == (int)GameDataManager.ActionMoveCommands.combatAirPatrol || GameDataManager.CurrentAction == (int)GameDataManager.ActionMoveCommands.airStrike || GameDataManager.CurrentAction == (int)GameDataManager.ActionSmokeCommands.spotterAircraftRecon || GameDataManager.CurrentAction == (int)GameDataManager.ActionMiscCommands.spotterAircraftRecon) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// The camera changes only when follow mode is on or the caller asks to follow. In that case
	/// the current zoom is saved to lastcamerazoom before distance is overwritten, and yaw is
	/// copied from the target only under auto-rotate or an explicit follow. LateUpdate is called
	/// directly so the zoom script runs again within this call.
	/// </summary>
	public void AircraftCamera (Transform position, bool follow, float distance, float y)
	{
		if (GameDataManager.followIJN || follow) {
			GameDataManager.lastcamerazoom = ManualCameraZoom.distance;
			ManualCameraZoom.distance = distance;
			ManualCameraZoom.minAircraftDistance = distance;
			ManualCameraZoom.y = y;
			ManualCameraZoom.followingAircraft = true;
			if (GameDataManager.followIJNAutoRotate || follow) {
				ManualCameraZoom.x = position.eulerAngles.y;
			}
			skyobjectcenterer.ForceSkyboxPosition (position);		
		}
		GameDataManager.manualcamerazoom.LateUpdate ();
	}

	public void ResetMainCamera ()
	{
		// Restores the main camera to full-screen, depth 0 and a 30-degree field of view.
		MainCamera.GetComponent<Camera> ().depth = 0;
		MainCamera.GetComponent<Camera> ().rect = new Rect (0, 0, 1, 1);
		MainCamera.GetComponent<Camera> ().fieldOfView = 30;	
	}

	public void BackToPlayerShip ()
	{
		// Recentres the skybox on the active ship and sets the camera's minimum zoom from that
		// ship's data.
		skyobjectcenterer.ForceSkyboxPosition (GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].transform);
		ManualCameraZoom.minDistance = GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].shipData.cameraDistance;
	}

	public void BackToMain ()
	{
		// An open shipyard is left first: its panel and preview go, and the backdrop is rendered anew.
		if (shipyardRightPanel.activeSelf) {
			shipyardRightPanel.SetActive (false);
			ClearStartBackgroundRender ();
			GameDataManager.enemyshipsonlevel [0] = null;
		}
		// The backdrop is rendered again only when it is not already running;
		// ClearStartBackgroundRender above sets startRender to false, so the shipyard case always
		// reaches this call.
		if (!GameDataManager.startRender) {
			levelloadmanager.Background3DRender (false);
		}
	}

	void BackToMainRender ()
	{
		// startRender is set before the render call so that ClearStartBackgroundRender will later
		// tear this backdrop down.
		GameDataManager.startRender = true;
		levelloadmanager.Background3DRender (false);
		pacificmap.SetActive (false);
		ResetMainCamera ();
	}

	public void WaveSoundOff ()
	{
		oceansound.Stop ();
	}

	void DismissHelp ()
	{
		levelloadmanager.Background3DRender (false);
	}

	public void ClearStartBackgroundRender ()
	{
		// Runs only while the start backdrop is active, and clears the flag at the end, so a
		// second call does nothing.
		if (!GameDataManager.startRender)
			return;
		RenderSettings.fog = false;
		Destroy (levelloadmanager.environmentObject.gameObject);
		Destroy (levelloadmanager.oceanObjectInstance.gameObject);

		// The skybox texture is released before UnloadUnusedAssets so that texture no longer
		// counts as in use and can be unloaded.
		skyboxmaterial.SetTexture ("_MainTex", null); 
		Resources.UnloadUnusedAssets ();
		// Destroys every enemy ship object up to enemyNumberofShips, the ones shown in the
		// backdrop.
		for (int i = 0; i < GameDataManager.enemyNumberofShips; i++) {
			Destroy (GameDataManager.enemyshipsonlevel [i]);
		}	
		MainCamera.active = false;
		AudioListener oceanaudio = MainCamera.GetComponent<AudioListener> ();
		oceanaudio.enabled = false;
		GameDataManager.startRender = false;
		System.GC.Collect ();
	}

	/// <summary>
	/// One reload tick per call for each tube group. A group only progresses while it has empty
	/// tubes, torpedoes remain aboard and its damage entry (tube index plus 22) is zero. With
	/// turnsToReload 3, three undamaged calls load one torpedo and take one from the stock.
	/// </summary>
	public void CheckTorps (Vessel activeVessel)
	{	
		if (!activeVessel.hasTorpedoes) {
			return;
		}
		TorpedoSource torpedosource = activeVessel.torpedoSource;	
		for (int i = 0; i < (torpedosource.numberOfTubes.Length); i++) {
			// See if the Tubes are Full
			if (torpedosource.numberOfLoadedTubes [i] < torpedosource.numberOfTubes [i]) {	
				// If there are torpedoes to reload
				if (torpedosource.currentTorpsOnBoard > 0 && activeVessel.damagesystem.damageArrayValues [i + 22] == 0) {
					// Progress is only counted here; the load itself happens once the counter
					// reaches turnsToReload.
					torpedosource.torpedoReloadStatus [i] = torpedosource.torpedoReloadStatus [i] + 1;
					// If the Tube Reload # for this tube has been satisfied, reset	
					if (torpedosource.torpedoReloadStatus [i] >= torpedosource.turnsToReload [i]) {
						torpedosource.torpedoReloadStatus [i] = 0; 
						torpedosource.currentTorpsOnBoard -= 1;
						torpedosource.numberOfLoadedTubes [i] += 1;
						// Only ships of the player's navy post the reload message.
						if (activeVessel.whichNavy == GameDataManager.playerNavy) {
							GameDataManager.playermessage = "Torpedo Reloaded";	
						}
					}
				}				
			}
		}
	}

	/// <summary>
	/// Each call lowers every damaged entry by one, except the rudder, which this method never
	/// repairs.
	/// </summary>
	public void RepairSubsystems (Vessel activeVessel)
	{
		for (int i = 0; i < activeVessel.damagesystem.damageArrayValues.Length; i++) {
			if ((activeVessel.damagesystem.damageArrayValues [i] > 0)&&(i!=(int)GameDataManager.dsubsystems.rudder)) {
				activeVessel.damagesystem.damageArrayValues [i] -= 1;
			}
			// Player ships get a second chance per subsystem of shipXPRank * .05; rank 4 gives a
			// 20% chance of one more point of repair on each entry.
			if (activeVessel.whichNavy == GameDataManager.playerNavy) {
				if (Random.value < (activeVessel.shipData.shipXPRank * .05f)) {
					if ((activeVessel.damagesystem.damageArrayValues [i] > 0) && (i != (int)GameDataManager.dsubsystems.rudder)) {
						activeVessel.damagesystem.damageArrayValues [i] -= 1;
					}
				}
			}
		}
	}

	/// <summary>
	/// Reloads primary guns group by group, then secondary guns. A group counts up only while its
	/// damage entry (group plus 12) is zero, but the completion check runs every call.
	/// </summary>
	public void CheckGuns (Vessel activeVessel)
	{
		if (!activeVessel.hasGuns) {
			return;
		}
		GunSource gun = activeVessel.gunSource;
		for (int barrelgroup = 0; barrelgroup < gun.gunMounts.Length; barrelgroup++) {	
			// Check if barrels are partially loaded
			if (gun.numberOfLoadedBarrels [barrelgroup] < gun.numberOfBarrels [barrelgroup]) {	
				// A negative reload status is never counted up.
				if (gun.gunsReloadStatus [barrelgroup] >= 0 && activeVessel.damagesystem.damageArrayValues [barrelgroup + 12] == 0) {
					gun.gunsReloadStatus [barrelgroup]++;
				}
				// Check Reload Counter for each Gun group
				if (gun.gunsReloadStatus [barrelgroup] >= gun.turnsToReload [barrelgroup]) {
					// If reload has been completed reset the reloadstatustracker for the array
					gun.gunsReloadStatus [barrelgroup] = 0; 
					// check each barrel in each wing
					for (int barrel = gun.numberOfLoadedBarrels [barrelgroup]; barrel < gun.numberOfBarrels [barrelgroup]; barrel++) {
						// On completion every empty barrel is filled, one shell each, while shells
						// last. With 3 barrels, 1 loaded and 1 shell left, one barrel loads and
						// the rest stay empty until a later completion.
						if (gun.ammoShells > 0) {
							//add barrel
							gun.numberOfLoadedBarrels [barrelgroup]++;
							//subtract ammo for that load
							gun.ammoShells--;	
						}
					}					
				}
			}

		}
		// Secondary mounts are split in two halves, checked against damage entries 20 and 21. With
		// 5 mounts the split is 2.5, so groups 0 to 2 use entry 20 and groups 3 and 4 use entry
		// 21.
		if (activeVessel.hasSecondaryGuns) {
			gun = activeVessel.secondaryGunSource;
			for (int barrelgroup = 0; barrelgroup < gun.gunMounts.Length; barrelgroup++) {	
				// Check if barrels are partially loaded
				if (gun.numberOfLoadedBarrels [barrelgroup] < gun.numberOfBarrels [barrelgroup]) {	
					if (gun.gunsReloadStatus [barrelgroup] >= 0) {
						if (barrelgroup < (gun.gunMounts.Length / 2f) && activeVessel.damagesystem.damageArrayValues [20] == 0) {
							gun.gunsReloadStatus [barrelgroup] += 1;
						} else if (barrelgroup >= (gun.gunMounts.Length / 2f) && activeVessel.damagesystem.damageArrayValues [21] == 0) {
							gun.gunsReloadStatus [barrelgroup] += 1;
						}
					}
					// Check Reload Counter for each Gun group
					if (gun.gunsReloadStatus [barrelgroup] >= gun.turnsToReload [barrelgroup]) {
						// If reload has been completed reset the reloadstatustracker for the array
						gun.gunsReloadStatus [barrelgroup] = 0; 
						// check each barrel in each wing
						for (int barrel = gun.numberOfLoadedBarrels [barrelgroup]; barrel < gun.numberOfBarrels [barrelgroup]; barrel++) {
							if (gun.ammoShells > 0) {
								//add barrel
								gun.numberOfLoadedBarrels [barrelgroup] += 1;
								//subtract ammo for that load
								gun.ammoShells -= 1;	
							}
						}					
					}
				}				
			}

		}
	}

	/// <summary>
	/// Called to decide whether the player moves next. The scan starts at slot 0, so the
	/// lowest-numbered eligible ship becomes active.
	/// </summary>
	public bool CheckIfPlayersTurn ()
	{
		// END GAME if the enemy has been defeated
		if (GameDataManager.enemyNumberofShips == GameDataManager.enemysunk) {
			// Sets the turn number to -5 once every enemy ship is sunk.
			GameDataManager.turnNumber = -5;	
			return false;
		}
		// After the enemy side finishes, player ships are reset once and the flag is cleared so
		// the reset is not repeated.
		if (ijnFinished) {
			ResetTakenAction ();
			ijnFinished = false;
		}
		for (int i = 0; i < GameDataManager.playerNumberofShips; i++) {
			// if a ship hasn't taken an action and is not at the bottom of the sea...
			if (GameDataManager.playervesselsonlevel [i].takenaction < 2 && !GameDataManager.playervesselsonlevel [i].isSinking && !GameDataManager.playervesselsonlevel [i].shipData.disengaged) {
				//set the ActiveShip
				GameDataManager.ActiveShip = GameDataManager.playervesselsonlevel [i].shipID;	
				// activePlayerSlot is read by nearly every method in this class, so it is set
				// before ResetSliders and the sonar check run.
				GameDataManager.activePlayerSlot = i;
				//set the player turn flag to true for Update()
				GameDataManager.PlayersTurn = true;	
				ResetSliders (GameDataManager.playervesselsonlevel [i]);
				GameDataManager.playerNavy = GameDataManager.playervesselsonlevel [i].whichNavy;
				if (GameDataManager.playervesselsonlevel [i].shipData.hasSonar) {
					SonarCheck ();
				}
				return true;
			}
		}
		// No ship left that can act: the player's turn is over.
		return false;	
	}

	/// <summary>
	/// Without AI this always returns false. A ship counts as done if it acted more than once, is
	/// sinking or capsizing, is above 1500 in height, or has disengaged. With no enemy ships the
	/// count 0 equals the total 0, so it returns true.
	/// </summary>
	bool AllEnemyDone ()
	{
		if (MissionManager.noAI) {			
			return false;
		}
		int numberDone = 0;
		for (int i = 0; i < GameDataManager.enemyNumberofShips; i++) {
			Vessel evessel = GameDataManager.enemyvesselsonlevel [i];
			if (evessel.takenaction > 1 || evessel.isSinking || evessel.isCapsizing || evessel.transform.position.y > 1500 || evessel.shipData.disengaged) {
				numberDone++;
			}
		}
		if (numberDone == GameDataManager.enemyNumberofShips) {
			return true;
		}
		return false;		
	}

	/// <summary>
	/// Brings the tapes, rudder, aircraft sliders and telegraph in line with the ship being
	/// activated.
	/// </summary>
	void ResetSliders (Vessel activeVessel)
	{
		//Revert current action to last action if still in movement
		if (activeVessel.takenaction < 1) {
			// A ship that has not yet acted this turn resumes its last chosen action.
			GameDataManager.CurrentAction = activeVessel.lastActionTaken;
		}
		// The branches are tested in order against lastActionTaken, each catching values from the
		// previous bound up to the next. Below Beam reads the primary guns, below StarShell the
		// secondary guns, StarShell itself the secondary guns when present and the primary guns
		// otherwise, and below lowspeedTurnLeft the torpedoes. Any higher action leaves the tapes
		// unchanged.
		if (activeVessel.lastActionTaken < (int)GameDataManager.ActionGunsCommands.Beam) {
			float currentHeading = activeVessel.gunSource.currentHeading / 767.26f;
			tapeBearingSolution.SetTextureOffset ("_MainTex", new Vector2 (0, -currentHeading));
			float currentElevation = activeVessel.gunSource.currentElevation / 63.991f;
			tapeRange.SetTextureOffset ("_MainTex", new Vector2 (0, currentElevation + .0045f));
		} else if (activeVessel.lastActionTaken < (int)GameDataManager.ActionGunsCommands.StarShell) {
			float currentHeading = activeVessel.secondaryGunSource.currentHeading / 767.26f;
			tapeBearingSolution.SetTextureOffset ("_MainTex", new Vector2 (0, -currentHeading));
			float currentElevation = activeVessel.secondaryGunSource.currentElevation / 63.991f;
			tapeRange.SetTextureOffset ("_MainTex", new Vector2 (0, currentElevation + .0045f));
		} else if (activeVessel.lastActionTaken == (int)GameDataManager.ActionGunsCommands.StarShell) {
			if (activeVessel.hasSecondaryGuns) {
				float currentHeading = activeVessel.secondaryGunSource.currentHeading / 767.26f;
				tapeBearingSolution.SetTextureOffset ("_MainTex", new Vector2 (0, -currentHeading));
				float currentElevation = activeVessel.secondaryGunSource.currentElevation / 63.991f;
				tapeRange.SetTextureOffset ("_MainTex", new Vector2 (0, currentElevation + .0045f));
			} else {
				float currentHeading = activeVessel.gunSource.currentHeading / 767.26f;
				tapeBearingSolution.SetTextureOffset ("_MainTex", new Vector2 (0, -currentHeading));
				float currentElevation = activeVessel.gunSource.currentElevation / 63.991f;
				tapeRange.SetTextureOffset ("_MainTex", new Vector2 (0, currentElevation + .0045f));
			}
		} else if (activeVessel.lastActionTaken < (int)GameDataManager.ActionMoveCommands.lowspeedTurnLeft) {
			float currentHeading = activeVessel.torpedoSource.currentHeading / 767.26f;
			tapeBearingSolution.SetTextureOffset ("_MainTex", new Vector2 (0, -currentHeading));
			float currentElevation = activeVessel.torpedoSource.currentElevation / 63.991f;
			tapeRange.SetTextureOffset ("_MainTex", new Vector2 (0, currentElevation + .0045f));
		}
		// Rudder angles map onto the slider around .5; -30 gives -30/60 + .5 = 0.
		RudderSlider.Value = (activeVessel.RudderAngle / 60f) + .5f;
		HeadingSliderAircraft.Value = (activeVessel.CurrentAircraftHeading);
		ElevationSliderAircraft.Value = (activeVessel.CurrentAircraftElevation);
		telegraph.SetToggleState (activeVessel.Telegraphvalue);
	}

	/// <summary>
	/// Starts a new round: player ships that finished acting become free again, unless disengaged.
	/// </summary>
	void ResetTakenAction ()
	{
		for (int i = 0; i < GameDataManager.playerNumberofShips; i++) {
			if (GameDataManager.playervesselsonlevel [i].takenaction >= 2 && !GameDataManager.playervesselsonlevel [i].shipData.disengaged) {
				GameDataManager.playervesselsonlevel [i].takenaction = 0;
			}
		}
		// Both global rudder angles are set back to -100 at the start of each round.
		combatai.globalCRudderAngle = -100f;
		combatai.globalERudderAngle = -100f;
		combatai.turnsSinceLastFormationZig++;
		// Every enemy's zig counter grows by one, as does the formation counter above.
		foreach (Vessel vessel in GameDataManager.enemyvesselsonlevel) {
			vessel.shipData.turnsSinceLastZig++;
		}
		combatai.playertorpchecked = false;
		// The turn number counts down by one each round.
		GameDataManager.turnNumber--;
	}

	/// <summary>
	/// Applies one capability flag across a whole fleet. Only the player side sets updateactions.
	/// </summary>
	void SetFleetAction (int navy, int actionNumber, bool status)
	{
		if (navy == GameDataManager.playerNavy) {
			for (int i = 0; i < GameDataManager.playerNumberofShips; i++) {				
				GameDataManager.playervesselsonlevel [i].capableactions [actionNumber] = status; 			
			}
			GameDataManager.updateactions = true;
		} else {
			for (int i = 0; i < GameDataManager.enemyNumberofShips; i++) {
				GameDataManager.enemyvesselsonlevel [i].capableactions [actionNumber] = status;
			}
		}
	}

	void DismissShipyardError ()
	{
		// Outside a won war, the Fleet Manager is shown only in campaign play, not in mission or
		// chain mode.
		if (!warwon) {
			// The Fleet Manager belongs to the campaign.
			if (!GameDataManager.missionMode && !GameDataManager.chainMode)
				panelManager.BringIn ("Fleet Manager");
		} else {
			// After a won war the flag is cleared before the level is cleaned up.
			warwon = false;
			CleanupLevel ();
		}
	}

	/// <summary>
	/// Only the gun panel is brought forward; DismissAllSwitches first sends all the others back.
	/// </summary>
	void SwitchToGuns ()
	{	
		DismissAllSwitches ();
		splashHistoryButton.gameObject.SetActive (true);
		SplashHistory ();
		// Star shell takes priority over the current action and uses secondary guns when the ship
		// has them.
		if (GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].lastActionTaken == (int)GameDataManager.ActionGunsCommands.StarShell) {
			ActionDisplayBar [0].Text = "Star Shell";	
			if (GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].hasSecondaryGuns) {
				tapeRange.SetTextureOffset ("_MainTex", new Vector2 (0, (GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].secondaryGunSource.currentElevation + .3054f) / 63.991f));
			} else {
				tapeRange.SetTextureOffset ("_MainTex", new Vector2 (0, (GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].gunSource.currentElevation + .3054f) / 63.991f));
			}
		} else if (GameDataManager.CurrentAction < (int)GameDataManager.ActionGunsCommands.Beam) {
			ActionDisplayBar [0].Text = (GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].gunSource.gunCalibre + "\" " + gamedatamanager.ActionNames [GameDataManager.CurrentAction]);
			tapeRange.SetTextureOffset ("_MainTex", new Vector2 (0, (GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].gunSource.currentElevation + .3054f) / 63.991f));
		} else if (GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].hasSecondaryGuns) {
			ActionDisplayBar [0].Text = (GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].secondaryGunSource.gunCalibre + "\" " + gamedatamanager.ActionNames [GameDataManager.CurrentAction]);
			tapeRange.SetTextureOffset ("_MainTex", new Vector2 (0, (GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].secondaryGunSource.currentElevation + .3054f) / 63.991f));
		}
		bearinglabels [0].SetActive (true);
		tapeBearingSlider.SetActive (true);
		gunpanel.StartTransition ("Bring In Forward");
	}
	
	/// <summary>
	/// Brings in the torpedo panel and shows the full torpedo range when there is no target or the
	/// target is smoke.
	/// </summary>
	void SwitchToTorpedoes ()
	{
		DismissAllSwitches ();
		bearinglabels [0].SetActive (true);
		ActionDisplayBar [1].Text = gamedatamanager.ActionNames [GameDataManager.CurrentAction];
		SolutionUpdate ();
		tapeBearingSlider.SetActive (true);
		if (GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].lastTarget == null || targetInfo.Text == "Smoke") {
			float torpedorange = GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].torpedoSource.torpedoRange;
			// The format groups thousands, so a range of 8000 shows as 8,000.
			TorpedoRangeDisplay.Text = (string.Format ("{0:0,000}", torpedorange));
			TorpedoRangeDisplay.SetColor (new Color32 (210, 234, 188, 255));
			// The marker distance is range / 75.13 / 4; 8000 gives about 26.62. MarkTorpedo
			// multiplies by the same factors to go the other way.
			distanceMarker.transform.localPosition = new Vector3 (0, 0, torpedorange / 75.13f / 4f);
		}
		// Copies the torpedo aim into the vessel's current heading and elevation, which the
		// torpedo slider setup and MarkTorpedo read.
		GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].CurrentHeading = GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].torpedoSource.currentHeading;
		GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].CurrentElevation = GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].torpedoSource.currentElevation;
		torpedopanel.StartTransition ("Bring In Forward");
	}

	void SwitchToAircraft ()
	{
		DismissAllSwitches ();
		Vessel activeVessel = GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot];
		ActionDisplayBar [2].Text = gamedatamanager.ActionNames [GameDataManager.CurrentAction];
		foreach (GameObject x in bearinglabels) {
			x.active = false;				
		}
		// Retask starts from the first wing being recovered, and recon from the first ready wing.
		// Other actions keep the wing already selected.
		if (GameDataManager.CurrentAction == (int)GameDataManager.ActionMoveCommands.aircraftRetask) {
			aircraftmanager.GetFirstRecoverAirwing (activeVessel.airwingsource);
		} else if (GameDataManager.CurrentAction == (int)GameDataManager.ActionMoveCommands.aircraftRecon) {
			aircraftmanager.GetFirstReadyAirwing (activeVessel.airwingsource);
		}
		aircraftmanager.SetAirWingText (activeVessel.airwingsource, activeVessel.airwingsource.currentWing);	
		aircraftpanel.StartTransition ("Bring In Forward");
	}

	void SwitchToAirStrike ()
	{
		DismissAllSwitches ();
		// Both aircraft sliders start centred for a new strike.
		HeadingSliderAircraft.Value = .5f;
		ElevationSliderAircraft.Value = .5f;
		Vessel activeVessel = GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot];
		DisplayAirAttackVector ();
		if (GameDataManager.CurrentAction == (int)GameDataManager.ActionMoveCommands.airStrike) {			
			// Both navies show the same wing name but take their loadout and strike count from
			// their own fields.
			if (GameDataManager.playerNavy == (int)GameDataManager.navy.alliednavy) {
				aircraftmanager.airstrikeWingName.Text = "Bomber";
				aircraftmanager.airStrikeLoadoutName.Text = aircraftmanager.ordnanceNames [aircraftmanager.alliesStrikeLoadout];
				aircraftmanager.airstrikeNumbers.Text = aircraftmanager.alliesAirStrikes.ToString ();
			} else {
				aircraftmanager.airstrikeWingName.Text = "Bomber";
				aircraftmanager.airStrikeLoadoutName.Text = aircraftmanager.ordnanceNames [aircraftmanager.axisStrikeLoadout];
				aircraftmanager.airstrikeNumbers.Text = aircraftmanager.axisAirStrikes.ToString ();
			}
		}
		SolutionUpdate ();
		airstrikepanel.StartTransition ("Bring In Forward");
	}
	
	/// <summary>
	/// Hides all bearing labels, then shows the air attack vector only while the action is not
	/// finished.
	/// </summary>
	public void DisplayAirAttackVector ()
	{
		foreach (GameObject x in bearinglabels) {
			x.active = false;				
		}
		if (completeActionText.Text != "DONE") {
			bearinglabels [2].SetActive (true);
		}
	}

	void SwitchToSpecial ()
	{
		DismissAllSwitches ();	
		ActionDisplayBar [3].Text = gamedatamanager.ActionNames [GameDataManager.CurrentAction];
		foreach (GameObject x in bearinglabels) {
			x.active = false;				
		}
		specialpanel.StartTransition ("Bring In Forward");
	}

	/// <summary>
	/// Sends all six weapon panels back and hides the tape sliders. Each switch method calls this
	/// first.
	/// </summary>
	public void DismissAllSwitches ()
	{
		splashHistoryButton.gameObject.SetActive (false);
		movepanel.StartTransition ("Dismiss Back");
		gunpanel.StartTransition ("Dismiss Back");
		torpedopanel.StartTransition ("Dismiss Back");
		aircraftpanel.StartTransition ("Dismiss Back");
		airstrikepanel.StartTransition ("Dismiss Back");
		specialpanel.StartTransition ("Dismiss Back");
		tapeBearingSlider.SetActive (false);
		tapeTorpRangeSlider.SetActive (false);
	}

	/// <summary>
	/// Wing cycling is allowed only for recon, retask and combat air patrol.
	/// </summary>
	void NextWing ()
	{
		if (GameDataManager.CurrentAction == (int)GameDataManager.ActionMoveCommands.aircraftRecon || GameDataManager.CurrentAction == (int)GameDataManager.ActionMoveCommands.aircraftRetask || GameDataManager.CurrentAction == (int)GameDataManager.ActionMoveCommands.combatAirPatrol) {
			aircraftmanager.GetNextWing ();
		}
	}

	/// <summary>
	/// Loadout cycling is allowed only for recon.
	/// </summary>
	void NextLoadout ()
	{
		if (GameDataManager.CurrentAction == (int)GameDataManager.ActionMoveCommands.aircraftRecon) {
			aircraftmanager.GetNextLoadout ();
		}
	}

	/// <summary>
	/// Records one torpedo of the salvo in the next free slot of the torpedo source's arrays.
	/// Submarines below depth 1 cannot mark.
	/// </summary>
	public void MarkTorpedo ()
	{
		Vessel activeVessel = GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot];
		if (activeVessel.isSubmarine && activeVessel.submarineFunctions.currentDepth > 1) {	//deeper than periscope depth
			SetMessageText ("Too deep to fire torpedoes");
			return;
		}
		// fireTorpedoes is set before the on-target check and goes back to 0 on either failure.
		fireTorpedoes = 1;
		GameDataManager.gunsontargetmodifier = CheckWeaponOnTarget (activeVessel, activeVessel.CurrentHeading, activeVessel.CurrentElevation, false, activeVessel.shipID, false);
		// A result of 0 means no torpedo bears on the target, and -12 means the tubes are empty.
		if (GameDataManager.gunsontargetmodifier == 0) {
			SetMessageText ("No Torpedoes on Target");
			fireTorpedoes = 0;
			return;
		}
		if (GameDataManager.gunsontargetmodifier == -12f) {
			SetMessageText ("Torpedo Tubes Empty");
			fireTorpedoes = 0;
			return;
		}
		if (GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].lastTarget != null) {
			float rangeOnTarget = GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].lastTarget.shipData.lastRangeGiven;
			// The target's last given range is scaled by 75.13 * 4, the inverse of the marker
			// scaling in SwitchToTorpedoes.
			TorpedoRangefinding (rangeOnTarget * 75.13f * 4);
		} else {
			TorpedoRangefinding (GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].torpedoSource.torpedoRange);
		}
		// Each mark keeps a pooled line drawn from bearing label 0 along its heading.
		activeVessel.torpedoSource.torpedoLines [activeVessel.torpedoSource.torpedoNumber] = ObjectPoolManager.CreatePooled (torpedoLine, bearinglabels [0].transform.position, Quaternion.Euler (0, bearinglabels [0].transform.eulerAngles.y, 0));
		activeVessel.torpedoSource.torpedoLines [activeVessel.torpedoSource.torpedoNumber].SetActive (true);
		bearinglabels [1].SetActive (false);	//Get rid of bearing line after mark
		activeVessel.torpedoSource.torpedoBearings [activeVessel.torpedoSource.torpedoNumber] = bearinglabels [0].transform.eulerAngles.y;
		activeVessel.torpedoSource.torpedoTypePattern [activeVessel.torpedoSource.torpedoNumber] = torpedoType;
		// The target point takes x and z from the distance marker and a fixed height of 1000.002.
		activeVessel.torpedoSource.torpedoTargetLocations [activeVessel.torpedoSource.torpedoNumber] = new Vector3 (distanceMarker.transform.position.x, 1000.002f, distanceMarker.transform.position.z);
		// The counter moves past the filled slot, so the submarine-target flag below writes to
		// torpedoNumber - 1.
		activeVessel.torpedoSource.torpedoNumber++;
		if (activeVessel.lastTarget != null) {
			if (activeVessel.lastTarget.submerged) {
				activeVessel.torpedoSource.torpedoSubTarget [activeVessel.torpedoSource.torpedoNumber - 1] = true;
			}
		}
	}
	
	void TorpedoesAway ()
	{
		// Marks the salvo as ready to fire before DoAction runs.
		fireTorpedoes = 2;
		DoAction ();
	}

	/// <summary>
	/// Returns the maximum gun range for a listed ship; any other ID, and AlecUK, gives 0.
	/// </summary>
	float GetMaxGunRange (int shipID)
	{
		float maxrange = 0;
		switch (shipID) {
		case (int)GameDataManager.nameindex.AkagiJP:
			maxrange = 17300;
			break;
		case (int)GameDataManager.nameindex.NagatoJP:
			maxrange = 17300;
			break;
		case (int)GameDataManager.nameindex.NachiJP:
			maxrange = 26000;
			break;	
		case (int)GameDataManager.nameindex.MutsuJP:
			maxrange = 17300;
			break;
		case (int)GameDataManager.nameindex.TaiyoJP:
			maxrange = 30000;
			break;
		case (int)GameDataManager.nameindex.YamatoJP:
			maxrange = 42000;
			break;
		case (int)GameDataManager.nameindex.BossoJP:
			maxrange = 17300;
			break;
		case (int)GameDataManager.nameindex.WarspiteUK:
			maxrange = 17300;
			break;
		case (int)GameDataManager.nameindex.GalatiaUK:
			maxrange = 26000;
			break;
		case (int)GameDataManager.nameindex.AlecUK:
			maxrange = 0;
			break;			
		case (int)GameDataManager.nameindex.FuriousUK:
			maxrange = 30000;
			break;
		case (int)GameDataManager.nameindex.HoodUK:
			maxrange = 43000;
			break;
		case (int)GameDataManager.nameindex.NorthCarolinaUS:
			maxrange = 46000;
			break;
		case (int)GameDataManager.nameindex.BagleyUS:
			maxrange = 26000;
			break;	
		default:
			maxrange = 0;
			break;
		}
		return maxrange;
	}

	/// <summary>
	/// Launches salvo slot i after a delay of i * .5 seconds, so slot 3 waits 1.5 seconds. It reads
	/// the bearings, target points and sub-target flags that MarkTorpedo stored in slot i.
	/// </summary>
	public IEnumerator SpawnTorpedo (Vessel activeVessel, GameObject torpedo1, int i, float depth)
	{
		float time = (i * .5f);
		yield return new WaitForSeconds (time);
		activeVessel.uifunctions.combatai.totalTorpsinWater += 1;
		// IDs are the running total plus the slot, and the total only grows after the last slot.
		// With 10 fired before and a salvo of 3, the IDs are 10, 11 and 12, and the total becomes
		// 13.
		int id = activeVessel.torpedoSource.totalTorpedoesFired + i;
		bool hasTDC = false;
		bool hasDetonators = false;
		if (activeVessel.equipmentlist [(int)GameDataManager.dequipment.trainablelauncher] != 0) {
			hasTDC = true;
		}
		if (activeVessel.equipmentlist [(int)GameDataManager.dequipment.fulldetonators] != 0) {
			hasDetonators = true;
		}
		bool tubes = false;
		// Submarines and allied battleships launch from tubes; every other ship uses the tubeless
		// path.
		if (activeVessel.isSubmarine) {
			tubes = true;
		}
		if (activeVessel.shipData.shipDesignation == "BB" && activeVessel.whichNavy == (int)GameDataManager.navy.alliednavy) {
			tubes = true;
		}
		if (tubes) {	//tubes
			// Tube torpedoes leave along the ship's own heading, turned 180 degrees for port-side
			// launchers.
			torpedo1 = ObjectPoolManager.CreatePooled (torpedo1, activeVessel.torpedoSource.torpedoLaunchers [activeVessel.torpedoSource.torpedoSourcePattern [i]].position, Quaternion.Euler (0, activeVessel.transform.eulerAngles.y, 0));
			if (activeVessel.torpedoSource.torpedoSourcePattern [i] == (int)GameDataManager.torpedotypes.portside) {
				torpedo1.transform.Rotate (0, 180, 0);
			}
		} else {	//tubeless
			// Tubeless torpedoes leave along the bearing recorded when the slot was marked.
			torpedo1 = ObjectPoolManager.CreatePooled (torpedo1, activeVessel.torpedoSource.torpedoLaunchers [activeVessel.torpedoSource.torpedoSourcePattern [i]].position, Quaternion.Euler (0, activeVessel.torpedoSource.torpedoBearings [i], 0));
		}
		torpedo1.transform.Translate (Vector3.up * .04f);
		// Pooled objects may carry velocity from a previous run, so it is cleared.
		torpedo1.GetComponent<Rigidbody> ().velocity = Vector3.zero;
		Projectile torpedo = torpedo1.GetComponent<Projectile> ();
		// Run time uses the same range / 4 / 75.13 scaling as the range marker.
		torpedo.torpedoTotalRunTime = activeVessel.torpedoSource.torpedoRange / 4 / 75.13f;
		torpedo.torpedoSpeed = activeVessel.torpedoSource.torpedoSpeed;
		torpedo.firingVessel = activeVessel;
		torpedo.torpedoID = id;

		torpedo.runDepth = depth;

		// Player torpedoes ignore the depth argument and use fixed run depths, with a separate one
		// for submerged targets.
		if (activeVessel.playercontrolled) {
			torpedo.runDepth = 999.98f;
			if (activeVessel.torpedoSource.torpedoSubTarget [i]) {
				torpedo.runDepth = 999.89f;
			}
		}

		// The torpedo moves down when it starts above its run depth and up otherwise.
		if (torpedo.transform.position.y > torpedo.runDepth) {
			torpedo.torpdepthdirection = -1;
		} else {
			torpedo.torpdepthdirection = 1;
		}
		activeVessel.torpedoSource.torpedoesInWater [id] = torpedo;
		torpedo.targetposition = activeVessel.torpedoSource.torpedoTargetLocations [i];

		//Activates torpedo movement
		torpedo.guidanceActive = true;

		if (tubes) {
			torpedo.torpedoSplash = true;
		} else {
			torpedo.torpedoSplash = false;
		}
		// Both flags are written on every launch, so a pooled torpedo keeps none from its last use.
		if (hasTDC || hasDetonators) {
			if (hasTDC) {
				torpedo.hasTDC = true;
			} else {
				torpedo.hasTDC = false;
			}
			if (hasDetonators) {
				torpedo.hasDetonators = true;
			} else {
				torpedo.hasDetonators = false;
			}
		} else {
			torpedo.hasTDC = false;
			torpedo.hasDetonators = false;
		}
		GameDataManager.currentProjectile = torpedo1;
		// Only the last slot of the salvo updates the totals, resets the tubes and takes the
		// follow camera.
		if (i == activeVessel.torpedoSource.torpedoNumber - 1) {
			activeVessel.torpedoSource.torpedoNumberActive += activeVessel.torpedoSource.torpedoNumber;
			activeVessel.torpedoSource.totalTorpedoesFired += activeVessel.torpedoSource.torpedoNumber;
			activeVessel.torpedoSource.ResetTorpedoTubes ();
			torpedo.cameraFollowObject = true;
			// Follow mode turns on when the follow toggle is anything but OFF; it is never turned
			// off here.
			if (followIJNButton.StateNum != (int)GameDataManager.toggles.OFF) {
				GameDataManager.followIJN = true;
			}
		}
	}

	/// <summary>
	/// Total gun ammo is loaded barrels plus stored shells; 2 and 3 loaded with 40 stored gives 45.
	/// </summary>
	int GetGunAmmo (GunSource gunsource)
	{
		int loadedammo = 0;
		for (int index = 0; index < gunsource.numberOfLoadedBarrels.Length; index++) {
			loadedammo += gunsource.numberOfLoadedBarrels [index];
		}
		loadedammo += (gunsource.ammoShells);
		return loadedammo;
	}

	/// <summary>
	/// Counts torpedoes the same way: loaded tubes plus those still aboard.
	/// </summary>
	int GetTorpAmmo (TorpedoSource torpedosource)
	{
		int loadedammo = 0;
		for (int index = 0; index < torpedosource.numberOfLoadedTubes.Length; index++) {
			loadedammo += torpedosource.numberOfLoadedTubes [index];
		}
		loadedammo += (torpedosource.currentTorpsOnBoard);
		return loadedammo;
	}
}
