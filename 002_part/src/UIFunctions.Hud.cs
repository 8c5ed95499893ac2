/*
 * Refreshes the player HUD for the active player vessel and routes the action panel to the view
 * that matches the chosen action. UpdateHUD reads and writes shared static state in
 * GameDataManager, such as the active slot, the current action and the turn flags, along with the
 * vessel's stored target fields. When the vessel has taken no action yet, it sets up a fresh turn:
 * movement controls, repairs, rudder and telegraph, and camera aim. When the vessel is partway
 * through its turn, it restores the view by passing the vessel's last action to SwitchHUD.
 * SwitchHUD maps action numbers by range to gun, torpedo, special or aircraft views.
 */
using UnityEngine;

public partial class UIFunctions : MonoBehaviour {
	
	//Call UpdateHUD to update the interface.
	public void UpdateHUD()
	{
		
		EnemyActionDisplay.StartTransition("Dismiss Back");
		
		GameDataManager.freeLookMode = 2;
		
		Vessel currentVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		
		// A takenaction of 2 ends the player's turn here, after only the enemy display dismissal
		// and the free-look mode change above.
		if(currentVessel.takenaction == 2)
		{
			GameDataManager.PlayersTurn = false;
			GameDataManager.ActionDone = true;
			return;
		}
		
		firecontrol.gameObject.SetActive(false);
		binoculars.gameObject.SetActive(true);
		
		currentShipName.gameObject.SetActive(true);
		
		int action = GameDataManager.CurrentAction;
		
		
		// For this ship class, actions 0, 1 and 5 are replaced by 4, both locally and in shared
		// state, so a later SwitchHUD call picks the gun view because 4 is below 5.
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.shipclass == "Type XXI")
		{
			if(action == 0 || action == 1 || action == 5)
			{
				action = 4;
				GameDataManager.CurrentAction = 4;
			}
		}
		binoculars.SetColor(Color.white);
		// The binoculars are greyed out only when the vessel is submerged and deeper than 1.
		if(currentVessel.submerged && currentVessel.submarineFunctions.currentDepth > 1)
		{
			binoculars.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
		}
		
		ManualCameraZoom.minDistance = currentVessel.shipData.cameraDistance;
		
		// The label shows the designation and name, then the speed on a second line with one
		// decimal, so a speed of 12.345 appears as "12.3kn".
		currentShipName.Text = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.shipDesignation + " " + GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.shipname + "\n" + string.Format("{0:0.0}", GetVesselSpeed(currentVessel)) + "kn";
		
		SetBearingLevelHeight();
		
		// The stored target is kept only if it exists, is not sinking, is not disengaged and
		// belongs to another navy. Otherwise all three target fields are cleared, so the
		// lastTarget checks further down take their fallback paths.
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTargetVesselIndex != -1)
		{
			Vessel ves = levelloadmanager.tacticalmap.allVesselsList[GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTargetVesselIndex];
			if(ves != null)
			{
				if(!ves.isSinking && !ves.shipData.disengaged && ves.whichNavy != GameDataManager.playerNavy)
				{
					bearinglabels[0].transform.LookAt(ves.transform.position);
					GetRayInfo(true);
				}
				else
				{
					GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget = null;
					GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTargetVesselIndex = -1;
					GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTargetVesselTrackedPreviousTurnIndex = -1;
				}
			}
			else
			{
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget = null;
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTargetVesselIndex = -1;
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTargetVesselTrackedPreviousTurnIndex = -1;
			}
		}
		
		
		
		// A takenaction of 0 means a fresh turn, so the move panel is brought in and the selected
		// action is reset to -1.
		if(currentVessel.takenaction == 0)
		{
			tacmapHUDbutton.SetActive(true);
			playerDataButton.SetActive(true);
			
			Vessel ppVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
			RepairSubsystems(ppVessel);
		
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].damagesystem.CheckFireSecondaries();
			
			allMove.gameObject.SetActive(true);
			allMove.SetToggleState(0);
			compressMove.gameObject.SetActive(true);
			compressMove.SetToggleState(0);
			
			if(CanDisengageVessel(currentVessel))
			{
				disengageButton.SetActive(true);
			}
			else
			{
				disengageButton.SetActive(false);
			}
			
			GameDataManager.CurrentAction = -1;
			
			

			//Damage colors
			
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].damagesystem.damageArrayValues.Length > 0)
			{
				// An entry of 0 at index 1 centres the rudder slider and enables it. Any other
				// value locks the slider and shows the current angle as RudderAngle / 60 + 0.5, so
				// 30 gives 1.0, -30 gives 0.0 and 0 gives 0.5.
				if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].damagesystem.damageArrayValues[1] == 0)
				{
					RudderSlider.Value = 0.5f;
					RudderSlider.SetColor(Color.white);
					RudderSlider.controlIsEnabled = true;
				}
				else
				{
					RudderSlider.Value = (currentVessel.RudderAngle / 60) + 0.5f;
					RudderSlider.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
					RudderSlider.controlIsEnabled = false;
				}
			}
			
			SetTelegraphMarker(currentVessel.Telegraphvalue);
			
			splashHistoryButton.gameObject.SetActive(false);
			
			SetBearingTape(true);
			
			moveAction = 0;
			moveActionButton.Text = "None";
			movepanel.StartTransition("Bring In Forward");
			
			ZoomView();
			
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget != null)
			{
				directionFinder.transform.position = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position;
				directionFinder.LookAt(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.transform.position);
				ManualCameraZoom.x = directionFinder.transform.eulerAngles.y;
			}
			else
			{
				// With no target, the camera faces the nearest enemy closer than 500 that is not
				// sinking or capsizing. For example, with distances 800, 300 and 200 where the
				// last ship is sinking, index becomes 1. If no enemy qualifies, index stays 0 and
				// the first enemy in the list is used.
				float lastDist = 500;
				int count = 0;
				int index = 0;
				
				foreach(Vessel ves in GameDataManager.enemyvesselsonlevel)
				{
					float dist = Vector3.Distance(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position, ves.transform.position);
					if(dist < lastDist && !ves.isSinking && !ves.isCapsizing)
					{
						lastDist = dist;
						index = count;
					}
					count++;
				}
				
				directionFinder.transform.position = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position;
				directionFinder.LookAt(GameDataManager.enemyvesselsonlevel[index].transform.position);
				ManualCameraZoom.x = directionFinder.transform.eulerAngles.y;
			}
			
			skyobjectcenterer.ForceSkyboxPosition(currentVessel.transform);
			
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasTorpedoes)
			{
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].torpedoSource.ResetTorpedoTubes();
			}
			playerHUDUp = true;
			keybindmanager.enabled = true;
		}
		else
		{
			// Action slot 14 is enabled only while the player's side has air strikes left: navy 0
			// reads the allies' count and navy 1 reads the axis count.
			if(
			(GameDataManager.playerNavy == 0 && aircraftmanager.alliesAirStrikes > 0) || 
			(GameDataManager.playerNavy == 1 && aircraftmanager.axisAirStrikes > 0))
			{
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].capableactions[14] = true;
			}
			else
			{
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].capableactions[14] = false;
			}
			
			tacmapHUDbutton.SetActive(true);
			playerDataButton.SetActive(true);
			
			// The vessel's last action is written back into shared state so that SwitchHUD and the
			// code after it see the same value.
			action = currentVessel.lastActionTaken;
			GameDataManager.CurrentAction = action;
			
			cancelTurnButton.active = true;
			movepanel.StartTransition("Dismiss Back");
			
			// If either movement toggle is not in state 0, the method returns here, which leaves
			// the move toggles visible and skips SwitchHUD.
			if(allMove.StateNum != 0 || compressMove.StateNum != 0)
			{
				return;
			}
			
			allMove.gameObject.SetActive(false);
			compressMove.gameObject.SetActive(false);
			
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget != null)
			{
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.SetSelectedShipTacMapData();
			}
			
			
			SwitchHUD(action);
			
			SetBearingTape(true);
			
			ActionBarButtonDisplay();
			
			SolutionUpdate();
			playerHUDUp = true;
			keybindmanager.enabled = true;
		}
	}
	
	
	//UI functions
	public void SwitchHUD(int currentAction)
	{
		asw_marker.SetActive(false);
		bearinglabels[2].SetActive(false);
		// The ranges are tested in order, so each branch only gets values not caught above. For
		// example, 7 goes to torpedoes, 16 goes to aircraft, and -1 falls into the gun branch.
		if(currentAction < 5)//switch to guns
		{
			firecontrol.gameObject.SetActive(true);
		
			SwitchToGuns();
			SolutionUpdate();
		}
		else if(currentAction < 10)//switch to torpedoes
		{
			firecontrol.gameObject.SetActive(true);
		
			SwitchToTorpedoes();
			SolutionUpdate();
		}
		else if(currentAction < 13)//switch to special
		{
			firecontrol.gameObject.SetActive(false);
		
			// The two special-action panels are shown in turn: actions 10 to 12 show element 1,
			// while actions from 20 up show element 0.
			specActions[0].SetActive(false);
			specActions[1].SetActive(true);
			
			SwitchToSpecial();
			
			// Action 10 uses the special view without the ASW marker; only actions 11 and 12 show
			// it.
			if(currentAction == 11 || currentAction == 12)
			{
				asw_marker.SetActive(true);
			}
		}
		else if(currentAction == 13)// switch to aircraft
		{
			firecontrol.gameObject.SetActive(false);
			
			SwitchToAircraft();
			// A negative result means no air strike is available for this vessel's airwing source,
			// so CurrentAction becomes 15 and the aircraft view is called again instead of the air
			// strike view.
			if(aircraftmanager.GetFirstAirstrike(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].airwingsource) < 0)
			{
				GameDataManager.CurrentAction = 15;
				SwitchToAircraft();
			}
			else
			{
				SwitchToAirStrike();
			}
		}
		else if(currentAction == 14)//the player already decided to do an air strike in their previous turn.
		{
			firecontrol.gameObject.SetActive(false);
			
			SwitchToAirStrike();
		}
		else if(currentAction < 20)// aircraft
		{
			firecontrol.gameObject.SetActive(false);
			
			SwitchToAircraft();
		}
		else// Special Actions
		{
			firecontrol.gameObject.SetActive(false);
			
			specActions[0].SetActive(true);
			specActions[1].SetActive(false);
			
			SwitchToSpecial();
		}
	}
}
