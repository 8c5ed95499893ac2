/*
 * Drives the end of each action step and the end-of-battle results screen. CompleteAction hands
 * off from one step to the next. It tidies the camera and UI, then does one of three things:
 * launches the next enemy ship's response, returns control to the player with the HUD, or moves
 * the level into a finished state. In the finished states, turnNumber -5 marks game over and -6
 * marks mission done, and a later call then reaches EndLevel. InitialiseEndOfLevel fills the
 * action-report roster by calling GetShipStatus for each ship, which labels the ship and also adds
 * lost tonnage to shared tallies and the campaign roster; only after that does it turn those
 * tallies into XP, score, renown and stars. InitialiseEndOfLevelAutoResolve fills only the roster
 * names, taken from the campaign's roster objects.
 */
using UnityEngine;

public partial class UIFunctions : MonoBehaviour
{
    #region WITHDRAW/TURNS
    /// <summary>
    /// Called once per completed action. Each enemy ship gets up to two actions a round, counted in
    /// takenaction. The first eligible enemy in slot order acts next, and when none is left, or it
    /// is the player's turn, control goes back to the player. Several early returns leave the rest
    /// of the work to a later call: a pending EndLevel, game over, and a torpedo pass that must
    /// resolve first.
    /// </summary>
    public void CompleteAction()
    {
        // A negative turn number marks a finished level; if the complete button is still on screen
        // (local y above -280), this call ends the level instead of running another step.
        if (GameDataManager.turnNumber < 0)
        {
            if (CompleteActionButton.transform.localPosition.y > -280)
            {
                EndLevel();
                return;
            }
        }

        // The same y test serves as "button is shown"; the button is sent off screen so it cannot
        // be pressed again.
        if (CompleteActionButton.transform.localPosition.y > -280)
        {
            CompleteActionButton.StartTransition("Dismiss Back");
        }

        // After action 14, if the camera is pulled back beyond 16, the zoom saved in
        // lastcamerazoom is restored.
        if (GameDataManager.CurrentAction == 14 && ManualCameraZoom.distance > 16)
        {
            ManualCameraZoom.distance = GameDataManager.lastcamerazoom;
        }

        // Bearing labels are hidden at every step and are not shown again anywhere in this method.
        foreach (GameObject labelobject in bearinglabels)
        {
            labelobject.SetActive(false);
        }

        // The camera stops tracking aircraft only once neither side has any in the air, and then
        // returns to the saved zoom.
        if (ManualCameraZoom.followingAircraft == true && GameDataManager.playerinair == 0 && GameDataManager.enemyinair == 0)
        {
            ManualCameraZoom.followingAircraft = false;
            ManualCameraZoom.distance = GameDataManager.lastcamerazoom;
        }

        ClearMessageText();

        dismisscompletebutton = false;
        enemyactionText.Text = "";

        int followActiveShipSlot = GameDataManager.activePlayerSlot;

        // When all player ships are sunk during the player's turn, turn number -5 marks game over
        // and nothing else runs; the complete button is not brought in on this path.
        if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].isSinking == true && GameDataManager.PlayersTurn == true &&
            GameDataManager.playersunk == GameDataManager.playerNumberofShips)
        {
            //END THE GAME
            GameDataManager.turnNumber = -5;
            return;
        }

        Vessel follow = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
        // The active ship's last action becomes the current action again, and free look is set to
        // mode 1 during the hand-off; the player branch later sets mode 2.
        GameDataManager.CurrentAction = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastActionTaken;

        GameDataManager.freeLookMode = 1;

        int numberofenemyships = GameDataManager.enemyNumberofShips;

        int isenemyshipalive = -1;
        Vessel enemytocheck;

        // Picks the first enemy, in array order, that is afloat, not capsizing and has used fewer
        // than two actions; -1 means none qualifies. Example: with ship 0 sinking and ship 1 at
        // takenaction 2, ship 2 at 0 is chosen.
        for (int i = 0; i < GameDataManager.enemyNumberofShips; i++)
        {
            enemytocheck = GameDataManager.enemyvesselsonlevel[i];
            if (enemytocheck.isSinking == false && enemytocheck.isCapsizing == false && enemytocheck.takenaction < 2)
            {
                isenemyshipalive = i;
                break;
            }
        }

        // If CheckIfPlayersTurn reports the player's turn, the enemy found above is ignored and
        // the player branch runs.
        if (CheckIfPlayersTurn() == true)
        {
            isenemyshipalive = -1;
        }

        if (isenemyshipalive != -1)
        {
            // Live torpedoes get one check before the enemy acts: while enemytorpchecked is false
            // and CheckAllLiveTorpedoes returns true, this call stops so the torpedoes resolve
            // first.
            if (combatai.enemytorpchecked == false && CheckAllLiveTorpedoes(false) == true)
            {
                return;
            }

            enemytocheck = GameDataManager.enemyvesselsonlevel[isenemyshipalive];
            // The count goes up before the response starts, so a later call that finds this ship
            // at 2 moves on to the next enemy.
            enemytocheck.takenaction += 1;

			// Binocular zoom is cancelled before the camera is pointed at the enemy ship.
			if (ManualCameraZoom.binoculars == true)
			{
				CancelZoom();
			}

            if (GameDataManager.followIJN == true)
            {


                // The camera's minimum distance comes from the enemy ship's own cameraDistance, so
                // larger and smaller ships keep their own framing.
                Transform toShowIJN = enemytocheck.transform;
                ManualCameraZoom.minDistance = enemytocheck.shipData.cameraDistance;
                // Auto-rotate happens only on the ship's first action. directionFinder is placed
                // on the enemy and turned toward the player's active ship, and its yaw becomes the
                // camera's orbit angle, so the view looks from the enemy toward the player.
                if (GameDataManager.followIJNAutoRotate == true && enemytocheck.takenaction == 1)
                {
                    directionFinder.transform.position = enemytocheck.transform.position;
                    directionFinder.transform.LookAt(follow.transform.position);
                    ManualCameraZoom.x = directionFinder.transform.eulerAngles.y;
                }
                skyobjectcenterer.ForceSkyboxPosition(toShowIJN);
            }

            // Secondaries are checked only on the ship's first action of the round.
            if (GameDataManager.enemyvesselsonlevel[isenemyshipalive].takenaction == 1)
            {
                GameDataManager.enemyvesselsonlevel[isenemyshipalive].damagesystem.CheckFireSecondaries();
            }

            // The enemy move runs as a coroutine with a 1.0 argument, so this method continues and
            // returns before the response finishes.
            StartCoroutine(combatai.EnemyResponse(GameDataManager.enemyvesselsonlevel[isenemyshipalive], 1.0f, isenemyshipalive));

            // With noAI set, the banner and the all-done check are skipped.
            if (MissionManager.noAI == true)
            {
                return;
            }

            // The banner is brought in only once per enemy phase; enemyactionbaron records whether
            // it is up, and the background chosen depends on the player's navy.
            if (enemyactionbaron == false)
            {
                if (GameDataManager.playerNavy == 0)
                {
                    levelloadmanager.enemyactionbackground[1].SetActive(false);
                    levelloadmanager.enemyactionbackground[0].SetActive(true);
                }
                else
                {
                    levelloadmanager.enemyactionbackground[1].SetActive(true);
                    levelloadmanager.enemyactionbackground[0].SetActive(false);
                }

                EnemyActionDisplay.StartTransition("Bring In Forward");
                enemyactionbaron = true;
            }

            // ijnFinished is raised as soon as AllEnemyDone reports true, while the last enemy
            // response may still be running.
            if (AllEnemyDone() == true)
            {
                ijnFinished = true;
            }
        }
        else
        {
            // With no enemy left to act, or on the player's turn, the enemy banner is removed if
            // it is up.
            if (enemyactionbaron == true)
            {
                EnemyActionDisplay.StartTransition("Dismiss Back");
                enemyactionbaron = false;
            }

            // A positive turn number means play continues; zero or below leads to the mission-done
            // state in the else branch.
            if (GameDataManager.turnNumber > 0)
            {
                // Once the active player ship has used both actions, the enemy phase is marked
                // finished and CheckIfPlayersTurn runs again to settle whose turn it is.
                if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].takenaction >= 2)
                {
                    ijnFinished = true;
                    CheckIfPlayersTurn();
                }

                // This is the same one-time torpedo pass as in the enemy branch, for the player
                // side; a true result stops the hand-off here.
                if (combatai.playertorpchecked == false && CheckAllLiveTorpedoes(true) == true)
                {
                    return;
                }

                // A ship that has not acted yet starts with no action selected, and updateactions
                // asks for the action list to be rebuilt.
                if (follow.takenaction == 0)
                {
                    GameDataManager.CurrentAction = -1;
                    GameDataManager.updateactions = true;
                }

                // The HUD is refreshed before it slides in, so it does not show values from the
                // previous step.
                UpdateHUD();

                HUD.StartTransition("Bring In Forward");
                //hud on
                SetBearingTape(true);
                GameDataManager.PlayersTurn = true;

                GameDataManager.freeLookMode = 2;

                // Enemy action counts are zeroed for the next round, except for disengaged ships,
                // which keep theirs. enemytorpchecked is cleared so the next enemy phase checks
                // torpedoes again.
                for (int i = 0; i < GameDataManager.enemyNumberofShips; i++)
                {
                    enemytocheck = GameDataManager.enemyvesselsonlevel[i];
                    if (enemytocheck.shipData.disengaged == false)
                    {
                        enemytocheck.takenaction = 0;
                    }

                    combatai.enemytorpchecked = false;
                }

            }
            else
            {
                // With turn number zero or below, the DONE button comes in and turn number becomes
                // -6, so the next press passes the first check in this method and calls EndLevel.
                completeActionText.Text = "DONE";
                EnemyActionDisplay.gameObject.SetActive(false);
                BringInCompleteButton();
                GameDataManager.PlayersTurn = false;

                //END OF MISSION DONE BUTTON HIT
                GameDataManager.turnNumber = -6;

                GameDataManager.freeLookMode = 2;
            }

        }

    }

    /// <summary>
    /// Turns an absolute direction to a target into a bearing relative to the heading. Example:
    /// target 10, heading 350 gives -340, which is below -180, so adding 360 gives 20. Example:
    /// target 350, heading 10 gives 340, which is above 180, so subtracting 360 gives -20. Example:
    /// target 90, heading 0 stays 90.
    /// </summary>
    private float ConvertAngleToBearing(float degreestotarget, float currentheading)
    {
        degreestotarget = degreestotarget - currentheading;

        if (degreestotarget < -180f)
        {
            degreestotarget = 360f + degreestotarget;
        }
        else if (degreestotarget > 360f)
        {
            degreestotarget -= 360f;
        }

        // Differences above 180 are moved into the negative half, so 270 becomes -90.
        if (degreestotarget > 180)
        {

            degreestotarget = degreestotarget - 180 - 180;
        }

        return degreestotarget;
    }

    private float GetNewHeading(float degreesHeading, float distance, float xoffset, int actionToTake, bool lastShotHit, float firingDistance)
    {
        float headingOffset = UnityEngine.Random.value * 5f * (10.0f / distance);

        if (GameDataManager.ActiveShip > 4)
        {
            headingOffset *= 2f;
        }
        else if (GameDataManager.ActiveShip > 1)
        {
            headingOffset *= 1.5f;
        }

        if (UnityEngine.Random.value < 0.5f)
        {
            headingOffset *= -1.0f;
        }

        if (xoffset < 0 && headingOffset > 0)
        {
            headingOffset *= -1.0f;
        }
        else if (xoffset > 0 && headingOffset < 0)
        {
            headingOffset *= -1.0f;
        }

        if (lastShotHit == true)
        {
            headingOffset /= 2f;
        }
        if (actionToTake == 3)
        {
            headingOffset *= 2;
        }

        degreesHeading += 0;

        return degreesHeading;
    }
    #endregion

    /// <summary>
    /// Builds the results screen. The roster loops run first because GetShipStatus adds each lost
    /// ship's tonnage to the gamedatamanager totals and clears lost ships from the campaign roster;
    /// the XP, score and renown below read those results. A second GetShipStatus call for the same
    /// vessel would add its tonnage again.
    /// </summary>
    public void InitialiseEndOfLevel()
    {
        gamedatamanager.tonnageTally = 0;

        actionReportList.ClearList(false);

        foreach (ActionReportListObject list in actionReportRosterObjects)
        {
            list.gameObject.SetActive(false);
        }


        // All ten rows are blanked first so old text does not linger; this needs at least ten
        // roster objects.
        for (int i = 0; i < 10; i++)
        {
            actionReportRosterObjects[i].shipClassNameAllies.Text = "";
            actionReportRosterObjects[i].statusPointsAllies.Text = "";
            actionReportRosterObjects[i].shipClassNameAxis.Text = "";
            actionReportRosterObjects[i].statusPointsAxis.Text = "";
        }


        //UPDATE ALIVE ENEMY SHIP ROSTER
        //UPDATE ALIVE PLAYER SHIP ROSTER
        for (int i = 0; i < GameDataManager.enemyNumberofShips; i++)
        {
            // Enemy ship i and player ship i share row i. With the player's navy 0, player ships
            // go in the Allies column and enemies in Axis; with navy 1 the columns swap. Enemy
            // ships pass false, so their losses count toward the enemy totals.
            if (GameDataManager.playerNavy == 1)
            {
                actionReportRosterObjects[i].shipClassNameAllies.Text = GameDataManager.enemyvesselsonlevel[i].shipData.shipDesignation + " " + GameDataManager.enemyvesselsonlevel[i].shipData.shipname + "\n";
                actionReportRosterObjects[i].statusPointsAllies.Text = GetShipStatus(GameDataManager.enemyvesselsonlevel[i], false);
            }
            else
            {
                actionReportRosterObjects[i].shipClassNameAxis.Text = GameDataManager.enemyvesselsonlevel[i].shipData.shipDesignation + " " + GameDataManager.enemyvesselsonlevel[i].shipData.shipname + "\n";
                actionReportRosterObjects[i].statusPointsAxis.Text = GetShipStatus(GameDataManager.enemyvesselsonlevel[i], false);
            }
        }
        
        // Player ships pass true, so their losses go to the player totals; each side's ship count
        // must fit within the roster objects.
        for (int i = 0; i < GameDataManager.playerNumberofShips; i++)
        {
            if (GameDataManager.playerNavy == 0)
            {
                actionReportRosterObjects[i].shipClassNameAllies.Text = GameDataManager.playervesselsonlevel[i].shipData.shipDesignation + " " + GameDataManager.playervesselsonlevel[i].shipData.shipname + "\n";
                actionReportRosterObjects[i].statusPointsAllies.Text = GetShipStatus(GameDataManager.playervesselsonlevel[i], true);
            }
            else
            {
                actionReportRosterObjects[i].shipClassNameAxis.Text = GameDataManager.playervesselsonlevel[i].shipData.shipDesignation + " " + GameDataManager.playervesselsonlevel[i].shipData.shipname + "\n";
                actionReportRosterObjects[i].statusPointsAxis.Text = GetShipStatus(GameDataManager.playervesselsonlevel[i], true);
            }
        }
        
        

        // The number of rows shown is the size of the larger fleet. Example: 3 player ships and 5
        // enemy ships give 5 rows, and rows 3 and 4 hold only an enemy entry.
        int combinedShipCount = GameDataManager.playerNumberofShips;
        if (GameDataManager.enemyNumberofShips > combinedShipCount)
        {
            combinedShipCount = GameDataManager.enemyNumberofShips;
        }
        for (int i = 0; i < combinedShipCount; i++)
        {
            actionReportList.AddItem(actionReportRosterObjects[i].gameObject);
            actionReportRosterObjects[i].gameObject.SetActive(true);
        }

        victoryText.Text = "";

        previousTotal.Text = "";

        // Stars, the chain total and the tons-by-type panel start hidden; only the mode branches
        // below turn them on.
        victoryStars[0].gameObject.SetActive(false);
        victoryStars[1].gameObject.SetActive(false);
        victoryStars[2].gameObject.SetActive(false);

        warwon = false;

        tonsbytype.SetActive(false);
        totalChain.gameObject.SetActive(false);
        totalPoints.gameObject.SetActive(false);

        // Campaign XP splits the combined enemy warship and merchant tonnage evenly, using integer
        // division: 12,000 tons over 3 ships gives 4,000 each. This needs at least one player
        // ship. A ship whose roster class GetShipStatus set to -1 on sinking gets no XP, and any
        // total above 200,001 is cut back to 200,001.
        if (GameDataManager.missionMode == false)
        {
            int xptoadd = (gamedatamanager.totalenemytonnagesunk + gamedatamanager.totalenemymerchanttonnagesunk)/GameDataManager.playerNumberofShips;
            foreach (Vessel vessel in GameDataManager.playervesselsonlevel)
            {
                if (dynamiccampaign.playerShipClasses[vessel.shipData.rosterIndex] != -1)
                {
                    dynamiccampaign.playerXP[vessel.shipData.rosterIndex] += xptoadd;
                }
                if (dynamiccampaign.playerXP[vessel.shipData.rosterIndex] > 200001)
                {
                    dynamiccampaign.playerXP[vessel.shipData.rosterIndex] = 200001;
                }
            }
        }
        
        // Mission score is enemy tonnage sunk minus own tonnage lost, counting both warships and
        // merchants. Example: 20,000 + 5,000 sunk and 8,000 lost shows 17,000; the result can be
        // negative.
        if (GameDataManager.chainMode == false && GameDataManager.missionMode == true) //DO MISSION MODE HERE
        {
            totalPoints.gameObject.SetActive(false);
            earnedText.Text = "Score";
            earnedPoints.Text = string.Format("{0:#,0}", gamedatamanager.totalenemytonnagesunk + gamedatamanager.totalenemymerchanttonnagesunk - gamedatamanager.totalplayertonnagesunk - gamedatamanager.totalplayermerchanttonnagesunk);
        }
        else if (GameDataManager.chainMode == true)
        {
            totalPoints.gameObject.SetActive(true);
            totalChain.gameObject.SetActive(true);

            previousTotal.Text = "Previous Best";
            earnedText.Text = "Earned";
            totalPoints.Text = string.Format("{0:#,0}", dynamiccampaign.playerChainScores[MissionManager.chainPlaying]);

            // In chain mode only enemy tonnage counts, and renown is earned only for the part
            // above this chain's previous best. Example: a best of 10,000 and a new total of
            // 14,000 give 4,000, or 2,000 with option 4; a total of 9,000 would give 0. The best
            // is then raised to the new total.
            int totalTons = (gamedatamanager.totalenemytonnagesunk + gamedatamanager.totalenemymerchanttonnagesunk);
            totalChain.Text = string.Format("{0:#,0}", totalTons);

            int deltaScore = totalTons - (int)dynamiccampaign.playerChainScores[MissionManager.chainPlaying];
            if (deltaScore < 0)
            {
                deltaScore = 0;
            }
            if (gamedatamanager.optionsSettings[4])
            {
                deltaScore /= 2;
            }

            dynamiccampaign.currentRenown += deltaScore;
            if (totalTons > dynamiccampaign.playerChainScores[MissionManager.chainPlaying])
            {
                dynamiccampaign.playerChainScores[MissionManager.chainPlaying] = totalTons;
            }

            missionmanager.chainRenownText.Text = "Renown " + string.Format("{0:#,0}", dynamiccampaign.currentRenown);
            

            earnedPoints.Text = string.Format("{0:#,0}", deltaScore);
            

            // The star tier is total tonnage divided by the zone's tonnage target: 6,000 of 9,000
            // gives 0.667, the middle tier, and below 0.33 the stars stay hidden. A full tier on
            // chain 49 sets warwon.
            float starspossible =  (float)totalTons/missionmanager.chainZoneTonnage[MissionManager.chainPlaying];
            if (starspossible >= 1)
            {
                victoryStars[0].gameObject.SetActive(true);
                victoryStars[1].gameObject.SetActive(true);
                victoryStars[2].gameObject.SetActive(true);
                if (MissionManager.chainPlaying == 49)
                {
                    warwon = true;
                }
            }
            else if (starspossible >= .66f)
            {
                victoryStars[0].gameObject.SetActive(false);
                victoryStars[1].gameObject.SetActive(true);
                victoryStars[2].gameObject.SetActive(true);
            }
            else if (starspossible >= .33f)
            {
                victoryStars[0].gameObject.SetActive(true);
                victoryStars[1].gameObject.SetActive(false);
                victoryStars[2].gameObject.SetActive(false);
            }

        }
        else
        {
            //Do Campaign Here
            tonsbytype.SetActive(true);
            // Each tonnage label stays tied to one navy. With navy 0, the player totals go in
            // playerTonsType; with navy 1 they go in enemyTonsType.
            if (GameDataManager.playerNavy == 0)
            {
                playerTonsType.Text = string.Format("{0:#,0}", gamedatamanager.totalplayertonnagesunk) + "\n" + string.Format("{0:#,0}", gamedatamanager.totalplayermerchanttonnagesunk);
                enemyTonsType.Text = string.Format("{0:#,0}", gamedatamanager.totalenemytonnagesunk) + "\n" + string.Format("{0:#,0}", gamedatamanager.totalenemymerchanttonnagesunk);
            }
            else
            {
                enemyTonsType.Text = string.Format("{0:#,0}", gamedatamanager.totalplayertonnagesunk) + "\n" + string.Format("{0:#,0}", gamedatamanager.totalplayermerchanttonnagesunk);
                playerTonsType.Text = string.Format("{0:#,0}", gamedatamanager.totalenemytonnagesunk) + "\n" + string.Format("{0:#,0}", gamedatamanager.totalenemymerchanttonnagesunk);

            }

            // Only enemy warship tonnage counts toward earned points and renown here; option 4
            // halves it with integer division, so 7,001 tons add 3,500.
            earnedText.Text = "Earned";
            earnedPoints.Text = string.Format("{0:#,0}", gamedatamanager.totalenemytonnagesunk);

            if (gamedatamanager.optionsSettings[4])
            {
                dynamiccampaign.currentRenown += gamedatamanager.totalenemytonnagesunk/2;
            }
            else
            {
                dynamiccampaign.currentRenown += gamedatamanager.totalenemytonnagesunk;
            }
        }




    }

    /// <summary>
    /// Fills roster names for a battle settled without play. Row i takes combat roster object i for
    /// the enemy side and active roster object i for the player side, each written to the column
    /// set by the player's navy. Status columns stay blank, and the tallies are not touched.
    /// </summary>
    public void InitialiseEndOfLevelAutoResolve()
    {
        actionReportList.ClearList(false);

        foreach (ActionReportListObject list in actionReportRosterObjects)
        {
            list.gameObject.SetActive(false);
        }


        for (int i = 0; i < 10; i++)
        {
            actionReportRosterObjects[i].shipClassNameAllies.Text = "";
            actionReportRosterObjects[i].statusPointsAllies.Text = "";
            actionReportRosterObjects[i].shipClassNameAxis.Text = "";
            actionReportRosterObjects[i].statusPointsAxis.Text = "";
        }

        //UPDATE ALIVE ENEMY SHIP ROSTER
        //UPDATE ALIVE PLAYER SHIP ROSTER

        for (int i = 0; i < dynamiccampaign.activeCombatRosterObjects.Length; i++)
        {

            // For warships, shipIndex is a slot in the campaign enemy arrays, which gives a class
            // and then an instance name. For entries whose class label reads "MS", shipIndex is
            // used directly as a class index, with instance 0 as the name.
            int databaseIndex = dynamiccampaign.activeCombatRosterObjects[i].shipIndex;

            // With navy 1, enemy names come from the rn database and go in the Allies column;
            // otherwise they come from km and go in Axis. The player loop below mirrors this.
            if (GameDataManager.playerNavy == 1)
            {
                if (dynamiccampaign.activeCombatRosterObjects[i].shipClass.Text != "MS")
                {
                    actionReportRosterObjects[i].shipClassNameAllies.Text = database.rnDatabaseShipData[dynamiccampaign.enemyShipClasses[databaseIndex]].shipDesignation + 
                        " " + 
                        database.rnDatabaseShipData[dynamiccampaign.enemyShipClasses[databaseIndex]].instancesInClass[dynamiccampaign.enemyShipInstances[databaseIndex]] + 
                        "\n";
                }
                else
                {
                    actionReportRosterObjects[i].shipClassNameAllies.Text = database.rnDatabaseShipData[databaseIndex].shipDesignation +
                    " " +
                    database.rnDatabaseShipData[databaseIndex].instancesInClass[0] +
                    "\n";
                }
            }
            else
            {
                if (dynamiccampaign.activeCombatRosterObjects[i].shipClass.Text != "MS")
                {
                    actionReportRosterObjects[i].shipClassNameAxis.Text = database.kmDatabaseShipData[dynamiccampaign.enemyShipClasses[databaseIndex]].shipDesignation +
                        " " +
                        database.kmDatabaseShipData[dynamiccampaign.enemyShipClasses[databaseIndex]].instancesInClass[dynamiccampaign.enemyShipInstances[databaseIndex]] + 
                        "\n";
                }
                else
                {
                    actionReportRosterObjects[i].shipClassNameAxis.Text = database.kmDatabaseShipData[databaseIndex].shipDesignation +
                    " " +
                    database.kmDatabaseShipData[databaseIndex].instancesInClass[0] +
                    "\n";
                }
            }
        }



        for (int i = 0; i < dynamiccampaign.activeRosterObjects.Length; i++)
        {

            // The player side uses the same lookup, through playerShipClasses and
            // playerShipInstances.
            int databaseIndex = dynamiccampaign.activeRosterObjects[i].shipIndex;

            if (GameDataManager.playerNavy == 0)
            {
                if (dynamiccampaign.activeRosterObjects[i].shipClass.Text != "MS") 
                {
                    actionReportRosterObjects[i].shipClassNameAllies.Text = database.rnDatabaseShipData[dynamiccampaign.playerShipClasses[databaseIndex]].shipDesignation +
                        " " +
                        database.rnDatabaseShipData[dynamiccampaign.playerShipClasses[databaseIndex]].instancesInClass[dynamiccampaign.playerShipInstances[databaseIndex]] +
                        "\n";
                }
                else
                {
                    actionReportRosterObjects[i].shipClassNameAllies.Text = database.rnDatabaseShipData[databaseIndex].shipDesignation +
                    " " +
                    database.rnDatabaseShipData[databaseIndex].instancesInClass[0] +
                    "\n";
                }
            }
            else
            {
                if (dynamiccampaign.activeRosterObjects[i].shipClass.Text != "MS")
                {
                    actionReportRosterObjects[i].shipClassNameAxis.Text = database.kmDatabaseShipData[dynamiccampaign.playerShipClasses[databaseIndex]].shipDesignation +
                        " " +
                        database.kmDatabaseShipData[dynamiccampaign.playerShipClasses[databaseIndex]].instancesInClass[dynamiccampaign.playerShipInstances[databaseIndex]] +
                        "\n";
                }
                else
                {
                    actionReportRosterObjects[i].shipClassNameAxis.Text = database.kmDatabaseShipData[databaseIndex].shipDesignation +
                    " " +
                    database.kmDatabaseShipData[databaseIndex].instancesInClass[0] +
                    "\n";
                }
            }
        }

    }

    /// <summary>
    /// Returns a two-line roster cell: the status word, then the tonnage lost or a blank line. As a
    /// side effect it records results: lost tonnage goes into the gamedatamanager totals, and in
    /// campaign or chain mode the campaign roster changes. The playernavy flag picks which side's
    /// totals receive the tonnage, while whichNavy selects the database and the roster arrays.
    /// </summary>
    private string GetShipStatus(Vessel currentVessel, bool playernavy)
    {
        string status = "";

        float hits = currentVessel.vesselTotalDamage;
        float shiptons = 0;

        // Displacement comes from the rn database for navy 0 and from km otherwise, indexed by
        // classID.
        if (currentVessel.whichNavy == 0)
        {
            shiptons = database.rnDatabaseShipData[currentVessel.shipData.classID].displacement;
        }
        else
        {
            shiptons = database.kmDatabaseShipData[currentVessel.shipData.classID].displacement;
        }

        // vesselTotalDamage is compared with a full scale of 3: 0 gives blank, below 0.75 Light,
        // below 1.5 Medium, below 3 Heavy, and 3 or more Scuttled. Example: 1.2 is Medium.
        float totalDamageAvailable = 3;
        if (currentVessel.shipData.isMerchant == true)
        {
            // With killAllMerhcants set, any merchant passed here that is not of the player's navy
            // is marked sinking, so it is reported Sunk and counted.
            if (killAllMerhcants == true && currentVessel.whichNavy != GameDataManager.playerNavy)
            {
                currentVessel.isSinking = true;
            }
        }

        // Sinking or capsizing counts as sunk, or as Scuttled if a player ship carries the
        // scuttled flag. "MS" ships go into the merchant totals and all others into the warship
        // totals.
        if (currentVessel.isSinking == true || currentVessel.isCapsizing == true)
        {
            status = "Sunk";
            if (playernavy == true)
            {
                if (currentVessel.shipData.scuttled == true)
                {
                    status = "Scuttled";
                }

                if (currentVessel.shipData.shipDesignation != "MS")
                {
                    gamedatamanager.totalplayertonnagesunk += (int)shiptons;
                }
                else
                {
                    gamedatamanager.totalplayermerchanttonnagesunk += (int)shiptons;
                }
            }
            else
            {
                if (currentVessel.shipData.shipDesignation != "MS")
                {
                    gamedatamanager.totalenemytonnagesunk += (int)shiptons;
                }
                else
                {
                    gamedatamanager.totalenemymerchanttonnagesunk += (int)shiptons;
                }
            }
        }
        else if (hits == 0)
        {
            status = "";
            // Ships still afloat have their tonnage set to zero, so the cell's second line stays
            // empty and nothing below adds tonnage for them.
            shiptons = shiptons * 0;
        }
        else if (hits < totalDamageAvailable/4)
        {
            status = "Light";
            shiptons = shiptons * 0;
        }
        else if (hits < totalDamageAvailable/2)
        {
            status = "Medium";
            shiptons = shiptons * 0;
        }
        else if (hits < totalDamageAvailable)
        {
            status = "Heavy";
            shiptons = shiptons * 0;
        }
        else
        {
            // Damage at or past 3 is treated as a loss, just like sinking, and the same totals are
            // updated.
            status = "Scuttled";
            if (playernavy == true)
            {
                if (currentVessel.shipData.shipDesignation != "MS")
                {
                    gamedatamanager.totalplayertonnagesunk += (int)shiptons;
                }
                else
                {
                    gamedatamanager.totalplayermerchanttonnagesunk += (int)shiptons;
                }
            }
            else
            {
                if (currentVessel.shipData.shipDesignation != "MS")
                {
                    gamedatamanager.totalenemytonnagesunk += (int)shiptons;
                }
                else
                {
                    gamedatamanager.totalenemymerchanttonnagesunk += (int)shiptons;
                }
            }
        }

        // In campaign mode, for warships only, losses leave the roster while ships still afloat
        // save their damage; ammo is saved in both cases.
        if (GameDataManager.missionMode == false && currentVessel.shipData.shipDesignation != "MS" && GameDataManager.chainMode == false)
        {
            if (status == "Sunk" || status == "Scuttled")
            {
                int classIndex = currentVessel.shipData.classID;
                // For a player loss, setting roster class and location to -1 marks the slot empty
                // and XP resets. The zone's submarine or warship count then drops by one,
                // depending on whether the designation is "SS".
                if (currentVessel.whichNavy == GameDataManager.playerNavy)
                {
                    dynamiccampaign.pShipsSunk++;
                    dynamiccampaign.pShipTons += (int)shiptons;
                    dynamiccampaign.playerShipClasses[currentVessel.shipData.rosterIndex] = -1;
                    dynamiccampaign.playerShipLocations[currentVessel.shipData.rosterIndex] = -1;
                    dynamiccampaign.playerXP[currentVessel.shipData.rosterIndex] = 0;



                    if (currentVessel.shipData.shipDesignation == "SS")
                    {
                        dynamiccampaign.playerSubmarinesInZone[dynamiccampaign.currentZone] -= 1;
                    }
                    else
                    {
                        dynamiccampaign.playerWarshipsInZone[dynamiccampaign.currentZone] -= 1;
                    }

                    // The sunk lists grow by one: new arrays one longer are made, the old entries
                    // are copied in, and the vessel's class and instance go in the last slot. Both
                    // arrays are sized from the class list, so the two must stay the same length.
                    var tempZip = dynamiccampaign.playerShipClassesSunk;
                    var tempZipInstance = dynamiccampaign.playerShipInstancesSunk;

                    dynamiccampaign.playerShipClassesSunk = new int[tempZip.Length + 1];
                    dynamiccampaign.playerShipInstancesSunk = new int[tempZip.Length + 1];

                    for (int i = 0; i < tempZip.Length; i++)
                    {
                        dynamiccampaign.playerShipClassesSunk[i] = tempZip[i];
                        dynamiccampaign.playerShipInstancesSunk[i] = tempZipInstance[i];
                    }

                    dynamiccampaign.playerShipClassesSunk[dynamiccampaign.playerShipClassesSunk.Length-1] = currentVessel.shipData.classID;
                    dynamiccampaign.playerShipInstancesSunk[dynamiccampaign.playerShipInstancesSunk.Length-1] = currentVessel.shipData.instanceOfClass;
                }
                else
                {

                    int zip = 1;
                    if (GameDataManager.playerNavy == 1)
                    {
                        zip = 0;
                    }


                    // An enemy loss follows the same steps and also clears its formation link;
                    // enemy XP is left alone.
                    dynamiccampaign.eShipsSunk++;
                    dynamiccampaign.eShipTons += (int)shiptons;
                    dynamiccampaign.enemyShipClasses[currentVessel.shipData.rosterIndex] = -1;
                    dynamiccampaign.enemyShipLocations[currentVessel.shipData.rosterIndex] = -1;

                    dynamiccampaign.enemyInFormationWith[currentVessel.shipData.rosterIndex] = -1;


                    if (currentVessel.shipData.shipDesignation == "SS")
                    {
                        dynamiccampaign.enemySubmarinesInZone[dynamiccampaign.currentZone] -= 1; 
                    }
                    else
                    {
                        dynamiccampaign.enemyWarshipsInZone[dynamiccampaign.currentZone] -= 1;
                    }
                    
                    
                    var tempZip = dynamiccampaign.enemyShipClassesSunk;
                    var tempZipInstance = dynamiccampaign.enemyShipInstancesSunk;
                    dynamiccampaign.enemyShipClassesSunk = new int[tempZip.Length + 1];
                    dynamiccampaign.enemyShipInstancesSunk = new int[tempZip.Length + 1];

                    for (int i = 0; i < tempZip.Length; i++)
                    {
                        dynamiccampaign.enemyShipClassesSunk[i] = tempZip[ i];
                        dynamiccampaign.enemyShipInstancesSunk[i] = tempZipInstance[i];
                    }

                    dynamiccampaign.enemyShipClassesSunk[dynamiccampaign.enemyShipClassesSunk.Length - 1] = currentVessel.shipData.classID;
                    dynamiccampaign.enemyShipInstancesSunk[dynamiccampaign.enemyShipInstancesSunk.Length-1] = currentVessel.shipData.instanceOfClass;

                }
                // The navy's ship index order is rebuilt after the roster change.
                dynamiccampaign.GenerateShipIndexOrder(currentVessel.whichNavy);

            }
            else //UPDATE SHIP DAMAGE ROSTER AND AMMO
            {
                // Damage is written into the array GetRosterShipDamage returns. Slots 0 to 9 hold
                // compartment damage times 100, so 0.35 becomes 35. Slots 11 to 26 are copied from
                // the damage array, 27 holds superstructure damage times 100 and 29 total damage
                // times 100. The int casts truncate toward zero.
                int[] rosterdamage;
                if (currentVessel.whichNavy == GameDataManager.playerNavy)
                {
                    rosterdamage = database.GetRosterShipDamage(currentVessel.shipData.rosterIndex, "player");
                }
                else
                {
                    rosterdamage = database.GetRosterShipDamage(currentVessel.shipData.rosterIndex, "enemy");
                }

                for (int i = 0; i < 10; i++)
                {
                    rosterdamage[i] = (int)(currentVessel.bouyancyCompartments[i].compartmentCurrentDamage*100.0f);
                }
                for (int i = 11; i < 27; i++)
                {
                    rosterdamage[i] = currentVessel.damagesystem.damageArrayValues[i];
                }
                rosterdamage[27] = (int)(currentVessel.vesselTotalSuperstructureDamage*100.0f);

                rosterdamage[29] = (int)(currentVessel.vesselTotalDamage * 100.0f);

                // Slots 10, 24, 25 and 28 become -10 only when their source entries in the damage
                // array are -10: entries 3 and 6, 4 and 7, 5 and 8, and 9 alone. Otherwise those
                // slots keep their earlier value.
                if (currentVessel.damagesystem.damageArrayValues[3] == -10 && currentVessel.damagesystem.damageArrayValues[6] == -10)
                {
                    rosterdamage[10] = -10;
                }
                if (currentVessel.damagesystem.damageArrayValues[4] == -10 && currentVessel.damagesystem.damageArrayValues[7] == -10)
                {
                    rosterdamage[24] = -10;
                }
                if (currentVessel.damagesystem.damageArrayValues[5] == -10 && currentVessel.damagesystem.damageArrayValues[8] == -10)
                {
                    rosterdamage[25] = -10;
                }
                if (currentVessel.damagesystem.damageArrayValues[9] == -10)
                {
                    rosterdamage[28] = -10;
                }
            }

            // Stored ammo per roster slot is the magazine plus the rounds already loaded in each
            // barrel or tube. Example: 40 shells with barrels holding 1, 1 and 0 gives 42.
            // Secondary ammo is saved only for ships that also have primary guns.
            if (currentVessel.whichNavy == GameDataManager.playerNavy)
            {
                if (currentVessel.hasGuns == true)
                {
                    int primarymagazine = currentVessel.gunSource.ammoShells;
                    for (int i = 0; i < currentVessel.gunSource.numberOfLoadedBarrels.Length; i++)
                    {
                        primarymagazine += currentVessel.gunSource.numberOfLoadedBarrels[i];
                    }
                    dynamiccampaign.playerPrimaryAmmo[currentVessel.shipData.rosterIndex] = primarymagazine;

                    if (currentVessel.hasSecondaryGuns == true)
                    {
                        int secondarymagazine = currentVessel.secondaryGunSource.ammoShells;
                        for (int i = 0; i < currentVessel.secondaryGunSource.numberOfLoadedBarrels.Length; i++)
                        {
                            secondarymagazine += currentVessel.secondaryGunSource.numberOfLoadedBarrels[i];
                        }
                        dynamiccampaign.playerSecondaryAmmo[currentVessel.shipData.rosterIndex] = secondarymagazine;
                    }
                }

                if (currentVessel.hasTorpedoes == true)
                {
                    int torpedomagazine = currentVessel.torpedoSource.currentTorpsOnBoard;
                    for (int i = 0; i < currentVessel.torpedoSource.numberOfLoadedTubes.Length; i++)
                    {
                        torpedomagazine += currentVessel.torpedoSource.numberOfLoadedTubes[i];
                    }
                    dynamiccampaign.playerTorpedoAmmo[currentVessel.shipData.rosterIndex] = torpedomagazine;
                }
            }
            else
            {
                if (currentVessel.hasGuns == true)
                {
                    int primarymagazine = currentVessel.gunSource.ammoShells;
                    for (int i = 0; i < currentVessel.gunSource.numberOfLoadedBarrels.Length; i++)
                    {
                        primarymagazine += currentVessel.gunSource.numberOfLoadedBarrels[i];
                    }
                    dynamiccampaign.enemyPrimaryAmmo[currentVessel.shipData.rosterIndex] = primarymagazine;
                    
                    if (currentVessel.hasSecondaryGuns == true)
                    {
                        int secondarymagazine = currentVessel.secondaryGunSource.ammoShells;
                        for (int i = 0; i < currentVessel.secondaryGunSource.numberOfLoadedBarrels.Length; i++)
                        {
                            secondarymagazine += currentVessel.secondaryGunSource.numberOfLoadedBarrels[i];
                        }
                        dynamiccampaign.enemySecondaryAmmo[currentVessel.shipData.rosterIndex] = secondarymagazine;
                    }
                }

                if (currentVessel.hasTorpedoes == true)
                {
                    int torpedomagazine = currentVessel.torpedoSource.currentTorpsOnBoard;
                    for (int i = 0; i < currentVessel.torpedoSource.numberOfLoadedTubes.Length; i++)
                    {
                        torpedomagazine += currentVessel.torpedoSource.numberOfLoadedTubes[i];
                    }
                    dynamiccampaign.enemyTorpedoAmmo[currentVessel.shipData.rosterIndex] = torpedomagazine;
                }
            }
        }
        else if (GameDataManager.missionMode == false && GameDataManager.chainMode == false && (status == "Sunk" || status == "Scuttled")) //is merchant
        {
            // Reached in campaign mode only by "MS" ships that were sunk or scuttled; merchant
            // counts and tons go to the player or enemy side according to navy.
            if (currentVessel.whichNavy == GameDataManager.playerNavy)
            {
                dynamiccampaign.pMerchantsSunk++;
                dynamiccampaign.pMerchantTons += (int)shiptons;
            }
            else
            {
                dynamiccampaign.eMerchantsSunk++;
                dynamiccampaign.eMerchantTons += (int)shiptons;
            }
        }
        else if (GameDataManager.chainMode == true) //CHAIN ROSTER UPDATE
        {
            // Chain mode clears only the player's lost ships and their XP from the roster; enemy
            // losses change nothing here.
            if (status == "Sunk" || status == "Scuttled")
            {
                if (currentVessel.whichNavy == GameDataManager.playerNavy)
                {
                    dynamiccampaign.playerShipClasses[currentVessel.shipData.rosterIndex] = -1;
                    dynamiccampaign.playerShipInstances[currentVessel.shipData.rosterIndex] = -1;
                    dynamiccampaign.playerXP[currentVessel.shipData.rosterIndex] = 0;
                }
            }


        }

        // Zero tonnage still adds a newline so every cell has two lines; a sunk 10,000-ton ship
        // gives "Sunk" then "10,000".
        if (shiptons > 0)
        {
            status += "\n" + string.Format("{0:#,0}", shiptons);
        }
        else
        {
            status += "\n";   
        }

        return status;
    }

    /// <summary>
    /// Withdrawing ends the level through the same EndLevel call that the DONE button reaches.
    /// </summary>
    private void WithdrawAll()
    {
        EndLevel();
    }

}
