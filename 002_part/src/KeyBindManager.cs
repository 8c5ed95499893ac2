/*
 * Checks once per frame for a newly pressed key and maps named Unity input buttons to calls on the
 * UI functions and tactical map objects. Presses are ignored while the fleet manager is open or
 * the HUD is off. The active player vessel's takenaction value chooses between the weapon-action
 * bindings and the movement bindings. A handled press usually returns before the camera and view
 * buttons at the end are checked. An action is chosen by writing an index into
 * GameDataManager.CurrentAction, copying it to the vessel's lastActionTaken, and switching the HUD
 * to actionorder at that index.
 */
using UnityEngine;

// This script controls what keys are used for the various game play actions. This allows easy changing and customizing of controls.

public class KeyBindManager : MonoBehaviour {
	public UIFunctions uifunctions;
	public TacticalMap tacticalMap;
	
	void Update () {
		// anyKeyDown is true only on the frame a key is first pressed, so holding a key triggers
		// nothing more.
		if (Input.anyKeyDown) {
			if ((uifunctions.dynamiccampaign.fleetManager.activeSelf)||(!GameDataManager.HUDActive)) {
				return;
			}
			// While the tactical map is open, only Map and Escape/Back are handled, and the return
			// stops gameplay bindings from acting behind the map.
			if (TacticalMap.tacMapEnabled) {
				if (Input.GetButtonDown("Map")) {
					tacticalMap.SetTacticalMap();
				}
				else if (Input.GetButtonDown("Escape/Back")) {
					uifunctions.QuitLevel();
				}
				return;
			}
			// All bindings below also need the HUD holder object to be active.
			if (!uifunctions.HUDholder.activeSelf) {
				return;
			}
			// Here Escape/Back calls SetTacticalMap before QuitLevel, while the map-open case
			// above only quits.
			if (Input.GetButtonDown("Escape/Back")) {
				tacticalMap.SetTacticalMap();
				uifunctions.QuitLevel();
				return;
			}
			// A takenaction of 1 selects the weapon and action bindings; any other value uses the
			// movement bindings in the else branch.
			if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].takenaction == 1) {
				if (Input.GetButtonDown("FIRE/Do Action")) {
					uifunctions.DoAction();
					return;
				}
				else if (Input.GetButtonDown("Action")) {
					uifunctions.NextAction();
					return;
				}
				else if (Input.GetButtonDown("No Action")) {
					// No Action selects index 23 without any availability check.
					GameDataManager.CurrentAction = 23;
					GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastActionTaken = GameDataManager.CurrentAction;
					uifunctions.SwitchHUD(uifunctions.actionorder[GameDataManager.CurrentAction]);
					return;
				}
				else if (Input.GetButtonDown("Primary Guns")) {
					if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasGuns) {
						GameDataManager.CurrentAction = 0;
						GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastActionTaken = GameDataManager.CurrentAction;
						// The first action bar label is rebuilt as calibre, an inch mark and the
						// action name; for example, a gunCalibre of 5 gives 5" followed by
						// ActionNames[0].
						uifunctions.ActionDisplayBar[0].Text = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.gunCalibre+"\" "+uifunctions.gamedatamanager.ActionNames[GameDataManager.CurrentAction];
						uifunctions.SwitchHUD(uifunctions.actionorder[GameDataManager.CurrentAction]);
					}
					else {
						uifunctions.SetMessageText("No Guns available");
					}
					return;
				}
				else if (Input.GetButtonDown("Secondary Guns")) {
					if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasSecondaryGuns) {
						GameDataManager.CurrentAction = 2;
						GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastActionTaken = GameDataManager.CurrentAction;
						// Secondary guns use index 2 but take their label calibre from the same
						// gunSource as primary guns.
						uifunctions.ActionDisplayBar[0].Text = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.gunCalibre+"\" "+uifunctions.gamedatamanager.ActionNames[GameDataManager.CurrentAction];
						uifunctions.SwitchHUD(uifunctions.actionorder[GameDataManager.CurrentAction]);
					}
					else {
						uifunctions.SetMessageText("No Guns available");
					}
					return;
				}
				else if (Input.GetButtonDown("Torpedoes")) {
					// This branch has no return, so the camera and view checks below still run in
					// the same frame.
					if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasTorpedoes) {
						GameDataManager.CurrentAction = 5;
						GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastActionTaken = GameDataManager.CurrentAction;
						uifunctions.SwitchHUD(uifunctions.actionorder[GameDataManager.CurrentAction]);
					}
					else {
						uifunctions.SetMessageText("No Torpedoes available");
					}
				}
				else if (Input.GetButtonDown("Anti-Submarine")) {
					if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.hasDepthCharges) {
						GameDataManager.CurrentAction = 10;
						GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastActionTaken = GameDataManager.CurrentAction;
						uifunctions.SwitchHUD(uifunctions.actionorder[GameDataManager.CurrentAction]);
					}
					else {
						uifunctions.SetMessageText("No Anti-Submarine Weapons available");
					}
					return;
				}
				else if (Input.GetButtonDown("Aircraft")) {
					// A playerNavy of 0 draws on allied air strikes and any other value on axis
					// strikes; if a strike is left, action 14 is selected directly.
					if (GameDataManager.playerNavy == 0) {
						if (uifunctions.aircraftmanager.alliesAirStrikes > 0) {
							GameDataManager.CurrentAction = 14;
							GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastActionTaken = GameDataManager.CurrentAction;
							uifunctions.SwitchHUD(uifunctions.actionorder[GameDataManager.CurrentAction]);
							return;
						}
					}
					else if (uifunctions.aircraftmanager.axisAirStrikes > 0) {
						GameDataManager.CurrentAction = 14;
						GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastActionTaken = GameDataManager.CurrentAction;
						uifunctions.SwitchHUD(uifunctions.actionorder[GameDataManager.CurrentAction]);
						return;
					}
					// With no strikes left, action 14 is reached through NextAction instead of
					// SwitchHUD, provided the vessel has air wings; if 14 is already current, the
					// press does nothing.
					if (GameDataManager.CurrentAction != 14) {
						if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasAirWings) {
							GameDataManager.CurrentAction = 14;
							GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastActionTaken = GameDataManager.CurrentAction;
							uifunctions.NextAction();
						}
						else {
							uifunctions.SetMessageText("No Aircraft available");
						}
					}
					return;
				}
				else if (Input.GetButtonDown("Mark Torpedo")) {
					// Marking a torpedo works only while the torpedo action, index 5, is current.
					if (GameDataManager.CurrentAction == 5) {
						uifunctions.MarkTorpedo();
					}
					return;
				}
				else if (Input.GetButtonDown("Set Target")) {
					// Set Target casts a ray only while the first bearing label is visible.
					if (uifunctions.bearinglabels[0].activeSelf) {
						uifunctions.GetRayInfo(false);
					}
					return;
				}
				else if (Input.GetButtonDown("Set Aim to View")) {
					uifunctions.SetBearingToView();
					return;
				}
			}
			else {
				if (Input.GetButtonDown("FIRE/Do Action")) {
					uifunctions.DoAction();
					return;
				}
				else if (Input.GetButtonDown("Action")) {
					uifunctions.NextMoveAction();
					return;
				}
				else if (Input.GetButtonDown("Fleet Mode")) {
					// Fleet Mode toggles only when takenaction is 0, so other values that reach
					// this branch ignore it.
					if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].takenaction == 0) {
						uifunctions.allMove.ToggleState();
					}
					return;
				}
			}
			
			// Camera and view buttons are reached only when nothing above returned, and the
			// else-if chain handles at most one of them per frame.
			if (Input.GetButtonDown("Focus on Player")) {
				uifunctions.BackToPlayerShip();
			}
			else if (Input.GetButtonDown("Focus on Target")) {
				uifunctions.LookAtTarget();
			}
			else if (Input.GetButtonDown("Fine Tune")) {
				uifunctions.FineTuneButton();
			}
			else if (Input.GetButtonDown("Map")) {
				tacticalMap.SetTacticalMap();
			}
			else if (Input.GetButtonDown("Binoculars")) {
				// Binoculars toggle only with the main camera active and startRender false, and
				// ZoomView is called right after the toggle.
				if ((uifunctions.MainCamera.activeSelf)&&(!GameDataManager.startRender)) {
					uifunctions.binoculars.ToggleState();
					uifunctions.ZoomView();
				}
			}
			else if (Input.GetButtonDown("Binocular Zoom")) {
				// Zoom toggles only when ManualCameraZoom.binoculars is set, and SetFOV follows
				// the toggle.
				if (ManualCameraZoom.binoculars) {
					uifunctions.zoomToggle.ToggleState();
					uifunctions.SetFOV();
				}
			}
			else if (Input.GetButtonDown("Camera Mode")) {
				uifunctions.followIJNButton.ToggleState();
				uifunctions.FollowIJN();
			}
			else if (Input.GetButtonDown("Splash History")) {
				uifunctions.splashHistoryButton.ToggleState();
				uifunctions.SplashHistory();
			}
		}
	}
}
