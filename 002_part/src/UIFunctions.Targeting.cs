/*
 * Builds the targeting readout for the active player vessel. A ray from the first bearing label
 * picks a vessel, and GetTargetInfo turns it into the text shown in the targeting panel and the
 * tactical-map highlight. LookAtTarget then points the camera at whatever that text names. The
 * range comes from GetDistanceToTarget, which applies a random error from
 * CalculateSolutionModifier once and keeps it on the target's ship data while that value is not
 * -1. SpotOnTarget and RadarOnTarget read damage slots of the shooting vessel, and their result
 * affects both the size of that error and a shot-feedback correction.
 */
using UnityEngine;

public partial class UIFunctions : MonoBehaviour {
	
	/// <summary>
	/// Casts two 500-unit rays along the first bearing label's forward axis: one against layer 19
	/// and one against layer 13. The panel text it leaves ("No Target", "Smoke", empty, or target
	/// data) is what LookAtTarget and SetWeaponsToTargetOn later test. With fixedTarget set, the
	/// stored lastTarget is reported instead of the hit vessel, but only while some layer-13 vessel
	/// is under the ray.
	/// </summary>
	public void GetRayInfo(bool fixedTarget){
		RaycastHit hit;
		float wallDistance = 500.0f;
		int layerMask = 1 << 19;
		// Only the distance is kept from this hit; 500 stays as the value when nothing is hit, so
		// it never blocks the vessel hit below.
		if (Physics.Raycast(bearinglabels[0].transform.position, bearinglabels[0].transform.forward, out hit, 500.0f, layerMask))
		{
			wallDistance = hit.distance;
		}
		int vesselLayerMask = 1 << 13;
		if (Physics.Raycast(bearinglabels[0].transform.position, bearinglabels[0].transform.forward, out hit, 500.0f, vesselLayerMask))
		{
		    Vessel hitVessel = hit.transform.gameObject.GetComponent<Vessel>();
			// A layer-19 hit closer than the vessel hides it; for example a hit at 40 with the
			// vessel at 60 shows "Smoke".
			if(hitVessel.damagesystem.isSmoking || wallDistance < hit.distance){
				targetInfo.Text = "Smoke";
				return;
			}
			if(!fixedTarget){
				GetTargetInfo(hitVessel, true, true);
				// lastTarget is stored before SetWeaponsToTargetOn, so a later fixedTarget call
				// can reuse this vessel.
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget = hitVessel;
				SetWeaponsToTargetOn(hitVessel);
			}else{
				hitVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget;
				if(hitVessel != null){
					GetTargetInfo(hitVessel, true, true);
					SetWeaponsToTargetOn(hitVessel);
				}else{
					targetInfo.Text = string.Empty;
				}
			}
		}else{		
			targetInfo.Text = "No Target";
			return;
		}
	}
	
	public void LookAtTarget(){
		// These three strings are the values GetRayInfo leaves when nothing usable is targeted;
		// any other text means currentTarget or lastTarget was set.
		if(targetInfo.Text == "No Target" || targetInfo.Text == "Smoke" || targetInfo.Text == string.Empty){
			return;
		}
		if(ManualCameraZoom.binoculars){
			// The direction finder is moved to the player vessel and aimed at the target, so its
			// yaw becomes the bearing handed to the binocular camera.
			directionFinder.transform.position = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position;
			directionFinder.transform.LookAt(currentTarget.transform.position);
			ManualCameraZoom.x = directionFinder.transform.eulerAngles.y;
		}else{
			skyobjectcenterer.ForceSkyboxPosition(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.transform);
			ManualCameraZoom.minDistance = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.shipData.cameraDistance;
			// Both markers take the camera target's x and z at a fixed height of 1000, so they
			// follow the target horizontally only.
			bearinglabels[2].transform.position = new Vector3(ManualCameraZoom.target.position.x, 1000.0f, ManualCameraZoom.target.position.z);
			submerged_marker.transform.position = new Vector3(ManualCameraZoom.target.position.x, 1000.0f, ManualCameraZoom.target.position.z);
			
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.submerged){
				submergedTarget = true;
			}else{
				submergedTarget = false;
			}
		}
	}
	
	/// <summary>
	/// Range error grows with distance: 150 units gives rangeError = 0.25. The total is capped at
	/// ±10%, except that smoke always forces ±15%.
	/// </summary>
	private float GetModifiedDistance(float distance, float y, bool issmoking, int illumination){
		// rangeError grows linearly with range, so 300 units gives 0.5, which is already above the
		// 0.10 ceiling applied further down.
		float rangeError = (distance / 150.0f) * 0.25f;
		float visibilityError = 0.0f;
		if(y > 180.0f){
			y = (360.0f - y) * -1.0f;
		}
		switch(levelloadmanager.environmenttype){
			case 0:
				visibilityError = 0.0f;
				break;
			case 1:
				visibilityError = 0.05f;
				break;
			case 2:
				visibilityError = 0.1f;
				break;
			case 3:
				visibilityError = 0.15f;
				break;
			case 4:
				visibilityError = 0.25f;
				break;
			case 5:
				visibilityError = 0.3f;
				break;
			case 6:
				visibilityError = 0.3f;
				break;
			case 7:
				visibilityError = 0.3f;
				break;
		}
		if(GameDataManager.isNight){
			// At night, illumination reduces the added error by 0.05 per step: 0 adds 0.2, and 4
			// adds nothing.
			visibilityError += 0.2f - (illumination * 0.05f);
		}
		float equipmentError = 0.0f;
		DamageSystem damageSystem = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].damagesystem;
		// GUNS
		for(int i=3;i<6;i++){
			if(damageSystem.damageArray[i] && damageSystem.damageArrayValues[i] == 0){
				equipmentError -= 0.02f;
			}
		}
		// TUBES
		for(int i=6;i<9;i++){
			if(damageSystem.damageArray[i] && damageSystem.damageArrayValues[i] == 0){
				equipmentError -= 0.02f;
			}
		}
		float error = rangeError + visibilityError + equipmentError;
		if(error > 0.10f){
			error = 0.10f;
		}
		if(issmoking){
			error = 0.15f;
		}
		// The distance is scaled by a uniform factor in [1-error, 1+error]; with error 0.10, a
		// range of 200 lands between 180 and 220.
		distance *= 1.0f + Random.Range(-error, error);
		return distance;
	}

	void SetWeaponsToTarget(){
		GetRayInfo(false);
	}
	
	private void SetWeaponsToTargetOn(Vessel targetVessel){
		// Both "Smoke" and a null vessel stop before SolutionUpdate; otherwise the target is not
		// passed on, since SolutionUpdate takes no arguments.
		if(targetInfo.Text == "Smoke" || targetVessel == null){
			return;
		}
		SolutionUpdate();
	}
		
	public float GetDistanceToTarget(Vessel targetVessel){
		Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		float distance = Vector3.Distance(activeVessel.transform.position, targetVessel.transform.position);
		float angletotarget = GetBearingToVessel(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot], targetVessel);
		
		// -1 marks a range not yet given; any other value is returned as it is, so repeated calls
		// show the same number instead of a fresh random one.
		if(targetVessel.shipData.lastRangeGiven != -1.0f){
			distance = targetVessel.shipData.lastRangeGiven;
		}else{
			
			float solutionmodifier = CalculateSolutionModifier(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot], targetVessel, angletotarget);
			// The modifier is bounded to ±0.15, so a true distance of 100 is reported somewhere
			// between 85 and 115.
			distance = distance * (1.0f + solutionmodifier);
			
			if(activeVessel.shotHistoryData.x > 0){
				
				if(RadarOnTarget(activeVessel, angletotarget) || SpotOnTarget(activeVessel, angletotarget)){
					float shotcount = activeVessel.shotHistoryData.y;
					// This correction applies only after at least one shot and with a sensor
					// bearing: shotHistoryData.y of 0 adds 4, 2 adds nothing, and 5 subtracts 6.
					float feedbackdelta = (shotcount - 2.0f) * -2.0f;
					
					if(feedbackdelta != 0){
						distance += feedbackdelta;
					}
				}
			}
			targetVessel.shipData.lastRangeGiven = distance;
		}
		
		
		return distance;
	}
	
	public void GetTargetInfo(Vessel targetVessel, bool guidisplay, bool tacmapdisplay){
		Vessel playerVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		float distance = GetDistanceToTarget(targetVessel);
		
		// Returning vars
		string content = string.Empty;
		
		// Init
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTargetVesselTrackedPreviousTurnIndex == targetVessel.shipData.allVesselListIndex){
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].turnsOnTarget == 1){
				content += "+ ";
			}else if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].turnsOnTarget == 2){
				content += "++ ";
			}else if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].turnsOnTarget == 3){
				content += "+++ ";
			}else if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].turnsOnTarget == 4){
				content += "++++ ";
			}else if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].turnsOnTarget == 5){
				content += "+++++ ";
			}
		}
		
		// Own-navy vessels never get tracking marks.
		if(targetVessel.whichNavy == GameDataManager.playerNavy){
			content = string.Empty;
		}
		
		string shipdesignation = targetVessel.shipData.shipDesignation;
		string shipname = targetVessel.shipData.shipname;
		string knot = string.Format("{0:0.0}", GetVesselSpeed(targetVessel));
		string stringFormat = "{0:0.0}";
		string heading = string.Format(stringFormat, targetVessel.transform.eulerAngles.y) + "$";
		// Each world unit is shown as 75.13 × 4 = 300.52 metres, so 10 units reads "3,005".
		string distanceinmeters = string.Format("{0:0,000}", (distance * 75.13f * 4.0f));
		
		
		content += shipdesignation + " " + shipname + "\n" +
			knot + "kn";
			
		
		// Exit conditions
		bool escapecontact = false;
		if(targetVessel.whichNavy != GameDataManager.playerNavy){
			// visual range intervention, before the radar check
			if(targetVessel.shipData.visualRange < Vector3.Distance(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position, targetVessel.transform.position)){
				if(!GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].capableactions[13] && 
					!GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].capableactions[14]){
					content = "RADAR Contact\n";
				}
				escapecontact = true;
				float bearing = GetBearingToVessel(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot], targetVessel);
				if(bearing < 0){
					bearing += 360;
				}
				content += string.Format(stringFormat, bearing) + "$";
			}
			if(targetVessel.submerged && targetVessel != GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot]){
				
				// With sonar fitted and slot 9 undamaged, the contact is labelled and the method
				// carries on. Without it, the method always returns early: it either shows a bare
				// "Submerged Contact" or clears every target reference and moves the map highlight
				// back to the player ship.
				if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.hasSonar && GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].damagesystem.damageArrayValues[9] == 0){
					content = "SONAR Contact\n";
				}else{
					if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].capableactions[13] || 
							GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].capableactions[14] ||
							levelloadmanager.tacticalmap.GetNearestSonar(targetVessel) < 30.0f){
						targetInfo.Text = "Submerged Contact\n";
						highlightdata.Text = "Submerged Contact\n";
						currentTarget = targetVessel;
						playerVessel.lastTarget = targetVessel;
					}else{
						targetInfo.Text = string.Empty;
						highlightdata.Text = string.Empty;
						currentTarget = null;
						playerVessel.lastTarget = null;
						playerVessel.lastTargetVesselIndex = -1;
						playerVessel.lastTargetVesselTrackedPreviousTurnIndex = -1;
						levelloadmanager.tacticalmap.tacActiveShip = levelloadmanager.tacticalmap.tacPlayerShip;
						levelloadmanager.tacticalmap.highlight.transform.position = levelloadmanager.tacticalmap.mapContact[levelloadmanager.tacticalmap.tacActiveShip].transform.position;
					}
					return;
				}
			}
			
			// A player vessel deeper than 1 relabels every other enemy as a sonar contact and
			// tints the highlight to the sonar colour.
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submerged && GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submarineFunctions.currentDepth > 1){
				if(targetVessel != GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot]){
					content = "SONAR Contact\n";
					highlightdata.SetColor(levelloadmanager.tacticalmap.sonarColor);
				}
			}
		}
		
		
		
		// A distance of 0 or less adds no range text.
		if(distance > 0.0f){
			content = content + "  " + distanceinmeters;
		}
		
		string gunelevationtotarget;
		float gunele;
		content += "\n";
		if(playerVessel.whichNavy != targetVessel.whichNavy){
			
			if(playerVessel.hasGuns && !playerVessel.submerged){
				gunele = GetGunElevationToDistance(playerVessel.gunSource, distance);
				// An elevation above the gun's maximum is shown as ">" plus that maximum instead
				// of the computed value.
				if(gunele <= playerVessel.gunSource.elevationRange.y){
					gunelevationtotarget = string.Format(stringFormat, gunele);
				}else{
					gunelevationtotarget = ">" + playerVessel.gunSource.elevationRange.y;
					gunele = playerVessel.gunSource.elevationRange.y;
				}
				content = content + "Elev: " + gunelevationtotarget + "$";
			}
			
			if(playerVessel.hasSecondaryGuns && !playerVessel.submerged){
				float gunele2 = GetGunElevationToDistance(playerVessel.secondaryGunSource, distance);
				string gunelevationtotarget2;
				if(gunele2 <= playerVessel.secondaryGunSource.elevationRange.y){
					gunelevationtotarget2 = string.Format(stringFormat, gunele2);
				}else{
					gunelevationtotarget2 = ">" + playerVessel.secondaryGunSource.elevationRange.y;
					gunele2 = playerVessel.secondaryGunSource.elevationRange.y;
				}
				content = content + "  " + "[" + gunelevationtotarget2 + "$" + "]";
			}
			
			if(playerVessel.hasTorpedoes && !escapecontact){
				Vector2 combined = CalculateTorpedoSolution(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot], targetVessel);
				
				content = content + "\nTorp. " + string.Format(stringFormat, combined.y) + "$";
				
				// The slider maps a torpedo range of 1000 to 15000 metres onto 0–1; for example,
				// combined.x of 20 gives 6010 metres, which is about 0.36.
				TorpedoRangeSlider.Value = (((combined.x*75.13f*4.0f) - 1000.0f) / 14000.0f);
				TorpedoRangefinding((distance*75.13f*4.0f));
			}
		}
		
		
		// A smoking target overrides every label built above, though currentTarget and lastTarget
		// are still set below.
		if(targetVessel.damagesystem.isSmoking){
			content = "Smoke";
		}
			
		if(guidisplay){
			targetInfo.Text = content;
		}
		if(tacmapdisplay){
			highlightdata.Text = content;
		}
		currentTarget = targetVessel;
		playerVessel.lastTarget = targetVessel;
		
		// Tracking enemy data
		if(!escapecontact){
			SplashHistory();
		
		}
	}
	
	void DisengageShip(){
		// The proximity check runs only when option 9 is on and the player is surfaced. It looks
		// at enemies that are not sinking, capsizing, disengaged, disengaging or smoking, and
		// their nearest distance starts from a 500 cap.
		if(gamedatamanager.optionsSettings[9] && !GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submerged){
			float minDist = 500.0f;
			for(int i=0;i<GameDataManager.enemyvesselsonlevel.Length;i++){
				if(!GameDataManager.enemyvesselsonlevel[i].isSinking && 
					!GameDataManager.enemyvesselsonlevel[i].isCapsizing && 
					!GameDataManager.enemyvesselsonlevel[i].shipData.disengaged && 
					!GameDataManager.enemyvesselsonlevel[i].shipData.disengage && 
					!GameDataManager.enemyvesselsonlevel[i].damagesystem.isSmoking){
					float dst = Vector3.Distance(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position, GameDataManager.enemyvesselsonlevel[i].transform.position);
					if(dst < minDist){
						minDist = dst;
					}
				}
			}
			// Any counted enemy closer than 83.2 units hides the button and blocks the action;
			// otherwise action 22 is queued and run.
			if(minDist < 83.2f){
				disengageButton.SetActive(false);
				SetMessageText("Hostile vessel too close");
				return;
			}
		}
		GameDataManager.CurrentAction = 22;
		DoAction();
	}
	
	public void SetLandBasedStrikes(bool on){
		foreach(Vessel activeVessel in GameDataManager.playervesselsonlevel){
			// Every player vessel gets the same capableactions[14] flag, which GetTargetInfo also
			// reads to keep targets visible.
			activeVessel.capableactions[14] = on;
		}
	}
	
	public float GetVesselSpeed(Vessel activeVessel){
		// shipSpeed.z is scaled by 10 into knots; for example, 2.5 gives 25 kn, 10 kn when
		// submerged on a class other than "Type XXI", and 6 kn at damage level 2.
		float knot = activeVessel.shipSpeed.z * 10.0f;
		if(activeVessel.submerged){
			if(activeVessel.shipData.shipclass != "Type XXI"){
				knot *= 0.4f;
			}
		}else{
			if(activeVessel.shipData.shipclass == "Type XXI"){ // Surface modifier w/ snorkel
				knot *= 0.9f;
			}
		}
		float speedFactor = 1.0f;
		// Damage slot 0 picks the speed factor; an empty array leaves it at 1. Besides returning a
		// value, this also writes aheadModifier: it resets it to 1 when undamaged, and aswHunt
		// then forces 0.3 regardless.
		if(activeVessel.damagesystem.damageArrayValues.Length > 0){
			if(activeVessel.damagesystem.damageArrayValues[0] == 0){
				activeVessel.aheadModifier = 1.0f;
			}else if(activeVessel.damagesystem.damageArrayValues[0] == 1){ // rudder
				speedFactor = 0.8f;
			}else if(activeVessel.damagesystem.damageArrayValues[0] == 2){ // shaft
				speedFactor = 0.6f;
			}else if(activeVessel.damagesystem.damageArrayValues[0] == 3){ // cutter
				speedFactor = 0.4f;
			}else if(activeVessel.damagesystem.damageArrayValues[0] == 4){ // batteries
				speedFactor = 0.2f;
			}else{ // dead
				speedFactor = 0.0f;
			}
		}
		if(activeVessel.shipData.aswHunt){
			activeVessel.aheadModifier = 0.3f;
		}
		knot *= speedFactor;
		return knot;
	}
	
	public bool SpotOnTarget(Vessel activeVessel, float angletotarget){
		if(angletotarget < 0){
			angletotarget *= -1;
		}
		bool spotted = false;
		// Slot 3 counts at any angle, slot 4 only up to 90 degrees and slot 5 only from 90
		// degrees, so exactly 90 matches both. RadarOnTarget uses the same pattern with slots 6 to
		// 8.
		if(activeVessel.damagesystem.damageArray[3] && activeVessel.damagesystem.damageArrayValues[3] == 0){
			spotted = true;
		}
		if(activeVessel.damagesystem.damageArray[4] && activeVessel.damagesystem.damageArrayValues[4] == 0 && angletotarget <= 90){
			spotted = true;
		}
		if(activeVessel.damagesystem.damageArray[5] && activeVessel.damagesystem.damageArrayValues[5] == 0 && angletotarget >= 90){
			spotted = true;
		}
		return spotted;
	}
	
	public bool RadarOnTarget(Vessel activeVessel, float angletotarget){
		if(angletotarget < 0){
			angletotarget *= -1;
		}
		bool onRadar = false;
		if(activeVessel.damagesystem.damageArray[6] && activeVessel.damagesystem.damageArrayValues[6] == 0){
			onRadar = true;
		}
		if(activeVessel.damagesystem.damageArray[7] && activeVessel.damagesystem.damageArrayValues[7] == 0 && angletotarget <= 90){
			onRadar = true;
		}
		if(activeVessel.damagesystem.damageArray[8] && activeVessel.damagesystem.damageArrayValues[8] == 0 && angletotarget >= 90){
			onRadar = true;
		}
		return onRadar;
	}
	
	public float CalculateSolutionModifier(Vessel activeVessel, Vessel targetVessel, float angletotarget){
		float knotModifier = 0.10f;
		
		// Fresh target modifier
		bool tracked = false;
		// A target counts as tracked when it matches the vessel tracked on the previous turn.
		// turnsOnTarget is clamped to 5 in place, so this call also changes the vessel's state.
		if(activeVessel.lastTargetVesselTrackedPreviousTurnIndex == targetVessel.shipData.allVesselListIndex){
			tracked = true;
		}
		if(tracked){
			if(activeVessel.turnsOnTarget > 5){
				activeVessel.turnsOnTarget = 5;
			}
			switch(activeVessel.turnsOnTarget){
				case 0:
					knotModifier += 0.08f;
					break;
				case 1:
					// The player-navy bonus gives 0.15 at one turn, against 0.08 for others; from
					// two turns on the bound falls to 0.06, 0.04, 0.03 and then 0.02.
					if(activeVessel.whichNavy == GameDataManager.playerNavy){
						knotModifier += 0.07f;
					}
					knotModifier -= 0.02f;
					break;
				case 2:
					knotModifier -= 0.04f;
					break;
				case 3:
					knotModifier -= 0.06f;
					break;
				case 4:
					knotModifier -= 0.07f;
					break;
				case 5:
					knotModifier -= 0.08f;
					break;	
			}
		}else{
			knotModifier = 0.15f;
			if(activeVessel.whichNavy != GameDataManager.playerNavy){
				knotModifier = 0.1f;
			}
		}
		
		// to target
		if(angletotarget < 0){
			angletotarget *= -1;
		}
		float distance = Vector3.Distance(activeVessel.transform.position, targetVessel.transform.position);
		
		if(distance > 15){
			// Every 100 units beyond 15 widen the bound by 0.1; for example, 115 units adds 0.1.
			knotModifier += (distance - 15.0f) / 1000.0f;
		}
		
		// Only the first matching branch applies: radar halves the bound, while a spot, or being a
		// non-player vessel with neither sensor, divides it by 1.5.
		if(RadarOnTarget(activeVessel, angletotarget)){
			knotModifier /= 2;
		}else if(SpotOnTarget(activeVessel, angletotarget)){
			knotModifier /= 1.5f;
		}else if(activeVessel.whichNavy != GameDataManager.playerNavy){
			knotModifier /= 1.5f;
		}
		
		if(GameDataManager.isNight){
			if(targetVessel.shipData.isIlluminated > 0){
				knotModifier += 0.02f;
			}else{
				knotModifier += 0.04f;
			}
		}
		
		if(targetVessel.damagesystem.isSmoking){
			knotModifier += 0.08f;
		}
		
		if(Vector3.Distance(activeVessel.transform.position, targetVessel.transform.position) > targetVessel.shipData.visualRange){
			knotModifier += Random.Range(0.04f, 0.08f);
		}
		
		// Non-player shooters double their bound unless option 6 is on.
		if(activeVessel.whichNavy != GameDataManager.playerNavy && !gamedatamanager.optionsSettings[6]){
			knotModifier *= 2.0f;
		}
		
		if(activeVessel.submerged){
			knotModifier *= 2.0f; //because guns on sub sucks
		}
		
		if(targetVessel.submerged && distance < 10.0f){
			knotModifier /= 5.0f;
		}
		
		// The accumulated value is only a bound: the result is uniform within ±bound and then
		// clamped to ±0.15. For example, a player vessel three turns on target at 65 units with
		// radar gets (0.04 + 0.05) / 2 = 0.045, so by day the result falls within ±0.045.
		knotModifier = Random.Range(-knotModifier, knotModifier);
	
		if(knotModifier > 0.15f){
			knotModifier = 0.15f;
		}else if(knotModifier < -0.15f){
			knotModifier = -0.15f;
		}
		return knotModifier;
			
	}
	
	void DisplayDamageRoster(){
		// Each call flips the roster's active state.
		if(damageRoster.gameObject.activeSelf){
			damageRoster.gameObject.SetActive(false);
		}else{
			damageRoster.gameObject.SetActive(true);
		}
	}
	
	// SOUNDS
	
	public void SwitchMusicTrack(int track){
		music.Stop();
		// The clip is always swapped, but it only plays when the volume is above zero, so a muted
		// game keeps the new track loaded but silent.
		music.clip = musicScores[track];
		if(GameDataManager.currentmusicvolume > 0.0f){
			music.Play();
		}
	}
	
	void OpenMelletor(){
		// Each of these three handlers passes a fixed address to Application.OpenURL, which hands
		// it to the platform's browser.
		Application.OpenURL("http://studio.example/support");
	}
	
	void OpenMelletorFBPage(){
		Application.OpenURL("https://www.facebook.com/pages/Example-Studio/000000000000000/");
	}
	
	void OpenMelletorYouTube(){
		Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID/");
	}
}
