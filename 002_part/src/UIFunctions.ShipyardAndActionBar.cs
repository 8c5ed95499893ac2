/*
 * Handles the shipyard's preview-and-purchase flow and the battle HUD's action bar and per-tick
 * upkeep. NewShipyardShip swaps the single preview vessel in enemy slot 0 for the class that
 * DynamicCampaign.currentShipToRender picks from the active navy's render order, then sets up the
 * camera and the buy label. CheckShipDate writes the availability label, and BuyShipConfirm reads
 * that label to block purchases. BuyShipConfirm runs every check before it opens the purchase
 * dialog, and BuyShip then deducts renown and writes the ship into the next free fleet slot.
 * FixedUpdate runs timers, storm lightning, the range and bearing tapes and end-of-turn state,
 * while the NextAction family and GetAction step through actionorder by position, skipping actions
 * the active vessel cannot take.
 */
using UnityEngine;

public partial class UIFunctions : MonoBehaviour
{
    /// <summary>
    /// Rebuilds the preview scene around one ship and reuses enemy slot 0 of GameDataManager for
    /// it, so any code that reads enemyvesselsonlevel[0] afterwards sees the new class.
    /// </summary>
    void NewShipyardShip()
    {
        shipyardError.Text = string.Empty;

        GameDataManager.startRender = true;

        // The old preview object is destroyed before its slot is overwritten; Unity defers Destroy
        // to the end of the frame, so the old and new objects briefly coexist.
        Destroy(GameDataManager.enemyshipsonlevel[0]);
        System.GC.Collect();

        GameObject loadShip; 
        // playerNavy 0 selects the rn render order and ship table; any other value selects the km
        // ones. The same split recurs throughout this class.
        if(GameDataManager.playerNavy == 0)
        {
            // Only the upper bound is wrapped: with a render order of length 12, an index of 12 or
            // more returns to 0, so stepping past the last class cycles back to the first.
            if(DynamicCampaign.currentShipToRender > database.rnRenderOrder.Length - 1)
            {
                DynamicCampaign.currentShipToRender = 0;
            }
            levelloadmanager.enemy0OnLevel[0] = database.rnRenderOrder[DynamicCampaign.currentShipToRender]; 
            GameDataManager.ActiveShip = levelloadmanager.enemy0OnLevel[0];

            // The prefab is loaded from the Resources "ships/" folder by the class name stored in
            // the database entry.
            loadShip = (GameObject)Resources.Load("ships/" + database.rnDatabaseShipData[levelloadmanager.enemy0OnLevel[levelID]].name);
        }
        else
        {
            if (DynamicCampaign.currentShipToRender > database.kmRenderOrder.Length - 1)
            {
                DynamicCampaign.currentShipToRender = 0;
            }
            levelloadmanager.enemy0OnLevel[0] = database.kmRenderOrder[DynamicCampaign.currentShipToRender]; 
            GameDataManager.ActiveShip = levelloadmanager.enemy0OnLevel[0];

            loadShip = (GameObject)Resources.Load("ships/" + database.kmDatabaseShipData[levelloadmanager.enemy0OnLevel[levelID]].name);
        }

        // The ship is spawned at a fixed point 1000 units up with no rotation, and the pan camera
        // set up below frames it there.
        GameObject newshipobj = Instantiate(loadShip, new Vector3(1f, 1000f, 2f), Quaternion.identity)as GameObject;
        GameDataManager.enemyshipsonlevel[0] = newshipobj;

        GameDataManager.enemyvesselsonlevel[0] = newshipobj.GetComponent<Vessel>();

        // Builds a class instance from the spawned vessel's own shipData, navy and class, so the
        // later cost and info lookups use that vessel's classID.
        database.InitialiseClassInstance(GameDataManager.enemyvesselsonlevel[0].shipData, GameDataManager.enemyvesselsonlevel[0].whichNavy,
                                        GameDataManager.enemyvesselsonlevel[0].shipData.shipclass, 0);

        levelloadmanager.SetupPanCamera();

        // The orbit angle and height are random on each load; distance grows with hull length, so
        // a length of 200 gives 200/100 + 2 = 4.
        ManualCameraZoom.x = Random.Range(0f, 360f);
        ManualCameraZoom.y = Random.Range(2f, 25f);
        ManualCameraZoom.distance = (GameDataManager.enemyvesselsonlevel[0].shipData.length / 100f) + 2f;
        skyobjectcenterer.ForceSkyboxPosition(levelloadmanager.panCam);

        levelloadmanager.waveclockx.Start();
        levelloadmanager.waveclocky.Start();

        // Sets one enemy ship and zero player ships so that the turn logic treats the scene as a
        // lone preview.
        GameDataManager.enemyNumberofShips = 1;
        GameDataManager.playerNumberofShips = 0;

        damagereport.SetActive(false);
        shipyardRightPanel.SetActive(true);

        // Cost comes from the navy table by the spawned ship's classID; in campaign mode a cost of
        // 0 leaves the buy button blank, and BuyShipConfirm also refuses such classes.
        int buycost = 0;
        if(GameDataManager.playerNavy == 0)
        {
            buycost = database.rnDatabaseShipData[GameDataManager.enemyvesselsonlevel[0].shipData.classID].shipCost;
        }
        else
        {
            buycost = database.kmDatabaseShipData[GameDataManager.enemyvesselsonlevel[0].shipData.classID].shipCost;
        }

        if(!GameDataManager.missionMode)
        {
            if (buycost != 0)
            {
                // "{0:#,0}" inserts group separators, so 12500 shows as "12,500" in a culture that
                // uses commas.
                shipBuyButton.Text = "Buy Ship " + string.Format("{0:#,0}", buycost) + " Renown";
            }
            else
            {
                shipBuyButton.Text = string.Empty;
            }
        }
        else
        {
            shipBuyButton.Text = "Add Ship";
        }


        PopulateShipInfoData(GameDataManager.enemyvesselsonlevel[0].shipData);
        

    }

    /// <summary>
    /// Sets the "Available:" label only when the class's availability turn is later than the
    /// current campaign turn; it never clears the label, and BuyShipConfirm treats any non-empty
    /// label as "not ready".
    /// </summary>
    public void CheckShipDate()
    {
        // Mission and chain modes skip the date rule entirely.
        if(GameDataManager.missionMode ||GameDataManager.chainMode )
        {
            return;
        }

        if(GameDataManager.playerNavy == 0)
        {
            int dummy = database.rnRenderOrder[DynamicCampaign.currentShipToRender];
            // The render order maps the shown index to a class ID, which then indexes the
            // availability table; currentShipToRender is not wrapped here.
            if(database.rnClassAvailability[dummy] > dynamiccampaign.campaignTurn)
            {
                dynamiccampaign.availableDate.Text = "Available: " + dynamiccampaign.DateCalculator(database.rnClassAvailability[dummy]);
            }
        }
        else
        {
            int dummy = database.kmRenderOrder[DynamicCampaign.currentShipToRender];
            if(database.kmClassAvailability[dummy] > dynamiccampaign.campaignTurn)
            {
                dynamiccampaign.availableDate.Text = "Available: " + dynamiccampaign.DateCalculator(database.kmClassAvailability[dummy]);
            }
        }
    }


	/// <summary>
	/// Closes the info overlay through DismissInfo and hides the Pacific map.
	/// </summary>
	void DismissScreen() 
	{
        DismissInfo();
        pacificmap.SetActive(false);
	}

    /// <summary>
    /// Prepares the shipyard panels for whatever ship currently sits in enemy slot 0, so a preview
    /// ship must already be loaded.
    /// </summary>
    public void ShipyardInit()
    {
        renownDisplay2.Text = "Renown " + string.Format("{0:#,0}", dynamiccampaign.currentRenown);
        upgradeIndex = 0;
        // upgradeIndex starts at 0 and starts at 3 only for ActiveShip 9.
        if (GameDataManager.ActiveShip == 9)
        {
            upgradeIndex = 3;
        }
        ShipPanelInit(GameDataManager.enemyvesselsonlevel[0].shipData);
        pacificmap.SetActive(false);
        MainCamera.GetComponent<Camera>().enabled = true;

        // Hides every bearing label so that none show over the shipyard view.
        foreach (GameObject item in bearinglabels)
        {
            item.SetActive(false);
        }
    }

    /// <summary>
    /// Validates a purchase and opens the confirm dialog; each failure writes shipyardError, shows
    /// the error box, hides the fleet manager and returns.
    /// </summary>
    void BuyShipConfirm()
    {
        // Mission mode bypasses every check: it adds the ship and leaves the shipyard at once.
        if(GameDataManager.missionMode)
        {
            missionmanager.AddShip();
            missionmanager.LeaveMissionShipyard();
            return;
        }

        // Mission mode has already returned, so this test reduces to "not chain mode", and the
        // else branch below handles chain mode.
        if(!GameDataManager.missionMode && !GameDataManager.chainMode)
        {
            int dummyCount = dynamiccampaign.GetNumberInGroup(dynamiccampaign.playerShipClasses);
            // The campaign fleet cap is 30, or 20 when optionsSettings[13] is set; a fleet at
            // exactly the cap is already full.
            int maxShips = 30;
            if(gamedatamanager.optionsSettings[13])
            {
                maxShips = 20;
            }
            if (dummyCount >= maxShips)
            {
                shipyardError.Text = "Fleet Full";
                dynamiccampaign.dialogueErrorBox.SetActive(true);
                dynamiccampaign.fleetManager.SetActive(false);
                return;
            }
        }
        else
        {
            // Chain mode uses a fixed cap of 10 ships.
            int dummyCount = dynamiccampaign.GetNumberInGroup(dynamiccampaign.playerShipClasses);
            if (dummyCount >= 10)
            {
                shipyardError.Text = "Fleet Full";
                dynamiccampaign.dialogueErrorBox.SetActive(true);
                dynamiccampaign.fleetManager.SetActive(false);
                return;
            }
        }

        int renown = dynamiccampaign.currentRenown;
        int renownRemain = 0;
        int cost = 0;
        
        if(GameDataManager.playerNavy == 0)
        {
            cost = database.rnDatabaseShipData[GameDataManager.enemyvesselsonlevel[0].shipData.classID].shipCost;
        }
        else
        {
            cost = database.kmDatabaseShipData[GameDataManager.enemyvesselsonlevel[0].shipData.classID].shipCost;
        }

        // A free class (cost 0) returns without any message, which matches the blank buy label
        // NewShipyardShip shows for it.
        if(cost == 0)
        {
            return;
        }

        ShipData dummy = GameDataManager.enemyvesselsonlevel[0].shipData;

        // Relies on CheckShipDate having filled availableDate, and shows its text as part of the
        // error.
        if(dynamiccampaign.availableDate.Text != string.Empty)
        {
            shipyardError.Text = "Ship Class not ready for action.\n" +  dynamiccampaign.availableDate.Text;
            dynamiccampaign.dialogueErrorBox.SetActive(true);
            dynamiccampaign.fleetManager.SetActive(false);
            return;
        }

        // The instance index is currentShipInstance + 50 * nextFifty, so instance 3 on page 2
        // reads entry 103; any non-zero status counts as already owned or lost.
        if(classInstanceStatus[dynamiccampaign.currentShipInstance + (50 * dynamiccampaign.nextFifty)] != 0)
        {
            if(GameDataManager.chainMode)
            {
                shipyardError.Text = "Ship already in Fleet";
            }
            else
            {
                shipyardError.Text = "Ship already in Fleet or Sunk";
            }
            dynamiccampaign.dialogueErrorBox.SetActive(true);
            dynamiccampaign.fleetManager.SetActive(false);  
            return;
        } 

        // Cost equal to the current renown is allowed; only a strictly higher cost is refused.
        if(cost > renown)
        {
            shipyardError.Text = "Insufficient Renown";
            
            dynamiccampaign.dialogueErrorBox.SetActive(true);
            dynamiccampaign.fleetManager.SetActive(false);
            return;
        }

        // Chain mode and campaign mode open the same dialog text; the chain branch simply returns
        // early.
        if(GameDataManager.chainMode)
        {
            dynamiccampaign.buyShipDialogue.SetActive(true);
            dynamiccampaign.fleetManager.SetActive(false);
            buyShipConfirm.Text = "Purchase " + dummy.shipDesignation + " " + shipname.Text;
            buyShipConfirm.Text += "\nfor " + string.Format("{0:#,0}", cost) + " Renown?";
            return;
        }

        dynamiccampaign.buyShipDialogue.SetActive(true);
            dynamiccampaign.fleetManager.SetActive(false);
        
        buyShipConfirm.Text = "Purchase " + dummy.shipDesignation + " " + shipname.Text;
        buyShipConfirm.Text += "\nfor " + string.Format("{0:#,0}", cost) + " Renown?";

    }

    /// <summary>
    /// Commits the purchase after confirmation and does not re-check the renown, availability or
    /// instance status that BuyShipConfirm tested.
    /// </summary>
    void BuyShip()
    {
        // This guard compares against the slot array's length, not the 30, 20 or 10 caps in
        // BuyShipConfirm.
        if(dynamiccampaign.GetNumberInGroup(dynamiccampaign.playerShipClasses) >= dynamiccampaign.playerShipClasses.Length)
        {
            shipyardError.Text = "Fleet full";
            dynamiccampaign.buyShipDialogue.SetActive(false);
            dynamiccampaign.dialogueErrorBox.SetActive(true);
            return;
        }

        int renown = dynamiccampaign.currentRenown;
        int renownRemain = 0;
        int cost = 0;
        if(GameDataManager.playerNavy == 0)
        {
            cost = database.rnDatabaseShipData[GameDataManager.enemyvesselsonlevel[0].shipData.classID].shipCost;
        }
        else
        {
            cost = database.kmDatabaseShipData[GameDataManager.enemyvesselsonlevel[0].shipData.classID].shipCost;
        }
        

        // Renown is deducted before either branch, including campaign purchases where
        // assignToFleet is false and no slot gets filled.
        dynamiccampaign.currentRenown -= cost;
        gamedatamanager.CurrentCost = 0;

        // Chain mode records only class, instance and zero XP, then leaves the shipyard, rebuilds
        // the ship lists and saves the chain.
        if(GameDataManager.chainMode)
        {
            missionmanager.chainRenownText.Text = "Renown " + string.Format("{0:#,0}", dynamiccampaign.currentRenown);
            // The new slot's instance uses the same currentShipInstance + 50 * nextFifty formula
            // that BuyShipConfirm checked.
            int emptySlot = dynamiccampaign.GetNextFreeFleetSlot(true);
            dynamiccampaign.playerShipClasses[emptySlot] = GameDataManager.ActiveShip;
            dynamiccampaign.playerShipInstances[emptySlot] = dynamiccampaign.currentShipInstance + (50 * dynamiccampaign.nextFifty);
            dynamiccampaign.playerXP[emptySlot] = 0f;

            missionmanager.LeaveMissionShipyard();
            dynamiccampaign.buyShipDialogue.SetActive(false);
            dynamiccampaign.GenerateShipIndexOrder(GameDataManager.playerNavy);
            if(GameDataManager.playerNavy == 0)
            {
                missionmanager.PopulateCombatChainRNShips();
            }
            else
            {
                missionmanager.PopulateCombatChainKMShips();
            }
            database.dynamiccampaigndata.SaveChain();

            return;
        }

        renownDisplay2.Text = "Renown " + string.Format("{0:#,0}", dynamiccampaign.currentRenown);
        // In the campaign the slot is filled only when assignToFleet is set; all other per-slot
        // arrays are reset for the new ship at that index.
        if(dynamiccampaign.assignToFleet)
        {
            int emptySlot = dynamiccampaign.GetNextFreeFleetSlot(true);
            dynamiccampaign.playerShipClasses[emptySlot] = GameDataManager.ActiveShip;
            dynamiccampaign.playerShipInstances[emptySlot] = dynamiccampaign.currentShipInstance + (50 * dynamiccampaign.nextFifty);
            
            dynamiccampaign.playerXP[emptySlot] = 0f;

            dynamiccampaign.playerShipLocations[emptySlot] = dynamiccampaign.currentZone;
            // Repair time is stored as the negative of the current campaign turn.
            dynamiccampaign.playerShipRepairTime[emptySlot] = -dynamiccampaign.campaignTurn;
            dynamiccampaign.playerShipStatus[emptySlot] = 0;
            dynamiccampaign.playerDamageStatus[emptySlot] = string.Empty;
            // Each entry of the damage array returned for this slot is set to 0.
            int[] dummyarray = database.GetRosterShipDamage(emptySlot, "player");
            for(int i = 0; i < dummyarray.Length; i ++)
            {
                dummyarray[i] = 0;
            }
            if(GameDataManager.playerNavy == 0)
            {
                dynamiccampaign.playerPrimaryAmmo[emptySlot] = database.rnDatabaseShipData[GameDataManager.ActiveShip].primaryAmmo;
                dynamiccampaign.playerSecondaryAmmo[emptySlot] = database.rnDatabaseShipData[GameDataManager.ActiveShip].secondaryAmmo;
                dynamiccampaign.playerTorpedoAmmo[emptySlot] = database.rnDatabaseShipData[GameDataManager.ActiveShip].torpedoAmmo;
            }
            else
            {
                dynamiccampaign.playerPrimaryAmmo[emptySlot] = database.kmDatabaseShipData[GameDataManager.ActiveShip].primaryAmmo;
                dynamiccampaign.playerSecondaryAmmo[emptySlot] = database.kmDatabaseShipData[GameDataManager.ActiveShip].secondaryAmmo;
                dynamiccampaign.playerTorpedoAmmo[emptySlot] = database.kmDatabaseShipData[GameDataManager.ActiveShip].torpedoAmmo;
            }
        }
        
        // Refreshes fleet data, swaps the dialog back for the fleet manager and regenerates index
        // order and class instances, whether or not a slot was filled.
        dynamiccampaign.SetFleetManagerData();
        dynamiccampaign.buyShipDialogue.SetActive(false);
        dynamiccampaign.fleetManager.SetActive(true);
        dynamiccampaign.GenerateShipIndexOrder(GameDataManager.playerNavy);
        dynamiccampaign.PopulateShipClassInstances();

    }

    private void InfoDelegate(IUIObject control)
    {
        UIButton item = (UIButton)control;
        int shipID = (int)item.Data;
    }

    public void ManualGetShipStats()
    {
        HudDisplayed(false);
        dynamiccampaign.fleetManager.SetActive(true);
        damagereport.SetActive(true);
        shipyardRightPanel.SetActive(false);
        
        dynamiccampaign.fleetManager.transform.localPosition = new Vector3(4.9f, -1572.1f, -150f);

        

    }

    public void DismissInfo()
    {
        dynamiccampaign.fleetManager.SetActive(false);
        HudDisplayed(true);

        cancelprojectilebutton.SetActive(false);
        cancelTurnButton.SetActive(false);
        levelloadmanager.windmeterobject.Start();
    }

    /// <summary>
    /// A press that leaves the toggle in state 4 or 2 is reverted to 3 or 0 and ends there.
    /// </summary>
    private void BuyDelegate(IUIObject control)
    {
        UIStateToggleBtn item = (UIStateToggleBtn)control;
        if (item.StateNum == 4)
        {
            item.SetToggleState(3);
            return;
        }
        else if (item.StateNum == 2)
        {
            item.SetToggleState(0);
            return;
        }
        int shipID = (int)item.Data;

    }

    /// <summary>
    /// Runs once per physics tick and does nothing while the HUD is inactive, so the timers, tapes
    /// and turn checks all pause with it.
    /// </summary>
    void FixedUpdate()
    {
        if(!GameDataManager.HUDActive)
        {
            return;
        }
        // Cooldowns count down by the fixed step and can end slightly below zero; their users only
        // test "> 0".
        if(GameDataManager.globalcooldown > 0f)
        {
            GameDataManager.globalcooldown -= Time.fixedDeltaTime;
        }

        if(torpCameraTimer > 0f)
        {
            torpCameraTimer -= Time.fixedDeltaTime;
        }

        // In storms, time accumulates until it passes a random threshold between 0.5 and 120
        // seconds, then one strike spawns and both values reset.
        if(LevelLoadManager.isStorm)
        {
            lightningcount += Time.fixedDeltaTime;
            if(lightningcount > lightningtimer)
            {
                Vector3 dummypos = new Vector3(ManualCameraZoom.maincameratransform.position.x, 1020f,
                                                ManualCameraZoom.maincameratransform.position.z);
                // The integer Random.Range excludes its maximum, so only lightningObjects[0] or
                // [1] is ever chosen.
                GameObject obj = ObjectPoolManager.CreatePooled(lightningObjects[Random.Range(0, 2)], dummypos, Quaternion.identity);
                // The strike appears above the camera at height 1020, turned to a random yaw and
                // pushed 300 units along that heading, so it lands on a ring around the viewer.
                obj.transform.eulerAngles = new Vector3(0f, Random.Range(0f, 360f), 0f);
                obj.transform.Translate(0f, 0f, 300f);

                lightningcount = 0f;
                lightningtimer = Random.Range(0.5f, 120f);
            }
        }

        if(GameDataManager.PlayersTurn && GameDataManager.CurrentAction < 10)
        {
            // Tapes move only on the player's turn when CurrentAction is below 10.
            if(grabBox.IsDragging)
            {
                // Dragging offsets the tape from the value saved when the drag began (rangeY) by
                // the box's local y divided by factor, clamped to the range -0.151 to 0.708.
                float dummy = rangeY + (grabBox.transform.localPosition.y / factor);
                if(dummy < -0.151f)
                {
                    dummy = -0.151f;
                }
                else if(dummy > 0.708f)
                {
                    dummy = 0.708f;
                }
                tapeRange.SetTextureOffset("_MainTex", new Vector2(0f, dummy));
                SolutionUpdate();
            }
            else
            {
                // While not dragging, the current offset is saved so the next drag starts from it
                // instead of jumping.
                rangeY = tapeRange.GetTextureOffset("_MainTex").y;
            }

            if(grabBox2.IsDragging)
            {
                // The bearing offset wraps within ±0.2346 rather than clamping: -0.25 becomes
                // 0.2346 - 0.0154 = 0.2192. Only one wrap is applied.
                float dummy = bearingX + (grabBox2.transform.localPosition.y / factorx);
                if(dummy < -0.2346f)
                {
                    dummy = 0.2346f - (-0.2346f - dummy);
                }
                else if(dummy > 0.2346f)
                {
                    dummy = -0.2346f + (dummy - 0.2346f);
                }
                tapeBearingSolution.SetTextureOffset("_MainTex", new Vector2(0f, dummy));
                SolutionUpdate();
            }
            else
            {
                bearingX = tapeBearingSolution.GetTextureOffset("_MainTex").y;
            }
        }

        // The camera yaw relative to the active player ship is normalised to within ±180: 350 - 10
        // = 340 becomes -20.
        float dummyturn = MainCamera.transform.eulerAngles.y -
            GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.eulerAngles.y;

        if(dummyturn > 180f)
        {
            dummyturn = -360f + dummyturn;
        }
        else if(dummyturn < -180f)
        {
            dummyturn = 360f + dummyturn;
        }

        // Scroll is -turn * 0.0013, so -20 degrees gives an offset of 0.026.
        tapeBearing.SetTextureOffset("_MainTex", new Vector2(0f, -dummyturn * 0.0013f));

        // When the complete button has slid into view and the HUD is still up, the HUD is
        // dismissed and its tapes and sliders are hidden.
        if(CompleteActionButton.transform.localPosition.y > -200f)
        {
            if(HUD.transform.localPosition.y > 42f)
            {
                HUD.StartTransition("Dismiss Back");
                SetBearingTape(false);
                tapeTorpRangeSlider.SetActive(false);
                tapeBearingSlider.SetActive(false);
            }
        }

        // A queued player message is shown once and then consumed.
        if (GameDataManager.playermessage != string.Empty)
        {
            SetMessageText(GameDataManager.playermessage);
            GameDataManager.playermessage = string.Empty;

        }

        // Once the sunk count equals the player's ship count, the end state -5 is set, unless end
        // handling has already run (-6).
        if(GameDataManager.playersunk == GameDataManager.playerNumberofShips && GameDataManager.turnNumber != -6)
        {
            GameDataManager.turnNumber = -5;
        }

        // State -5 ends the player's turn exactly once: it moves to -6, leaves binocular zoom and
        // returns before the action handling below.
        if (GameDataManager.turnNumber == -5)
        {
            completeActionText.Text = "DONE";
            EnemyActionDisplay.gameObject.SetActive(false);
            GameDataManager.PlayersTurn = false;
            GameDataManager.turnNumber = -6;
            if (ManualCameraZoom.binoculars)
            {
                ZoomView();
            }
            return;
        }

        // CurrentAction -1 with ActionDone means no action was selected; the complete button
        // appears only when allMove is in state 1 and compressMove is not 0, otherwise the HUD
        // refreshes.
        if (GameDataManager.ActionDone && GameDataManager.CurrentAction == -1)
        {
            GameDataManager.ActionDone = false;
            if (allMove.StateNum == 1 && compressMove.StateNum != 0)
            {
                cancelprojectilebutton.active = false;
                dismisscompletebutton = true;
                BringInCompleteButton();
                CancelZoom();
            }
            else
            {
                GameDataManager.updateactions = true;
                UpdateHUD();
            }
        } 
        
        if(GameDataManager.ActionDone)
        {
            followIJNButton.Hide(false);

            if (BombRelease.transform.position.y > -90f)
            {
                BombRelease.StartTransition("Dismiss Forward");
            }
            GameDataManager.dropbomb = false;
        }

        // A finished action on the enemy's turn clears the flag and brings in the complete button;
        // camera zoom is cancelled only when following and not underwater.
        if (GameDataManager.ActionDone && GameDataManager.PlayersTurn == false)
        {
            GameDataManager.ActionDone = false;
            cancelprojectilebutton.active = false;
            dismisscompletebutton = true;
            BringInCompleteButton();
            if(GameDataManager.followIJN && !ManualCameraZoom.underwater)
            {
                CancelZoom();
            }
        }
        else if (GameDataManager.ActionDone && GameDataManager.PlayersTurn)
        {
            cancelprojectilebutton.active = false;
            GameDataManager.ActionDone = false;
            dismisscompletebutton = true;
            BringInCompleteButton();

            // On turn -1 the player's turn ends here and ActionDone is set again, so on the next
            // tick the enemy-turn branch above handles it.
            if (GameDataManager.turnNumber == -1)
            {
                completeActionText.Text = "DONE";
                EnemyActionDisplay.gameObject.SetActive(false);
                GameDataManager.ActionDone = true;
                GameDataManager.PlayersTurn = false;
                if (ManualCameraZoom.binoculars)
                {
                    ZoomView();
                }
            }
        }
        
    }

    /// <summary>
    /// Shows text in the shared action message box; ClearMessageText reverses both steps.
    /// </summary>
    public void SetMessageText(string text)
    {
        USNactionTextlocal.Text = text;
        USNactionTextlocalBackground.SetActive(true);
    }

    void ClearMessageText()
    {
        USNactionTextlocal.Text = string.Empty;
        USNactionTextlocalBackground.SetActive(false);
    }

    void FreelookOn()
    {
    }

    /// <summary>
    /// Hides the fleet manager, dismisses the enemy action bar if it was showing during the
    /// player's turn, and retargets the camera.
    /// </summary>
    public void Freelook()
    {
        dynamiccampaign.fleetManager.SetActive(false);

        if (GameDataManager.PlayersTurn && enemyactionbaron)
        {
            EnemyActionDisplay.StartTransition("Dismiss Back");
            enemyactionbaron = false;
        }

        // The camera's target becomes the Pacific map's transform.
        ManualCameraZoom.target = pacificmap.transform;
    }

    public void ActionBarButtonDisplay()
    {
        if(!GameDataManager.HUDActive)
        {
            return;
        }
        int dummy = GameDataManager.CurrentAction;
        int activeShip = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipID;
    }

    /// <summary>
    /// Cycles the move action 0 None, 1 Surface, 2 Dive, 3 Smoke, wrapping after 3.
    /// </summary>
    public void NextMoveAction()
    {
        moveAction++;
        if(moveAction > 3)
        {
            moveAction = 0;
        }

        // Non-submarines jump from any non-zero value straight to Smoke, so they alternate between
        // None and Smoke.
        if(moveAction > 0 && !GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].isSubmarine)
        {
            moveAction = 3;
        }

        // Submarines and merchants cannot Smoke, so 3 falls back to None: a submarine goes 0,1,2,0
        // and a merchant stays at 0.
        if(moveAction == 3)
        {
            if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].isSubmarine ||
                GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.isMerchant)
            {
                moveAction = 0;
            }
        }

        switch(moveAction)
        {
            case 0:
                moveActionButton.Text = "None";
                break;
            case 1:
                moveActionButton.Text = "Surface";
                break;
            case 2:
                moveActionButton.Text = "Dive";
                break;
            case 3:
                moveActionButton.Text = "Smoke";
                break;           
        }

    }

    /// <summary>
    /// Advances to the next action the active vessel can take, searching by position in actionorder
    /// from the current one, then labels it and switches the HUD.
    /// </summary>
    public void NextAction()
    {
        int nextActionMax = 23;
        Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
        int current = GetCurrentAction();
        current++;
        // Stops at the first capable entry before position 23; if none is found, the loop ends
        // with current at 23.
        for(; current < nextActionMax; current ++)
        {
            if(activeVessel.capableactions[actionorder[current]])
            {
                break;
            }
        }
        if(current > 23)
        {
            current = GetLowestAction(activeVessel);
        }

        GameDataManager.CurrentAction = actionorder[current];
        activeVessel.lastActionTaken = GameDataManager.CurrentAction;

        // The first five positions are gun actions and go in bar 0 with the calibre prefix, except
        // for action values 4 and above, which read "Star Shell".
        if(current < 5)
        {
            if(actionorder[current] < 2)
            {
                ActionDisplayBar[0].Text = activeVessel.gunSource.gunCalibre + "\" " + gamedatamanager.ActionNames[GameDataManager.CurrentAction];
            }
            else if(actionorder[current] < 4)
            {
                ActionDisplayBar[0].Text = activeVessel.gunSource.gunCalibre + "\" " + gamedatamanager.ActionNames[GameDataManager.CurrentAction];

            }
            else
            {
                ActionDisplayBar[0].Text = "Star Shell";                
            }
        }
        else if(actionorder[current] < 15)
        {
            // Past position 4, the bar is chosen by action value: below 20 goes to bar 1, below 25
            // to bar 2, and anything else to bar 3.
            ActionDisplayBar[1].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
        }
        else if(actionorder[current] < 20)
        {

            ActionDisplayBar[1].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
        }
        else if(actionorder[current] < 25)
        {
            ActionDisplayBar[2].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
        }
        else
        {
            ActionDisplayBar[3].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
        }

        // SwitchHUD receives the action value, not its position.
        SwitchHUD(actionorder[current]);        
    }

    /// <summary>
    /// Cycles only among gun positions 0 to 4; past the end it wraps to position 0 without checking
    /// whether that action is capable.
    /// </summary>
    void NextActionGuns()
    {
        Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
        int current = GetCurrentAction();
        current++;
        for (; current < 5; current++)
        {
            if (activeVessel.capableactions[actionorder[current]])
            {
                break;
            }
        }
        // The loop stops at 5 only when no capable gun follows the current one.
        if (current == 5)
        {
            current = 0;
        }

        GameDataManager.CurrentAction = actionorder[current];
        activeVessel.lastActionTaken = GameDataManager.CurrentAction;
        
        ActionDisplayBar[0].Text = activeVessel.gunSource.gunCalibre + "\" " + gamedatamanager.ActionNames[GameDataManager.CurrentAction];
        
    }

    /// <summary>
    /// Same cycling over torpedo positions 5 to 10, wrapping to 5.
    /// </summary>
    void NextActionTorpedo()
    {
        Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
        int current = GetCurrentAction();
        current++;
        for (; current < 11; current++)
        {
            if (activeVessel.capableactions[actionorder[current]])
            {
                break;
            }
        }
        if (current == 11)
        {
            current = 5;
        }

        GameDataManager.CurrentAction = actionorder[current];
        // The chosen torpedo action also becomes torpedoType.
        torpedoType = GameDataManager.CurrentAction;
        activeVessel.lastActionTaken = GameDataManager.CurrentAction;
        
        ActionDisplayBar[1].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
    }

    /// <summary>
    /// Cycles air positions up to 14 and wraps to 12 when none follows.
    /// </summary>
    void NextActionAir()
    {
        Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
        int current = GetCurrentAction();
        current++;
        for (; current < 15; current++)
        {
            if (activeVessel.capableactions[actionorder[current]])
            {
                break;
            }
        }
        if (current == 15)
        {
            current = 12;
        }

        GameDataManager.CurrentAction = actionorder[current];
        activeVessel.lastActionTaken = GameDataManager.CurrentAction;
        
        ActionDisplayBar[2].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
    }

    /// <summary>
    /// Cycles special positions up to 22; the wrap goes to 20, or to 17 for submarines.
    /// </summary>
    void NextActionSpecial()
    {
        Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
        int current = GetCurrentAction();
        current++;
        for (; current < 23; current++)
        {
            if (activeVessel.capableactions[actionorder[current]])
            {
                break;
            }
        }
        if (current == 23)
        {
            current = 20;
            if(IsSubmarine(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipID))
            {
                current = 17;
            }
        }

        GameDataManager.CurrentAction = actionorder[current];
        activeVessel.lastActionTaken = GameDataManager.CurrentAction;
        
        ActionDisplayBar[3].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
    }

    /// <summary>
    /// Returns the position of CurrentAction in actionorder, or actionorder's length when it is
    /// absent (for example -1).
    /// </summary>
    int GetCurrentAction()
    {
        int found = 0;

        foreach(int current in actionorder)
        {
            if(current == GameDataManager.CurrentAction)
            {
                break;
            }
            found ++;
        }

        return found;
    }

    /// <summary>
    /// Returns the index of the first true entry in capableactions, or its length when every entry
    /// is false.
    /// </summary>
    int GetLowestAction(Vessel activeVessel)
    {
        int found = 0;

        foreach(bool current in activeVessel.capableactions)
        {
            if(current)
            {
                break;
            }
            found++;
        }
        return found;
    }
 
    /// <summary>
    /// Moves the selection forward when direction is 1 and backward otherwise, then refreshes the
    /// bar and the HUD.
    /// </summary>
    void GetAction(int direction)
    {
        Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
        int current = 0;
        int fifty = 0;

        foreach(int item in actionorder)
        {
            if(item == GameDataManager.CurrentAction)
            {
                break;
            }
            current++;
        }

        // Forward search begins one past the current position and stops at the first capable entry
        // below 23.
        if(direction == 1)
        {
            current++;
            for(; current < 23; current ++)
            {
                if(activeVessel.capableactions[actionorder[current]])
                {
                    break;
                }
            }

            // With nothing ahead, the fallback depends on the vessel: position 0 by default; when
            // submerged, 5 if action 5 is capable, otherwise 20.
            if(current == 23)
            {
                current = 0;
                
                if(activeVessel.submerged)
                {
                    if(activeVessel.capableactions[5])
                    {
                        current = 5;
                    }
                    else
                    {
                        current = 20;
                    }
                }
                // For ActiveShip 9 the later checks override the submerged choice: 12, else 13,
                // else 16 when action 22 is capable, else 21.
                if(GameDataManager.ActiveShip == 9)
                {
                    if(activeVessel.capableactions[12])
                    { 
                        current = 12;
                    }
                    else if(activeVessel.capableactions[13])
                    {
                        current = 13;
                    }
                    else if(activeVessel.capableactions[22])
                    {
                        current = 16;
                    }
                    else
                    {
                        current = 21;
                    }
                }
                // Merchants always fall back to position 21, overriding all the earlier choices.
                if(IsMerchant(GameDataManager.ActiveShip))
                {
                    current = 21;
                }
            }

            GameDataManager.CurrentAction = actionorder[current];
            activeVessel.lastActionTaken = GameDataManager.CurrentAction;
            ActionBarButtonDisplay();
        }
        else
        {
            // The backward search wraps to position 22 when it runs below 0; unlike the forward
            // path, it does not update lastActionTaken.
            current--;
            int last = 22;
            int found = 0;
            for(; current > -1; current --)
            {
                if(activeVessel.capableactions[actionorder[current]])
                {
                    break;
                }
            }

            if(current == -1)
            {
                current = 22;
            }

            GameDataManager.CurrentAction = actionorder[current];
            ActionBarButtonDisplay();
        }

        UpdateHUD();
    }

    /// <summary>
    /// Decides whether a vessel may leave battle. Any vessel smoked for 3 or more and moving at
    /// speed 10 or more qualifies; otherwise only submarines can.
    /// </summary>
    public bool CanDisengageVessel(Vessel activeVessel)
    {
        bool disengageable = false;

        if(activeVessel.damagesystem.smokedFor >= 3 && GetVesselSpeed(activeVessel) >= 10f)
        {
            disengageable = true;
        }
        else if(activeVessel.isSubmarine)
        {
            // A submarine may leave if its own flag allows it or if no enemy escort is close
            // enough to hold it.
            if(activeVessel.submarineFunctions.canDisangage)
            {
                disengageable = true;
            }
            else
            {
                bool disengagable = false;
                // An enemy blocks only if all of these hold: it is not "MS", is not sinking,
                // capsizing, disengaging or disengaged, is an escort, has damage entry 9 at 0, and
                // is within 30 - 2 * depth; at depth 3 that is 24 units.
                foreach(Vessel row in GameDataManager.enemyvesselsonlevel)
                {
                    if(row.shipData.shipDesignation != "MS" && !row.isSinking && !row.isCapsizing &&
                        !row.shipData.disengage && !row.shipData.disengaged
                        && Vector3.Distance(activeVessel.transform.position, row.transform.position) < 30f 
                        - (activeVessel.submarineFunctions.currentDepth * 2f) &&
                         row.shipData.isEscort && row.damagesystem.damageArrayValues[9] == 0)
                    {
                        disengagable = true;
                    }
                }

                if(!disengagable)
                {
                    disengageable = true;
                }
            }

            // Depth 4 always allows disengaging, whatever the escorts.
            if(activeVessel.submarineFunctions.currentDepth == 4)
            {
                disengageable = true;
            }
        }




        return disengageable;
    }
}
