using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//----------------------------------------------------------------------------------------------------------------------

/*
 *Script for the UI
 * 
 * 
 */ 

//----------------------------------------------------------------------------------------------------------------------
public partial class UIFunctions: MonoBehaviour
{
	//----------------------------------------------------------------------------------------------------------------------

	/*
	 *Show the quit dialogue and set up the withdraw option
	 * 
	 * 
	 */
	public void QuitLevel()
	{           //Set up labels for ship deaths
		scuttleIndividualShip.Text="Scuttle "+ GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.shipname;
		
        int DeadShips=0;
		int MerchantCount = 0;
		for(int i=0;i<GameDataManager.enemyvesselsonlevel.Length;i++)
		{
            // Merchants, ships that are sinking, capsizing, disengaging or smoking, and submarines
            // deeper than 1 all count as out of the fight. Withdrawal is offered only when every
            // enemy ship is out.
            if (GameDataManager.enemyvesselsonlevel[i].isSinking || GameDataManager.enemyvesselsonlevel[i].isCapsizing || GameDataManager.enemyvesselsonlevel[i].shipData.shipDesignation == "MS" ||
                GameDataManager.enemyvesselsonlevel[i].shipData.disengaged || GameDataManager.enemyvesselsonlevel[i].shipData.disengage || GameDataManager.enemyvesselsonlevel[i].damagesystem.isSmoking)
			{
				DeadShips++;

				// Merchants are counted only among ships that are already out, so their presence
				// can change the withdraw label.
				if(GameDataManager.enemyvesselsonlevel[i].shipData.isMerchant) 
					MerchantCount++;
			}
            // submerged subs count as out of the fight too
            else if (GameDataManager.enemyvesselsonlevel[i].isSubmarine && GameDataManager.enemyvesselsonlevel[i].submarineFunctions.currentDepth > 1)
            {
                DeadShips++;
            }
		}

		bool playerShip=false;
		//check to see if player had any non-disengaged, non-MT ships this fight
		for(int i=0;i<GameDataManager.playervesselsonlevel.Length;i++)
		{
			if
				(
					!GameDataManager.playervesselsonlevel[i].isSinking && 
					!GameDataManager.playervesselsonlevel[i].isCapsizing &&
					GameDataManager.playervesselsonlevel[i].shipData.shipDesignation!="MS" &&
					!GameDataManager.playervesselsonlevel[i].shipData.disengaged
				)
				playerShip=true;
		}
		
		// An enemy list with no ships passes this test, so withdrawal is then always offered.
		if(DeadShips==GameDataManager.enemyvesselsonlevel.Length)
		{
			withdrawButton.SetActive(true);
			// The combined sink-and-withdraw option appears only in the campaign and only when the
			// player still has a fighting ship other than an MS.
			if(MerchantCount>0 && playerShip && !GameDataManager.chainMode && !GameDataManager.missionMode)
			{
				withdrawText.Text="Sink merchants and withdraw";
				killAllMerhcants = true;
			}
			else
			{
				withdrawText.Text="Withdraw";
				killAllMerhcants = false;
			}
		}
		else
		{
			withdrawButton.SetActive(false);
		}

		levelloadmanager.tacticalmap.SetTacticalMap();
		DismissInfo();
		//hide bearing labels
		bearinglabels[0].SetActive(false);
		bearinglabels[1].SetActive(false);
		bearinglabels[2].SetActive(false);
		bearinglabels[3].SetActive(false);
		dialogueBox.gameObject.SetActive(true);		
		// This moves the dialogue on screen. QuitLevelNo and QuitLevelYes move it back off to
		// slightly different positions.
		dialogueBox.transform.position = new Vector3(0,-1600,0);
		GameDataManager.startRender=true;
		HUDholder.SetActive(false);
        if (ManualCameraZoom.binoculars)
            CancelZoom();
	}
	//----------------------------------------------------------------------------------------------------------------------

	private void QuitLevelYes()
	{
		dialogueBox.transform.position = new Vector3(-500,-250,0);
		EndLevel();
	}
	//----------------------------------------------------------------------------------------------------------------------

	public void QuitLevelNo()
	{
		GameDataManager.startRender=false;
		HUDholder.SetActive(true);
		dialogueBox.transform.position=new Vector3(-480,-250,0);
	}

	//----------------------------------------------------------------------------------------------------------------------

	/*
	 *Clean up at the end of Combat
	 *This is called once you have accepted the result of the battle
	 * 
	 */
	public void CleanupLevel()
	{
        // The tutorial is destroyed only in training mode.
        if (GameDataManager.trainingMode)
        {
            Object.Destroy(missionmanager.tutorialPages.gameObject);    //destroy tutorial
        }
	    
        SwitchMusicTrack(2);    //switch back to boss music when mission done
        oceansound.pitch = 1;   //bring pitch back to normal

        //---------------------------------Reset Tac Map HUD--------------------------------------

		levelloadmanager.tacticalmap.tacMapHudDisplay.SetActive(false);
        
        //---------------------------------Reset HUD-------------------------------------
        
        //Turn off torpedo tracks
        ClearAllTorps(true);
        // Torpedo tracks are cleared for both values of the flag.
        ClearAllTorps(false);

        //ensure this is closed
        DismissInfo();

        //Set player ship to 0;
        GameDataManager.ActiveShip = GameDataManager.playervesselsonlevel[0].shipID;

        //Turn off ocean effects
        if (ManualCameraZoom.underwater)
            levelloadmanager.EnvironmentSwitch(false);
        levelloadmanager.oceanblending.enabled = false; //turn off tac map blending shader

        //screen transition
		endLevelScreen.transform.position = new Vector3(-480,-850,0);
		GUICamera.active = true;
		HUDCamera.active = false;
		MainCamera.active = false;
		AudioListener mainCameraAudioListener = MainCamera.GetComponent<AudioListener>();
		mainCameraAudioListener.enabled = false;
		HUDholder.SetActive(true);
		hudmaterial.color = Color.white;
		
		foreach (GameObject label in bearinglabels)
			label.active = false;
		//hide splash history
		if (splashHistoryButton.StateNum == 1)
		{
			splashHistoryButton.ToggleState();
			splashHistoryData.SetActive(false);
		}
		//display pacific map, mission details
		pacificmap.SetActive(true);
		//reset sim controls
		ElevationSlider.Value = 0;
		HeadingSlider.Value = 0.5f;
		ElevationSliderAircraft.Value = 0.5f;
		HeadingSliderAircraft.Value = 0.5f;
		RudderSlider.Value = 0.5f;
		//reset FC display
		SolutionUpdate();
		completeActionText.Text = "Next";
		GameDataManager.globalcooldown = 0;
		GameDataManager.cooldownonce=false;
		DismissAllSwitches();
		combatai.globalCRudderAngle = -100;
        combatai.globalERudderAngle = -100;
        combatai.disengage = false;
        combatai.engaged = false;
		
        //Unload Map Texture
        atlanticMap.SetTexture("_MainTex", Resources.Load("background/atlanticMap") as Texture);
		
        //Delete Skybox
        skyboxmaterial.SetTexture("_MainTex", null);
		levelloadmanager.celestial[0].renderer.material=null;
		levelloadmanager.celestial[1].renderer.material=null;

        //Clear aircraft
        aircraftmanager.CleanupAircraft();

        // Destroy all Level-specific objects
        Object.Destroy(levelloadmanager.environmentObject.gameObject);
        Object.Destroy(levelloadmanager.oceanObjectInstance.gameObject);
        // This runs after the environment and ocean objects are destroyed so that their assets are
        // no longer referenced when unused assets are unloaded.
        Resources.UnloadUnusedAssets();

        //Destroy all vessels
        foreach (Vessel vessel in levelloadmanager.tacticalmap.allVesselsList)
        {
            Object.Destroy(vessel.gameObject);
        }

        //destroy any star shells
        foreach (StarShell shell in combatai.starshells)
        {
            ObjectPoolManager.DestroyPooled(shell.gameObject);
        }

        //transition to next screen
		CompleteActionButton.StartTransition("Dismiss Back");
		BombRelease.StartTransition("Dismiss Back");
		
		HUD.StartTransition("Bring In Forward");

        //---------------------------------Reset Map/Tac Map--------------------------------------
        levelloadmanager.tacticalmap.TacticalMapCleanup();
		GameDataManager.freeLookMode = 2;

		EnemyActionDisplay.StartTransition("Dismiss Back");
		enemyactionbaron = false;
		
		//reset transitions
		dismisscompletebutton = false;
		bringinHUD = false;

        //set follow ijn back to off
        followIJNButton.Hide(false);

		ClearMessageText();
		USNactionText = "";
		sonarReadout.Text = "";
		sonarReadoutBackground.SetActive(false);

        GameDataManager.HUDActive = false;

        //move fleet manager back to middle of screen
        dynamiccampaign.fleetManager.transform.localPosition = new Vector3(5.10216f, dynamiccampaign.fleetManager.transform.localPosition.y, 50);

        //update campaign values
        if (!GameDataManager.trainingMode)
		{
			// After the battle, the campaign screen is shown when neither the mission flag nor the
			// chain flag is set, the mission screen when only the mission flag is set, and the
			// chain screen otherwise.
			if (!GameDataManager.missionMode && !GameDataManager.chainMode)
			{
				//set filter bar and zone data active
				dynamiccampaign.filterBar.SetActive(true);
				dynamiccampaign.zoneInfoToolbar.SetActive(true);
				dynamiccampaign.SetFilter();

                //Save campaign data
                database.dynamiccampaigndata.Save();
			}
            //single mission mode
			else if (GameDataManager.missionMode && !GameDataManager.chainMode)
			{
				missionmanager.missionGUI.SetActive(true);
			}
			else
			{
				missionmanager.chainGUI.SetActive(true);

                if (GameDataManager.playerNavy == 0)
                    missionmanager.PopulateCombatChainRNShips();
                else
                    missionmanager.PopulateCombatChainKMShips();

				missionmanager.SetChainStars();
                database.dynamiccampaigndata.SaveChain();
				
				if (warwon)
				{
                    missionmanager.chainGUI.SetActive(false);
					dynamiccampaign.rndEventPage.SetActive(true);
					dynamiccampaign.rndEventDate.Text = "";

                    //allies victory
                    if (GameDataManager.playerNavy == 0)
                    {
                        SwitchMusicTrack(0);	//switch back to starting music when mission done
                        dynamiccampaign.randomEventMaterial.SetTexture("_MainTex", Resources.Load("background/event_allies_victory") as Texture);
                        dynamiccampaign.rndEventTitle.Text = "Allied Victory";
                        dynamiccampaign.rndEventText.Text = "Congratulations Commander: you have secured the flow of war materials\nfor the invasion and liberation of Europe.";
                        // The unlock message and the saved completion flag happen only the first
                        // time each navy's chain is won.
                        if (!GameDataManager.rnChainComplete)
                        {
                            GameDataManager.rnChainComplete = true;
                            database.dynamiccampaigndata.SaveCompleteData();
                            dynamiccampaign.rndEventText.Text += "\nLion Class Battleship now available in 1) Single Battles and 2) Campaign.";
                        }
                    }
                    else
                    {
                        SwitchMusicTrack(0);	//switch back to starting music when mission done
                        dynamiccampaign.randomEventMaterial.SetTexture("_MainTex", Resources.Load("background/event_axis_victory") as Texture);
                        dynamiccampaign.rndEventTitle.Text = "Axis Victory";
                        dynamiccampaign.rndEventText.Text = "Congratulations Commander: you have denied the allies control of the Atlantic\nforcing Great Britain into submission.";
                        if (!GameDataManager.kmChainComplete)
                        {
                            GameDataManager.kmChainComplete = true;
                            database.dynamiccampaigndata.SaveCompleteData();
                            dynamiccampaign.rndEventText.Text += "\nH-39 Class Battleship now available in 1) Single Battles and 2) Campaign.";
                        }
                    }
					// warwon is cleared so that the victory page is shown only once.
					warwon = false;
				}
			}
		}
		else //we are in training mode
		{
			missionmanager.trainingGUI.SetActive(true);
		}

        oceansound.Stop();
        if (GameDataManager.currentmusicvolume > 0 && !music.isPlaying)		//resume play if music setting is on
		{
           music.Play();
        }

        //destroy the object pool
        ObjectPoolManager objPooler = (ObjectPoolManager)FindObjectOfType(typeof(ObjectPoolManager));
        // FindObjectOfType returns null when there is no pool, and this line then throws. Star
        // shells were already returned to the pool above, before the pool is destroyed.
        Object.Destroy(objPooler.gameObject);
        //-------------------------------------

        System.GC.Collect();    //garbage collection attempt
        
        //sort out which encounter in the zone was fought this turn
        if (!GameDataManager.missionMode && !GameDataManager.chainMode)
        {
            //zone has both warships and submarines
            if (dynamiccampaign.enemyWarshipsInZone[dynamiccampaign.currentZone] != 0 && dynamiccampaign.enemySubmarinesInZone[dynamiccampaign.currentZone] != 0)
            {//found submarines
                // In a zone that has both warships and submarines, the first roster entry decides
                // which encounter was fought: 2 for submarines (SS), 1 for warships.
                if (dynamiccampaign.activeCombatRosterObjects[0].shipClass.Text == "SS")
                    dynamiccampaign.encounterInZonesDone[dynamiccampaign.currentZone] = 2;
                else
                    dynamiccampaign.encounterInZonesDone[dynamiccampaign.currentZone] = 1;
            }
            else if(dynamiccampaign.enemyWarshipsInZone[dynamiccampaign.currentZone] != 0) //found warships
                dynamiccampaign.encounterInZonesDone[dynamiccampaign.currentZone] = 1;
            else //found submarines
                dynamiccampaign.encounterInZonesDone[dynamiccampaign.currentZone] = 2;
            dynamiccampaign.NextTurn();
        }
        
        GameDataManager.startRender = false;
		RenderSettings.fog = false;
	}
	
	//----------------------------------------------------------------------------------------------------------------------

	/*
	 *Bring up the end of level screen
	 * 
	 */
	public void EndLevel()
	{
        if (ManualCameraZoom.binoculars)
        {
            MainCamera.GetComponent<Camera>().fieldOfView = 30;
            periscopeMask.SetActive(false);
            binocularMask.SetActive(false);
        }

        //Turn off torpedo tracks
        Vessel playervessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
        if (playervessel.hasTorpedoes)
        {
            // Only the active player vessel's torpedo lines are returned to the pool here. Empty
            // slots are skipped.
            for (int i = 0; i < playervessel.torpedoSource.torpedoNumber; i++)
            {
                if (playervessel.torpedoSource.torpedoLines[i] != null)
                    ObjectPoolManager.DestroyPooled(playervessel.torpedoSource.torpedoLines[i]);
            }
        }

		dynamiccampaign.combatBox.SetActive(false);
		dynamiccampaign.zoneInfoPanel.SetActive(false);		
		missionmanager.missionGUI.SetActive(false);
		HUDholder.SetActive(false);
		endLevelScreen.transform.position = new Vector3(0,1,20);			
		dialogueBox.transform.position = new Vector3(-1480,-250,0);
		hudmaterial.color = Color.white;	//revert to white and disable HUD overlay;
		
		AudioListener mainCameraAudioListener = MainCamera.GetComponent<AudioListener>();
		mainCameraAudioListener.enabled = false;	
		
		GUICamera.active = true;
		DismissScreen();
		InitialiseEndOfLevel();
		GameDataManager.startRender = true;
		
		//disable labels
		bearinglabels[0].active = false;
		bearinglabels[2].active = false;
    }

	//----------------------------------------------------------------------------------------------------------------------

	/*
	 *Projectile velocity of the firing gun source
	 * 
	 */
	private float GetFireForce (GunSource gunSourceFiring)
	{
		return gunSourceFiring.fireForce;
	}
	
	//----------------------------------------------------------------------------------------------------------------------

	private void FireControl()
	{
		if (firecontrol.StateNum == 1) //free look
		{
			GameDataManager.freeLookMode = 10;
			firecontrol.Text = "? ? ";
		}
		else
			GameDataManager.freeLookMode = 2;
	}
	
	//----------------------------------------------------------------------------------------------------------------------

	public void FireControlUpdate(float distance)
	{
		//toggle fire control button
		firecontrol.ToggleState();
		
		float elevation = 50;
		Vessel playervessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		string addSpace = "";
		
		//get elevation towards the target range
		if (GameDataManager.CurrentAction == 0 || GameDataManager.CurrentAction == 1)
			elevation = GetGunElevationToDistance(playervessel.gunSource, distance);
		else
			elevation = GetGunElevationToDistance(playervessel.secondaryGunSource, distance);

		//add extra spaces for below 10 so the numbers all line up in the fireControl window
		if (elevation < 9.95f)
			addSpace = "  "; //double space

        // Any elevation above the limit is shown as ">limit" and not as a number. This covers the
        // NaN fallback to elevationRange.y whenever that is higher than elevationLimits.y.
        if (elevation <= elevationLimits.y)
            firecontrol.Text = addSpace + string.Format("{0:0.0}", elevation);
        else
            firecontrol.Text = ">" + elevationLimits.y;

        firecontrol.Text += "$";	//add the degree symbol
	}
	
	//----------------------------------------------------------------------------------------------------------------------

	/*
	 *Method to return the Elevation for the Guns, given their elevation range and elevation speed
	 * 
	 */
	public float GetGunElevationToDistance(GunSource gunsource, float distance)
	{
		float exactVelocity = gunsource.fireForce;	//velocity to fire at
		float exactDistance = distance;
		float pointMass = 1.6f;
		float gravConst = -0.14f;
        float averageHeight = 0;
        
        //Get average gun height
        foreach (Transform gunBarrel in gunsource.gunBarrels)
        {
            // Heights are measured from 1000, the same firing height used for the bearing labels,
            // so a barrel at y=1003 adds 3.
            averageHeight += gunBarrel.transform.position.y - 1000;
        }
        // The sum runs over gunBarrels but is divided by the number of gunMounts, so the result is
        // only a true average when there is one barrel per mount.
        averageHeight /= gunsource.gunMounts.Length;        
        // This overwrites the -0.14 set above, so the height offset always comes from the barrels.
        // A gun higher than 1000 gives a negative value, which raises the term under the root and
        // lowers the angle needed.
        gravConst = -averageHeight;
        
		// Ballistic angle for the low trajectory: atan((v² − √(v⁴ − g(g·x² + 2·y·v²))) / (g·x)),
		// with pointMass as g and gravConst as the height offset y. Example: v=10, g=1.6, x=40,
		// y=0 gives √(10000 − 4096) ≈ 76.8, so atan(23.2/64) ≈ 19.9 degrees.
		float firstCalc = exactVelocity*exactVelocity*exactVelocity*exactVelocity -
			pointMass*(pointMass*(exactDistance*exactDistance) + 2*gravConst*(exactVelocity*exactVelocity));
		
		// When the target is out of reach the value under the root is negative, Sqrt returns NaN,
		// and the NaN passes through Atan into secondCalc.
		firstCalc = Mathf.Sqrt(firstCalc);
		
		float secondCalc = Mathf.Atan((exactVelocity*exactVelocity - firstCalc) / (pointMass*exactDistance));
		secondCalc *= 180/Mathf.PI;	//convert from radians to degrees
		
		// An out-of-range target therefore reports the gun's maximum elevation and never NaN. A
		// distance of zero divides by zero before this point and does not produce NaN here.
		if (float.IsNaN(secondCalc))
			secondCalc = gunsource.elevationRange.y;
		
		return secondCalc;
	}

	//----------------------------------------------------------------------------------------------------------------------

	/*
	 *Update the elevation history of the vessels weapons, used for calculating the shot elevation display
	 * 
	 */
	public void ShotHistoryUpdate(Vessel activeVessel, float elevation, GunSource gunSourceFiring)
	{
		//have to adjust this shotsfired nonsense because of the way the
		//shot history works with the -x and +x directions.
		gunSourceFiring.shotsfired++;
		gunSourceFiring.totalshotsfired++;	//used for whether or not we are printing armour penetration damage
		//what if its been longer than 6 shots?
		//delete index 0, and slide every element down
		if (gunSourceFiring.shotsfired > 6)
		{
			//slide all previous states
			gunSourceFiring.shotsfired = 6;
			gunSourceFiring.shotHistory[0] = new Vector4(0,0,0,0);
			gunSourceFiring.shotHistory[1] = new Vector4(gunSourceFiring.shotHistory[2].x,gunSourceFiring.shotHistory[2].y,gunSourceFiring.shotHistory[2].z,gunSourceFiring.shotHistory[2].w);
			gunSourceFiring.shotHistory[2] = new Vector4(gunSourceFiring.shotHistory[3].x,gunSourceFiring.shotHistory[3].y,gunSourceFiring.shotHistory[3].z,gunSourceFiring.shotHistory[3].w);
			gunSourceFiring.shotHistory[3] = new Vector4(gunSourceFiring.shotHistory[4].x,gunSourceFiring.shotHistory[4].y,gunSourceFiring.shotHistory[4].z,gunSourceFiring.shotHistory[4].w);
			gunSourceFiring.shotHistory[4] = new Vector4(gunSourceFiring.shotHistory[5].x,gunSourceFiring.shotHistory[5].y,gunSourceFiring.shotHistory[5].z,gunSourceFiring.shotHistory[5].w);
			gunSourceFiring.shotHistory[5] = new Vector4(gunSourceFiring.shotHistory[6].x,gunSourceFiring.shotHistory[6].y,gunSourceFiring.shotHistory[6].z,gunSourceFiring.shotHistory[6].w);
				
			gunSourceFiring.positionHistory[0] = new Vector4(0,0);
			gunSourceFiring.positionHistory[1] = gunSourceFiring.positionHistory[2];
			gunSourceFiring.positionHistory[2] = gunSourceFiring.positionHistory[3];
			gunSourceFiring.positionHistory[3] = gunSourceFiring.positionHistory[4];
			gunSourceFiring.positionHistory[4] = gunSourceFiring.positionHistory[5];
			gunSourceFiring.positionHistory[5] = gunSourceFiring.positionHistory[6];

			gunSourceFiring.targetFiredAt[0] = "";
			gunSourceFiring.targetFiredAt[1] = gunSourceFiring.targetFiredAt[2];
			gunSourceFiring.targetFiredAt[2] = gunSourceFiring.targetFiredAt[3];
			gunSourceFiring.targetFiredAt[3] = gunSourceFiring.targetFiredAt[4];
			gunSourceFiring.targetFiredAt[4] = gunSourceFiring.targetFiredAt[5];
			gunSourceFiring.targetFiredAt[5] = gunSourceFiring.targetFiredAt[6];
		}
		
		//rounds shot elevation to nearest .01
		gunSourceFiring.shotHistory[gunSourceFiring.shotsfired] = new Vector4((Mathf.Round(elevation*100)/100),0.0f,0.0f,0.0f);
		//set the position of the shot
		gunSourceFiring.positionHistory[gunSourceFiring.shotsfired].x = Mathf.Round(activeVessel.transform.position.x*10)/10;
		gunSourceFiring.positionHistory[gunSourceFiring.shotsfired].y = Mathf.Round(activeVessel.transform.position.z*10)/10;
		
		//record who we fired at
		if (activeVessel.whichNavy == GameDataManager.playerNavy && activeVessel.lastTarget != null)
		{
			gunSourceFiring.targetFiredAt[gunSourceFiring.shotsfired] = activeVessel.lastTarget.shipData.shipname;
		}
	}
	
	//----------------------------------------------------------------------------------------------------------------------

	/*
	 *Work out the shot history and see how they fell against the target
	 *this is displayed, when the history window is open
	 * 
	 */
	public void SplashHistory()
	{
		foreach(SpriteText label in splashReadout)
			label.gameObject.SetActive(false);
		for (int i = 0; i < shotHistoryHighlights.Length; i++)
			shotHistoryHighlights[i].SetActive(false);
		//haveta set to inactive if not pressed to cut back on number of Sprite Meshes
		if (splashHistoryButton.StateNum == 0)
		{
			for (int i = 0; i < shotHistoryGradients.Length; i++)
				shotHistoryGradients[i].SetActive(false);
			splashHistoryData.SetActive(false);
		}
		else
		{
			for (int i = 0; i < shotHistoryGradients.Length; i++)
				shotHistoryGradients[i].SetActive(true);
			splashHistoryData.SetActive(true);
		}
		
		Vessel	activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		
		//only do this if this is still relevant
		if (activeVessel.hasGuns && activeVessel.lastTarget != null && activeVessel.shipData.shipclass != "Type XXI")
		{
			// The letters go into the readout slots in reverse order, from slot 4 down to 0, to
			// spell the word.
			if (targetInfo.Text == "Smoke")
			{
				splashReadout[4].Text = "S";
				splashReadout[3].Text = "M";
				splashReadout[2].Text = "O";
				splashReadout[1].Text = "K";
				splashReadout[0].Text = "E";
				
				foreach (SpriteText label in splashReadout)
					label.gameObject.SetActive(true);
				
				return;
			}
			
			//check to see if we are still tracking the same vessel as our last io
			if (activeVessel.lastTargetVesselTrackedPreviousTurnIndex != currentTarget.shipData.allVesselListIndex)
				return;

			if (activeVessel.lastTargetVesselIndex != -1)
			{
                GunSource gunsourceShootingWith;

                // Action below 2 means main guns, below 4 means secondary guns. Any other action
                // prefers the secondary guns when the vessel has them.
                if (GameDataManager.CurrentAction < 2)
                    gunsourceShootingWith = activeVessel.gunSource;
                else if (GameDataManager.CurrentAction < 4)
                    gunsourceShootingWith = activeVessel.secondaryGunSource;
                else
                {
                    if (activeVessel.hasSecondaryGuns)
                        gunsourceShootingWith = activeVessel.secondaryGunSource;
                    else
                        gunsourceShootingWith = activeVessel.gunSource;
                }

				float range = Vector3.Distance(activeVessel.transform.position, activeVessel.lastTarget.transform.position);
				
				float[] elevation = new float[5];
				float[] distance = new float[5];
				bool[] splashSet = new bool[5];
				
				float targetBearing=GetBearingToVessel(activeVessel,currentTarget);
				// This keeps only the size of the bearing, so a bearing of -30 becomes 30.
				if(targetBearing<0)//convert 1-360 to 0-180
					targetBearing*=-1;
			
				//work out if the player's potential fall of shot calcs are good enough for the current target
				bool onTarget=RadarOnTarget(activeVessel,targetBearing);
				bool spotOnTarget=false;
				//if they're not get diagnostic data
				if(!onTarget)
					spotOnTarget=SpotOnTarget(activeVessel,targetBearing);
				
				// Spot quality is 6 when radar is on target, 4 when only spotting is on target,
				// and 2 otherwise. The value is not used further in this method.
				int spotQuality=2;
				
				if(onTarget)
					spotQuality=6;
				else if(spotOnTarget)
					spotQuality=4;

				//check against last targetIndex
				int history = gunsourceShootingWith.shotsfired;
				if (history < 0)
					return;

				// This condition is always true, because history equals shotsfired.
				if (history <= gunsourceShootingWith.shotsfired)
				{
					if (gunsourceShootingWith.targetFiredAt[history] == currentTarget.shipData.shipname)
					{
						// shotHistory y is never set to anything but 0 in ShotHistoryUpdate, so
						// rangeShot is 0 unless something else writes y.
						float rangeShot = gunsourceShootingWith.shotHistory[history].y;
						float distanceFromTarget = rangeShot - range;
						
						// Splash bands by how far the shot fell from the target: index 4 for more
						// than 4 long, 3 for 2 to 4 long, 2 for within ±2, 1 for 2 to 4 short, and
						// 0 for more than 4 short. Long is positive and short is negative.
						if (distanceFromTarget > 4)
						{

							if (!splashSet[4])
							{
								distance[4] = distanceFromTarget;
								elevation[4] = gunsourceShootingWith.shotHistory[history].x;
								splashSet[4] = true;
							}
							else
							{
								//check if its the tightest range to the target
								if (distanceFromTarget < distance[4])
								{
									distance[4] = distanceFromTarget;
									elevation[4] = gunsourceShootingWith.shotHistory[history].x;
									splashSet[4] = true;
								}
							}
						}
						else if (distanceFromTarget > 2)
						{
							if (!splashSet[3])
							{
								distance[3] = distanceFromTarget;
								elevation[3] = gunsourceShootingWith.shotHistory[history].x;
								splashSet[3] = true;
							}
							else
							{
								//check if its the tightest range to the target
								if (distanceFromTarget < distance[3])
								{
									distance[3] = distanceFromTarget;
									elevation[3] = gunsourceShootingWith.shotHistory[history].x;
									splashSet[3] = true;
								}
							}
						}
						else if (distanceFromTarget <= 2 && distanceFromTarget >= -2)
						{
							// Within ±2 the magnitude is stored, so a nearer miss on either side
							// counts as tighter.
							if (distanceFromTarget < 0) //e.g. -1.7 -- convert to 1.7
								distanceFromTarget *= -1;
							
							if (!splashSet[2])
							{
								distance[2] = distanceFromTarget;
								elevation[2] = gunsourceShootingWith.shotHistory[history].x;
								splashSet[2] = true;
							}
							else
							{
								//check if its the tightest range to the target
								if (distanceFromTarget < distance[2])
								{
									distance[2] = distanceFromTarget;
									elevation[2] = gunsourceShootingWith.shotHistory[history].x;
									splashSet[2] = true;
								}
							}
						}
						else if (distanceFromTarget < -4)
						{
							if (!splashSet[0])
							{
								distance[0] = distanceFromTarget;
								elevation[0] = gunsourceShootingWith.shotHistory[history].x;
								splashSet[0] = true;
							}
							else
							{
								//check if its the tightest range to the target
								if (distanceFromTarget < distance[0])
								{
									distance[0] = distanceFromTarget;
									elevation[0] = gunsourceShootingWith.shotHistory[history].x;
									splashSet[0] = true;
								}
							}
						}
						else if (distanceFromTarget < -2)
						{
                            
							if (!splashSet[1])
							{
								distance[1] = distanceFromTarget;
								elevation[1] = gunsourceShootingWith.shotHistory[history].x;
								splashSet[1] = true;
							}
							else
							{
								//check if its the tightest range to the target
								if (distanceFromTarget < distance[1])
								{
									distance[1] = distanceFromTarget;
									elevation[1] = gunsourceShootingWith.shotHistory[history].x;
									splashSet[1] = true;
								}
							}
						}
					}
				}
				
                //reset labels
				int index = 0;
                
				//fixes up situation where both -2 and -4 displayed for first shot due to both conditions being met
				//same for +2 and +4
				if (splashSet[0] && splashSet[1])
					splashSet[0] = false;
				if (splashSet[4] && splashSet[3])
					splashSet[4] = false;
				
				// index follows the band number, so each readout label and highlight maps to one
				// fixed band. shotHistoryData ends up holding the last band that was set.
				foreach (bool set in splashSet)
				{
					if (set)
					{
						splashReadout[index].gameObject.SetActive(true);
                        
						shotHistoryHighlights[index].SetActive(true);
						
						splashReadout[index].Text = string.Format("{0:0.0}",elevation[index]);
						
						//set shotHistoryData
						activeVessel.shotHistoryData.x = distance[index];
						activeVessel.shotHistoryData.y = index;
					}
					index++;
				}
			}
		}
	}

	//----------------------------------------------------------------------------------------------------------------------

	/*
	 *Have the camera follow the selected IJN vessel for closer screenshots
	 * 
	 */
	public void FollowIJN()
	{   
		switch(followIJNButton.StateNum)
		{
		case 0: //free look
			GameDataManager.followIJN = true;
			GameDataManager.followIJNAutoRotate = true;
            if (ManualCameraZoom.followingAircraft)
                ManualCameraZoom.distance = ManualCameraZoom.minAircraftDistance;
			
			break;
		case 1://Lock
			GameDataManager.followIJN = false;
            GameDataManager.followIJNAutoRotate = false;

			//if we were following an aircraft, drop them down
			if (ManualCameraZoom.followingAircraft)
			{
				Transform objecttofollow = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform;
				ManualCameraZoom.distance = GameDataManager.lastcamerazoom;
				ManualCameraZoom.followingAircraft = false;
				skyobjectcenterer.ForceSkyboxPosition(objecttofollow);
			}
			break;
		case 2: //auto
			GameDataManager.followIJN = false;
           GameDataManager.followIJNAutoRotate = false;

			//if we were following an aircraft, drop them down
			if (ManualCameraZoom.followingAircraft)
			{
				Transform objecttofollow = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform;
				ManualCameraZoom.distance = GameDataManager.lastcamerazoom;
				ManualCameraZoom.followingAircraft = false;
				skyobjectcenterer.ForceSkyboxPosition(objecttofollow);
			}
			break;
		}
	}
	//----------------------------------------------------------------------------------------------------------------------

	/*
	 *Instantly end the turn
	 * 
	 */
	private void CancelTurn()
	{
		// A takenaction value of 2 blocks ending the turn. Action 23 is what DoAction takes as the
		// end of the turn.
		if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].takenaction != 2)
		{
			GameDataManager.CurrentAction = 23;
			DoAction();
		}
	}

	//----------------------------------------------------------------------------------------------------------------------

	private void CancelProjectile()
	{
        autoNextTimer = 1;
        submerged_marker.SetActive(false);
		if (GameDataManager.currentProjectileType != 0)
		{
			Aircraft currentaircraft = GameDataManager.currentProjectile.GetComponent<Aircraft>();
			//close the longsteam button up
			if (currentaircraft.whichNavy == GameDataManager.playerNavy)
				currentaircraft.timerLong = 0;
			
			BombRelease.StartTransition("Dismiss Back");

			//add the bomb back into their air strikes inventory
			if (!currentaircraft.bombsAway && !currentaircraft.goingDown && !currentaircraft.forcedrop)
			{
				// Action 13 returns the strike to the carrier's current strike slot. Any other
				// action returns it to the land-based pool of the player's navy.
				if (GameDataManager.CurrentAction == 13) //CV
				{
					GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].airwingsource.airStrikesAvailable[GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].airwingsource.currentStrike] += 1;
				}
				else
				{	
					if (GameDataManager.playerNavy == 0) //allies
					{
						aircraftmanager.alliesAirStrikes += 1;
						// A count of exactly 1 means the pool was just refilled from empty, so the
						// switch is turned back on.
						if (aircraftmanager.alliesAirStrikes == 1) //just switched, so take the flashing switch off
							SetLandBasedStrikes(true);
					}
					else
					{
						aircraftmanager.axisAirStrikes+=1;
						if (aircraftmanager.axisAirStrikes == 1) //just switched, so take the flashing switch off
							SetLandBasedStrikes(true);
					}
				}
			}
		}
	}

	//----------------------------------------------------------------------------------------------------------------------

	/*
	 *Scuttle
	 * 
	 */
	private void ScuttleIndividualShip()
	{
		Vessel playervessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		playervessel.shipData.scuttled = true;
		
		//sink the ship
		playervessel.bouyancyCompartments[4].SinkShip(playervessel,false);
		QuitLevelNo();
		DoAction();
	}

	//----------------------------------------------------------------------------------------------------------------------

	/*
	 * scuttle all remaining player ships and end the level
	 */
	public void ScuttleShip()
	{
		for (int i = 0; i < GameDataManager.playervesselsonlevel.Length; i++)
		{
			Vessel playervessel = GameDataManager.playervesselsonlevel[i];
			
			// Only ships still afloat and engaged are scuttled. MS ships are not excluded here,
			// unlike the playerShip check in QuitLevel.
			if 
				(
					!playervessel.isSinking && 
					!playervessel.isCapsizing && 
					!playervessel.shipData.disengaged
				)
			{
				playervessel.shipData.scuttled = true;
				
				//sink the ship
				playervessel.bouyancyCompartments[4].SinkShip(playervessel,false);
			}
		}
		EndLevel();
	}

	//----------------------------------------------------------------------------------------------------------------------

	/*
	 * set bearing level to the ui height
	 * 
	 */
	public void SetBearingLevelHeight()
	{
		float attackHeightConst=1000; //height at which ship fires guns
		
		Vector3 currentPosition = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position;
		bearinglabels[0].transform.position = new Vector3(currentPosition.x,attackHeightConst,currentPosition.z);
		bearinglabels[2].transform.position = new Vector3(bearinglabels[2].transform.position.x,attackHeightConst,bearinglabels[2].transform.position.z);
	}

	//----------------------------------------------------------------------------------------------------------------------

	/*
	 * drop bomb
	 * releases the ordnance of the current air strike aircraft
	 * 
	 */
	private void DropBomb()
	{
		//update the aircraft at the last position it was at to release the bomb
		aircraftmanager.currentAirStrikeAircraft.DropOrdnance();
	}

	//----------------------------------------------------------------------------------------------------------------------

	/*
	* Fade out the complete action button and fire control, reset stuff
	*/
	public void BringInCompleteButton()
	{
        if (ManualCameraZoom.binoculars)
            ZoomView();
        
		//this is for the turn history feature and the auto hold button
		if (autoHold)
		{
			
			completeActionText.Text = "Next";

            //check to see if this is the last turn of the mission
            if (GameDataManager.turnNumber < 0)
            {
                completeActionText.Text = "DONE";
                EnemyActionDisplay.gameObject.SetActive(false);
                EnemyActionDisplay.StartTransition("Dismiss Back");
            }

            GameDataManager.freeLookMode = 2;
			CompleteActionButton.StartTransition("Bring In Forward");
		}
		else
		{
			// Without auto hold, play moves on by itself after autoNextTimer seconds, which
			// CancelProjectile sets to 1.
			if(completeActionText.Text != "DONE")
				StartCoroutine(AutoNext(autoNextTimer));
			else
			{
				GameDataManager.freeLookMode = 2;
				CompleteActionButton.StartTransition("Bring In Forward");
				
				// A HUD y position above 44 marks it as still brought in, so the dismiss runs only
				// once.
				if (HUD.transform.localPosition.y > 44f)//only dismiss HUD once, not repeatedly
				{
					HUD.StartTransition("Dismiss Back"); //then send the full HUD to the back of render que
					SetBearingTape(false);
					//turn off the slider HUD
					tapeTorpRangeSlider.SetActive(false);
					tapeBearingSlider.SetActive(false);
				}
			}
		}
	}
	
	//----------------------------------------------------------------------------------------------------------------------

	System.Collections.IEnumerator AutoNext(float time)
	{
		yield return new WaitForSeconds(time);
		CompleteAction();
	}

	//----------------------------------------------------------------------------------------------------------------------

	/*
	 * get the bonus xp for a ship based on how much xp has been gained
	 */
	public float GetShipXPBonus(int shipID, float xpamount)
	{
		float xpbonus = 0;
		float currentXP=10000;
		
		// The bonus rises by 0.2 for every 20000 xp, from 20000 up to 100000, and is capped at 1.
		// For example, 65000 xp gives 0.6. shipID is unused.
		if(xpamount >= currentXP * 10)
			xpbonus = 1f;
		else
		if(xpamount >= currentXP * 8)
			xpbonus = .8f;
		else
		if(xpamount >= currentXP * 6)
			xpbonus = .6f;
		else
		if(xpamount >= currentXP * 4)
			xpbonus = .4f;
		else
		if(xpamount >= currentXP * 2)
			xpbonus = .2f;
		
		return xpbonus;
	}

	//----------------------------------------------------------------------------------------------------------------------

	/*
	 * get the current progress of the xp bar based on current xp
	 */
	public float GetShipXPProgress(int shipID, float xpamount, float tier)
	{
		float xpbonus = 0;
		float currentXP=10000;
		// Tier is given as a fraction and scaled here, so 0.4 becomes 4, which covers the band
		// from 40000 to 60000. A playerXP of 50000 then gives a progress of 0.5.
		tier=tier*10;
		
		//return max bonus if these conditiond are satisfied
		if(tier == 10)
		{
			xpbonus=1;
		}
		else
		{
			float minXPAmount = tier * currentXP;
			float maxXPAmount = (tier+2) * currentXP;
			
			// This reads playerXP[shipID] and ignores the xpamount argument. The result is not
			// clamped, so values outside the band fall outside 0 to 1.
			xpbonus=(dynamiccampaign.playerXP[shipID]-minXPAmount)/(maxXPAmount-minXPAmount);
		}	
		return xpbonus;
	}
	//----------------------------------------------------------------------------------------------------------------------

	/*
	 * Checkes if the Ship was a merchant based on index
	 * 
	 */
	public bool IsMerchant(int shipindex)
	{
		if (shipindex == 14|| 
			shipindex == 15||
			shipindex == 26
		    )
			return true;
		else
			return false;
	}

	//----------------------------------------------------------------------------------------------------------------------

	/*
	 * Checkes if the Ship was a carrier based on index
	 * 
	 */
	public bool IsCarrier(int shipindex)
	{
		if (shipindex == 3 ||//escort carrier
			shipindex == 6 ||//midway
			shipindex == 9 ||//merch class: aviso
		    shipindex == 13  //Zuiho
		    )
			return true;
		else
			return false;
	}

	//----------------------------------------------------------------------------------------------------------------------

	/*
	 *Determines whether or not the index is an escortCarrier
	 * 
	 */
	private bool IsEscortCarrier(int shipindex)
	{
		if (shipindex == 3 ||//escort carrier
			shipindex == 9) //merch class: aviso
			return true;
		else
			return false;
	}
	//----------------------------------------------------------------------------------------------------------------------

	/*
	 * Determines whether or not the index is an aircraft carrier
	 * 
	 */
	private bool IsAircraftCarrier(int shipindex)
	{
		if (shipindex == 6
		    || shipindex == 13)
			return true;
		else
			return false;
	}
	
	//----------------------------------------------------------------------------------------------------------------------

	/*
	 *Determines whether or not the index is a submarine
	 * 
	 */
	private bool IsSubmarine(int shipindex)
	{
		if (shipindex == 0)
			return true;
		else
			return false;
		
	}
	
	//----------------------------------------------------------------------------------------------------------------------

	/*
	 *Determines whether or not the index is an escort
	 * 
	 */
	private bool IsEscort(int shipindex)
	{
		if (shipindex == 1 || 
			shipindex == 7 ||
			shipindex == 8
		    )
			return true;
		else
			return false;
		
	}

	//----------------------------------------------------------------------------------------------------------------------
	public bool IsIsland(int shipindex)
	{
		// Indices 16 to 25 are islands. 26 is excluded and counts as a merchant.
		if (shipindex > 15 && shipindex < 26)
			return true;
		else
			return false;
	}
	//----------------------------------------------------------------------------------------------------------------------

	/*
	 * Checks to see if the ship has torpedoes based on index
	 */ 
	private bool HasTorpedoes(int shipindex)
	{
		if (shipindex == 0 || 
			shipindex == 1 || 
			shipindex == 7 ||
			shipindex == 8	||
		    shipindex == 10)
			return true;
		else
			return false;
	}

	//----------------------------------------------------------------------------------------------------------------------
	
	/*
	 * Checks to see if the ship has guns based on index
	 */ 
	private bool HasGuns(int shipindex)
	{
		if (shipindex == 14 || 
			shipindex == 15 ||
			shipindex == 26 ||
		    shipindex == 9    //aviso
		    )
			return false;
		else
			return true;
	}
	

	//----------------------------------------------------------------------------------------------------------------------

	/*
	 * get the ship size to work out repair kit costs
	 */ 
	private string ShipSize(int shipindex)
	{
		// Any index not listed, including 21 to 25, defaults to small.
		string shipsize = "small";
		
		switch(shipindex)
		{
		case 0://submarine
			shipsize = "small"; 
			break;
		case 1://subchaser
			shipsize = "small";
			break;
		case 2://cA
			shipsize = "medium";
			break;
		case 3://escort carr
			shipsize = "medium";
			break;
		case 4://cruiser
			shipsize = "medium";
			break;
		case 5://fuso
			shipsize = "large";
			break;
		case 6://midway
			shipsize = "large";
			break;
		case 7://kaibokan
			shipsize = "small";
			break;
		case 8://cruiser
			shipsize = "medium";
			break;
		case 9://aviso
			shipsize = "medium";
			break;
		case 10://torpboat
			shipsize = "medium";
			break;
		case 11://yamato
			shipsize = "large";
			break;
		case 12://yamato 2
			shipsize = "large";
			break;
		case 13://zuiho
			shipsize = "large";
			break;
		case 14://ferry
			shipsize = "small";
			break;
		case 15://ferry
			shipsize = "small";
			break;
		case 16://island
			shipsize = "small";
			break;
		case 17://island
			shipsize = "small";
			break;
		case 18://island
			shipsize = "small";
			break;
		case 19://island
			shipsize = "small";
			break;
		case 20://island
			shipsize = "small";
			break;

		case 26:
			shipsize = "medium";
			break;
			// Index 26 is medium even though the other non-gun indices 14 and 15 are small.
			default:
			break;
		}
		
		return shipsize;
	}
}
//----------------------------------------------------------------------------------------------------------------------
