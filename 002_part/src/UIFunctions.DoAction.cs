/*
 * Carries out the player's chosen action for the active ship and then closes the command HUD.
 * DoAction reads the action code from GameDataManager.CurrentAction and first does bookkeeping
 * shared by every action: pending torpedo tube counts, detection state, the action counter and the
 * last action taken. It then sends guns through FireGuns, and every other code through one switch
 * that spawns pooled projectiles or aircraft, moves ships or changes air-wing and dive state. Many
 * cases end the player's turn by setting GameDataManager flags. The smoke helpers and GetASWDepth
 * are only called from here, while VesselSetSmoke lets other code turn a ship's smoke screen on or
 * off.
 */
using System;
using UnityEngine;

public partial class UIFunctions : MonoBehaviour
{
    /// <summary>
    /// Runs the action in GameDataManager.CurrentAction for the active player ship. Action codes:
    /// 0-4 guns (4 fires a star shell from the secondary battery, or the main one, without a
    /// shot-history entry), 5 torpedoes, 6-9 torpedoes of type 1-4, 10-12 ASW weapons, 13-18
    /// aircraft and air wing steps, 19-21 dive and surface, -1 move, 22 leave combat, 23 end the
    /// turn. Many branches return early with a message, which skips the HUD cleanup at the end of
    /// the method.
    /// </summary>
    public void DoAction()
    {
        // The active ship is looked up by slot once. Every later branch works on this reference,
        // except the target-tracking block near the end, which indexes the array again.
        Vessel playerVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
        // Code 5 switches torpedo mode to 2, the launch step handled in case 5. Codes 6-9 leave
        // fireTorpedoes as it is, so they reach the bearing-recording step when it is 1.
        if (GameDataManager.CurrentAction == 5)
        {
            this.fireTorpedoes = 2;
        }
        else if (playerVessel.hasTorpedoes && playerVessel.torpedoSource.torpedoNumber > 0)
        {
            // For every action other than 5, each bearing already recorded adds one to the loaded
            // count of the tube index stored in torpedoSourcePattern for that bearing. For
            // example, two bearings that both map to tube 0 add 2 to numberOfLoadedTubes[0].
            for (int i = 0; i < playerVessel.torpedoSource.torpedoNumber; i++)
            {
                playerVessel.torpedoSource.numberOfLoadedTubes[playerVessel.torpedoSource.torpedoSourcePattern[i]]++;
            }
        }
        // A multi-touch gesture cancels the action. The one exception is the launch code 5 while
        // grabBox2 is being dragged with exactly two fingers.
        if (Input.touchCount > 1)
        {
            if (!((GameDataManager.CurrentAction == 5) && this.grabBox2.IsDragging && (Input.touchCount == 2)))
            {
                return;
            }
        }
        // While torpedo bearings are still being placed (mode 1), the target and sonar readouts
        // stay visible so the player can keep aiming.
        if (this.fireTorpedoes != 1)
        {
            this.targetInfo.Text = string.Empty;
            this.ClearMessageText();
            this.sonarReadout.Text = string.Empty;
            this.sonarReadoutBackground.SetActive(false);
        }
        // Records the camera distance before any case below changes it, for example when the
        // follow camera zooms to 6.
        GameDataManager.lastcamerazoom = ManualCameraZoom.distance;
        GameObject playerObjectToModify = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gameObject;
        // A sinking or capsizing ship cannot act. Its action is forced to 23 (end turn) and
        // takenaction is set to 2, then raised to 3 by the increment below.
        if (playerVessel.isSinking || playerVessel.isCapsizing)
        {
            playerVessel.takenaction = 2;
            GameDataManager.CurrentAction = 23;
            // playersunk also counts ships that left combat through case 22. When it equals the
            // fleet size, no player ship can act and the turn state is set to -6.
            if (GameDataManager.playerNumberofShips == GameDataManager.playersunk)
            {
                this.completeActionText.Text = "DONE";
                this.EnemyActionDisplay.gameObject.SetActive(false);
                GameDataManager.PlayersTurn = false;
                GameDataManager.turnNumber = -6;
            }
        }
        // Each action by a ship with designation "HK" that is still undetected has a 5% chance of
        // revealing it.
        if (((playerVessel.shipData.shipDesignation == "HK") && !playerVessel.detected) && (UnityEngine.Random.value < 0.05f))
        {
            playerVessel.detected = true;
        }
        if (playerVessel.submerged)
        {
            // The search starts at 500, so with no enemies, or none nearer than 500, the value
            // stays 500 and detection is cleared. Enemies at 45 and 80 give 45, which is more than
            // 30, so the submerged ship becomes undetected. An enemy at 20 leaves detection as it
            // was.
            float nearestEnemyDistance = 500f;
            for (int j = 0; j < GameDataManager.enemyvesselsonlevel.Length; j++)
            {
                float enemyDistance = Vector3.Distance(playerVessel.transform.position, GameDataManager.enemyvesselsonlevel[j].transform.position);
                if (enemyDistance < nearestEnemyDistance)
                {
                    nearestEnemyDistance = enemyDistance;
                }
            }
            if (nearestEnemyDistance > 30f)
            {
                playerVessel.detected = false;
            }
        }
        // A move (-1) keeps the previous entry in lastActionTaken, so a move does not replace the
        // action the HUD remembers.
        if (GameDataManager.CurrentAction != -1)
        {
            playerVessel.lastActionTaken = GameDataManager.CurrentAction;
        }
        // The counter goes up before any validation below. Branches that return with a message
        // keep this increment, except cases 21 and -1, which reset it to 0 on the maximum-depth
        // check.
        playerVessel.takenaction++;
        // A ship with designation "MS" adds two per action instead of one.
        if (playerVessel.shipData.shipDesignation == "MS")
        {
            playerVessel.takenaction++;
        }
        this.currentPosition = playerObjectToModify.transform.position;
        // A local copy is remapped below (star shell to 0 or 2, torpedo types to 5), while
        // GameDataManager.CurrentAction keeps the code that was chosen.
        int currentAction = GameDataManager.CurrentAction;
        if ((currentAction >= 0) && (currentAction < 5))
        {
            // Codes 0-4 are gun actions. A modifier of 0 means no gun can bear on the current
            // heading and elevation, and the action is refused before the submerged check.
            GameDataManager.gunsontargetmodifier = this.CheckWeaponOnTarget(playerVessel, playerVessel.CurrentHeading, playerVessel.CurrentElevation, true, playerVessel.shipID, false);
            if (GameDataManager.gunsontargetmodifier == 0f)
            {
                this.SetMessageText("No Guns on Target");
                return;
            }
            if (playerVessel.submerged)
            {
                this.SetMessageText("Cannot fire gun when submerged");
                return;
            }
            bool starshell = currentAction == 4;
            // A star shell (code 4) comes from the secondary battery when the ship has one,
            // otherwise from the main battery.
            if (starshell)
            {
                currentAction = 0;
                if (playerVessel.hasSecondaryGuns)
                {
                    currentAction = 2;
                }
            }
            // After remapping, codes 0-1 fire the main battery and 2-3 fire the secondary battery.
            if (currentAction < 2)
            {
                // Unity pitches nose-down for a positive X rotation, so the elevation is negated
                // to aim upward along the yaw of bearing label 0.
                float localElevation = -playerVessel.CurrentElevation;
                GameObject modelProjectile = this.alliesProjectile;
                // The projectile prefab follows the player's navy: 1 selects the axis model and
                // any other value the allies model.
                if (GameDataManager.playerNavy == 1)
                {
                    modelProjectile = this.axisProjectile;
                }
                Quaternion fireRotation = Quaternion.Euler(localElevation, this.bearinglabels[0].transform.eulerAngles.y, 0f);
                this.FireGuns(playerVessel, modelProjectile, localElevation, fireRotation, playerVessel.gunSource, starshell);
                if (!starshell)
                {
                    this.ShotHistoryUpdate(playerVessel, playerVessel.CurrentElevation, playerVessel.gunSource);
                }
            }
            else if (currentAction < 4)
            {
                float elevation = -playerVessel.CurrentElevation;
                GameObject modelProjectile = this.alliesProjectile;
                if (GameDataManager.playerNavy == 1)
                {
                    modelProjectile = this.axisProjectile;
                }
                Quaternion rotation = Quaternion.Euler(elevation, this.bearinglabels[0].transform.eulerAngles.y, 0f);
                this.FireGuns(playerVessel, modelProjectile, elevation, rotation, playerVessel.secondaryGunSource, starshell);
                if (!starshell)
                {
                    this.ShotHistoryUpdate(playerVessel, playerVessel.CurrentElevation, playerVessel.secondaryGunSource);
                }
            }
            // Firing guns always reveals the ship and puts the combat AI into the engaged state.
            if (!playerVessel.detected)
            {
                playerVessel.detected = true;
            }
            if (!this.combatai.engaged)
            {
                this.combatai.engaged = true;
            }
        }
        else
        {
            // This default level rotation on bearing label 0 is replaced only by the air strike
            // cases, which point the aircraft the opposite way (+180).
            Quaternion strikeRotation = Quaternion.Euler(0f, this.bearinglabels[0].transform.eulerAngles.y, 0f);
            if ((currentAction > 5) && (currentAction < 10))
            {
                // Codes 6-9 pick torpedo type 1-4 and then share case 5. For example, code 8 gives
                // torpedoType 3.
                this.torpedoType = currentAction - 5;
                currentAction = 5;
            }
            switch (currentAction)
            {
                case 5:
                    // Mode 1 records one torpedo bearing per call and returns, leaving the HUD up
                    // so more bearings can be added before launching.
                    if (this.fireTorpedoes == 1)
                    {
                        GameDataManager.gunsontargetmodifier = this.CheckWeaponOnTarget(playerVessel, playerVessel.CurrentHeading, playerVessel.CurrentElevation, false, playerVessel.shipID, false);
                        if (GameDataManager.gunsontargetmodifier == 0f)
                        {
                            this.SetMessageText("No Torpedoes on Target");
                            this.fireTorpedoes = 0;
                            return;
                        }
                        // A modifier of -12 means the tubes are empty, and mode 0 leaves bearing
                        // placement.
                        if (GameDataManager.gunsontargetmodifier == -12f)
                        {
                            this.SetMessageText("Torpedo Tubes Empty");
                            this.fireTorpedoes = 0;
                            return;
                        }
                        // Slot torpedoNumber is filled before the counter is raised, so bearings
                        // occupy indices 0 to torpedoNumber-1 in the line, bearing, type and
                        // target arrays.
                        playerVessel.torpedoSource.torpedoLines[playerVessel.torpedoSource.torpedoNumber] = ObjectPoolManager.CreatePooled(this.torpedoLine, this.bearinglabels[0].transform.position, Quaternion.Euler(0f, this.bearinglabels[0].transform.eulerAngles.y, 0f));
                        playerVessel.torpedoSource.torpedoLines[playerVessel.torpedoSource.torpedoNumber].SetActive(true);
                        this.bearinglabels[1].SetActive(false);
                        playerVessel.torpedoSource.torpedoBearings[playerVessel.torpedoSource.torpedoNumber] = this.bearinglabels[0].transform.eulerAngles.y;
                        playerVessel.torpedoSource.torpedoTypePattern[playerVessel.torpedoSource.torpedoNumber] = this.torpedoType;
                        // The aim point takes the distance marker's X and Z with a fixed height of
                        // 1000.002.
                        playerVessel.torpedoSource.torpedoTargetLocations[playerVessel.torpedoSource.torpedoNumber] = new Vector3(this.distanceMarker.transform.position.x, 1000.002f, this.distanceMarker.transform.position.z);
                        playerVessel.torpedoSource.torpedoNumber++;
                        if ((playerVessel.lastTarget != null) && playerVessel.lastTarget.submerged)
                        {
                            // The index is torpedoNumber - 1 because the counter was already
                            // raised, so the flag marks the bearing just added.
                            playerVessel.torpedoSource.torpedoSubTarget[playerVessel.torpedoSource.torpedoNumber - 1] = true;
                        }
                        return;
                    }
                    // Mode 2 launches every recorded bearing at once. With no bearings set it
                    // returns with a message and stays in mode 2.
                    if (this.fireTorpedoes == 2)
                    {
                        if (playerVessel.torpedoSource.torpedoNumber == 0)
                        {
                            this.SetMessageText("No torpedo bearings set");
                            return;
                        }
                        for (int k = 0; k < playerVessel.torpedoSource.torpedoNumber; k++)
                        {
                            // The aiming lines are returned to the pool before launch. The cleanup
                            // at the end of DoAction skips this for code 5.
                            ObjectPoolManager.DestroyPooled(playerVessel.torpedoSource.torpedoLines[k]);
                        }
                        GameObject prefabTorp = null;
                        // The torpedo prefab follows the firing vessel's whichNavy, while guns and
                        // ASW weapons use GameDataManager.playerNavy.
                        if (playerVessel.whichNavy == 0)
                        {
                            prefabTorp = this.alliesTorpedo;
                        }
                        else
                        {
                            prefabTorp = this.axisTorpedo;
                        }
                        GameDataManager.followIJN = false;
                        for (int m = 0; m < playerVessel.torpedoSource.torpedoNumber; m++)
                        {
                            // Each bearing index gets its own SpawnTorpedo coroutine, so all
                            // torpedoes are spawned by coroutines that keep running after DoAction
                            // returns.
                            base.StartCoroutine(this.SpawnTorpedo(playerVessel, prefabTorp, m, 999.98f));
                        }
                        GameDataManager.currentProjectileType = 0;
                        this.followIJNButton.Hide(true);
                        this.fireTorpedoes = 0;
                        // A torpedo launch reveals a surfaced ship but leaves a submerged one
                        // hidden.
                        if (!playerVessel.detected && !playerVessel.submerged)
                        {
                            playerVessel.detected = true;
                        }
                    }
                    break;

                case 10:
                    // ASW weapons all read damage slot 26: a positive value means under repair and
                    // -10 means destroyed. Any other value allows firing.
                    if (playerVessel.damagesystem.damageArrayValues[26] > 0)
                    {
                        this.SetMessageText("Repairing Depth Charges");
                        return;
                    }
                    if (playerVessel.damagesystem.damageArrayValues[26] == -10)
                    {
                        this.SetMessageText("Depth Charges destroyed");
                        return;
                    }
                    {
                        // x is the depth where the charge explodes and y is the spawn height, at
                        // most 1000 (see GetASWDepth).
                        Vector2 aswDepth = this.GetASWDepth();
                        GameObject objectThrower = this.allies_DepthChargeArray;
                        if (GameDataManager.playerNavy == 1)
                        {
                            objectThrower = this.axis_DepthChargeArray;
                        }
                        // Depth charges drop at the ship's depth-charge mount, while the Hedgehog
                        // and Squid cases below place theirs at the ASW marker.
                        Vector3 chargePosition = new Vector3(playerVessel.shipData.depthChargeMount.position.x, aswDepth.y, playerVessel.shipData.depthChargeMount.position.z);
                        objectThrower = ObjectPoolManager.CreatePooled(objectThrower, chargePosition, playerObjectToModify.transform.rotation);
                        // Slerp with t = 1 returns the target rotation exactly, so only the yaw of
                        // the spawn rotation is kept and the charge array sits level.
                        objectThrower.transform.rotation = Quaternion.Slerp(objectThrower.transform.rotation, Quaternion.Euler(0f, objectThrower.transform.eulerAngles.y, 0f), 1f);
                        Projectile_DepthCharge charge = objectThrower.GetComponent<Projectile_DepthCharge>();
                        charge.dcExplodeDepth = aswDepth.x;
                        // In follow mode the camera is pulled in to distance 6 so the charges can
                        // be watched.
                        if (GameDataManager.followIJN)
                        {
                            ManualCameraZoom.distance = 6f;
                        }
                    }
                    break;

                case 11:
                    if (playerVessel.damagesystem.damageArrayValues[26] > 0)
                    {
                        this.SetMessageText("Repairing Hedgehog");
                        return;
                    }
                    if (playerVessel.damagesystem.damageArrayValues[26] == -10)
                    {
                        this.SetMessageText("Hedgehog destroyed");
                        return;
                    }
                    {
                        Vector2 aswDepth = this.GetASWDepth();
                        Vector3 hedgehogPosition = new Vector3(this.asw_marker.transform.position.x, aswDepth.y, this.asw_marker.transform.position.z);
                        GameObject hedgehog = ObjectPoolManager.CreatePooled(this.allies_HedgeHogArray, hedgehogPosition, Quaternion.identity);
                        hedgehog.transform.rotation = Quaternion.Slerp(hedgehog.transform.rotation, Quaternion.Euler(0f, playerObjectToModify.transform.eulerAngles.y, 0f), 1f);
                        Projectile_DepthCharge charge = hedgehog.GetComponent<Projectile_DepthCharge>();
                        charge.dcExplodeDepth = aswDepth.x;
                        // Of the three ASW weapons, only the Hedgehog sets the auto-advance timer.
                        autoNextTimer = 1f;
                        if (GameDataManager.followIJN)
                        {
                            ManualCameraZoom.distance = 6f;
                        }
                    }
                    break;

                case 12:
                    if (playerVessel.damagesystem.damageArrayValues[26] > 0)
                    {
                        this.SetMessageText("Repairing Squid");
                        return;
                    }
                    if (playerVessel.damagesystem.damageArrayValues[26] == -10)
                    {
                        this.SetMessageText("Squid destroyed");
                        return;
                    }
                    {
                        Vector2 aswDepth = this.GetASWDepth();
                        Vector3 squidPosition = new Vector3(this.asw_marker.transform.position.x, aswDepth.y, this.asw_marker.transform.position.z);
                        GameObject squid = ObjectPoolManager.CreatePooled(this.allies_SquidArray, squidPosition, Quaternion.identity);
                        squid.transform.rotation = Quaternion.Slerp(squid.transform.rotation, Quaternion.Euler(0f, playerObjectToModify.transform.eulerAngles.y, 0f), 1f);
                        Projectile_DepthCharge charge = squid.GetComponent<Projectile_DepthCharge>();
                        charge.dcExplodeDepth = aswDepth.x;
                        if (GameDataManager.followIJN)
                        {
                            ManualCameraZoom.distance = 6f;
                        }
                    }
                    break;

                case 13:
                    // Code 13 sends a strike from the ship's own air wing and needs at least one
                    // aircraft left in the current strike slot. The count drops by one per launch.
                    if (playerVessel.airwingsource.airStrikesAvailable[playerVessel.airwingsource.currentStrike] <= 0)
                    {
                        this.SetMessageText("No aircraft in Wing available");
                        return;
                    }
                    {
                        // Binocular view is closed first because the aircraft camera takes over
                        // the view.
                        if (ManualCameraZoom.binoculars)
                        {
                            this.CancelZoom();
                        }
                        playerVessel.airwingsource.airStrikesAvailable[playerVessel.airwingsource.currentStrike]--;
                        this.cancelprojectilebutton.active = true;
                        GameDataManager.currentProjectileType = 1;
                        this.followIJNButton.Hide(true);
                        // The aircraft is placed at bearing label 2 at the manager's start height
                        // and faces 180 degrees from that label's yaw.
                        strikeRotation = Quaternion.Euler(0f, this.bearinglabels[2].transform.eulerAngles.y + 180f, 0f);
                        GameObject strikeAircraft = ObjectPoolManager.CreatePooled(this.aircraftmanager.GetAircraftLaunched(playerVessel), new Vector3(this.bearinglabels[2].transform.position.x, this.aircraftmanager.startHeight, this.bearinglabels[2].transform.position.z), strikeRotation);
                        Vector3 launchDirection = base.transform.TransformDirection(base.transform.forward);
                        // Any velocity the pooled object carries is cleared before the launch
                        // force is applied in the aircraft's local frame.
                        strikeAircraft.GetComponent<Rigidbody>().velocity = Vector3.zero;
                        strikeAircraft.GetComponent<Rigidbody>().AddRelativeForce(launchDirection * this.aircraftmanager.aircraftSpeed);
                        // The spawned aircraft becomes the current projectile, with type 1, and
                        // the camera follows it from its own start distance with a value of 14.
                        GameDataManager.currentProjectile = strikeAircraft;
                        this.aircraftmanager.currentAirStrikeAircraft = strikeAircraft.GetComponent<Aircraft>();
                        this.aircraftmanager.currentAirStrikeAircraft.takeoffVessel = playerVessel;
                        this.AircraftCamera(strikeAircraft.transform, true, this.aircraftmanager.currentAirStrikeAircraft.startcameradist, 14f);
                        autoNextTimer = 4f;
                    }
                    break;

                case 14:
                    // Code 14 uses the land-based strike pool of the player's navy, so
                    // carrier-less ships can still call a strike.
                    if (((GameDataManager.playerNavy == 0) && (this.aircraftmanager.alliesAirStrikes == 0)) || ((GameDataManager.playerNavy == 1) && (this.aircraftmanager.axisAirStrikes == 0)))
                    {
                        this.SetMessageText("No aircraft available");
                        return;
                    }
                    {
                        if (ManualCameraZoom.binoculars)
                        {
                            this.CancelZoom();
                        }
                        int loadout = 0;
                        GameObject prefab = this.aircraftmanager.alliesStrikeAircraft;
                        if (GameDataManager.playerNavy == 0)
                        {
                            this.aircraftmanager.alliesAirStrikes--;
                            loadout = this.aircraftmanager.alliesStrikeLoadout;
                            // Using the last strike of the pool turns the land-based strike option
                            // off.
                            if (this.aircraftmanager.alliesAirStrikes == 0)
                            {
                                this.SetLandBasedStrikes(false);
                            }
                        }
                        else
                        {
                            this.aircraftmanager.axisAirStrikes--;
                            loadout = this.aircraftmanager.axisStrikeLoadout;
                            if (this.aircraftmanager.axisAirStrikes == 0)
                            {
                                this.SetLandBasedStrikes(false);
                            }
                            prefab = this.aircraftmanager.axisStrikeAircraft;
                        }
                        // The default is a high approach at 1005. Loadout 1 starts low at 1000.2.
                        // Speed is fixed at 65 for both.
                        this.aircraftmanager.startHeight = 1005f;
                        this.aircraftmanager.aircraftSpeed = 65f;
                        if (loadout == 1)
                        {
                            this.aircraftmanager.startHeight = 1000.2f;
                        }
                        this.cancelprojectilebutton.active = true;
                        GameDataManager.currentProjectileType = 1;
                        this.followIJNButton.Hide(true);
                        strikeRotation = Quaternion.Euler(0f, this.bearinglabels[2].transform.eulerAngles.y + 180f, 0f);
                        prefab = ObjectPoolManager.CreatePooled(prefab, new Vector3(this.bearinglabels[2].transform.position.x, this.aircraftmanager.startHeight, this.bearinglabels[2].transform.position.z), strikeRotation);
                        Vector3 launchDirection = base.transform.TransformDirection(base.transform.forward);
                        prefab.GetComponent<Rigidbody>().velocity = Vector3.zero;
                        prefab.GetComponent<Rigidbody>().AddRelativeForce(launchDirection * this.aircraftmanager.aircraftSpeed);
                        GameDataManager.currentProjectile = prefab;
                        this.aircraftmanager.currentAirStrikeAircraft = prefab.GetComponent<Aircraft>();
                        this.AircraftCamera(prefab.transform, true, this.aircraftmanager.currentAirStrikeAircraft.startcameradist, 14f);
                        autoNextTimer = 4f;
                    }
                    break;

                case 15:
                    // Air-wing status values used below: 0 means in the hangar, 1 being prepared
                    // on deck, 2 airborne. Preparing needs status 0.
                    if (playerVessel.airwingsource.airWingStatus[playerVessel.airwingsource.currentWing] != 0)
                    {
                        this.SetMessageText(this.aircraftmanager.airWingNames[playerVessel.airwingsource.currentWing] + " Wing already in the air");
                        return;
                    }
                    // Damage slot 11 blocks flight operations: positive means suspended, -10 means
                    // out of commission. A burning ship is also suspended. Cases 15 to 17 share
                    // these checks.
                    if (playerVessel.damagesystem.isBurning || (playerVessel.damagesystem.damageArrayValues[11] > 0))
                    {
                        this.SetMessageText("Air Operations suspended");
                        return;
                    }
                    if (playerVessel.damagesystem.damageArrayValues[11] == -10)
                    {
                        this.SetMessageText("Flight Deck out of commission");
                        return;
                    }
                    // The current wing goes on deck with the selected loadout, its aircraft are
                    // shown through SetAirwing, and the manager rechecks which air actions are
                    // allowed.
                    playerVessel.airwingsource.wingOnDeck = playerVessel.airwingsource.currentWing;
                    playerVessel.airwingsource.airWingStatus[playerVessel.airwingsource.currentWing] = 1;
                    playerVessel.airwingsource.airWingLoadout[playerVessel.airwingsource.currentWing] = playerVessel.airwingsource.currentLoadout;
                    playerVessel.airwingsource.SetAirwing(playerVessel.airwingsource.wingOnDeck, true, true);
                    this.aircraftmanager.CheckAirWingActions();
                    // lastActionTaken was set to 15 above, so this makes it 16, the launch action,
                    // as the next suggested step. Preparing a wing ends the player's turn.
                    playerVessel.lastActionTaken++;
                    GameDataManager.ActionDone = true;
                    GameDataManager.PlayersTurn = false;
                    autoNextTimer = 1f;
                    break;

                case 16:
                    if (playerVessel.damagesystem.isBurning || (playerVessel.damagesystem.damageArrayValues[11] > 0))
                    {
                        this.SetMessageText("Air Operations suspended");
                        return;
                    }
                    if (playerVessel.damagesystem.damageArrayValues[11] == -10)
                    {
                        this.SetMessageText("Flight Deck out of commission");
                        return;
                    }
                    // Launching needs a wing on deck (wingOnDeck not -1).
                    if (playerVessel.airwingsource.wingOnDeck == -1)
                    {
                        this.SetMessageText("Air Operations suspended");
                        return;
                    }
                    {
                        GameObject launchObject = ObjectPoolManager.CreatePooled(playerVessel.airwingsource.airWingLaunchObjects[playerVessel.airwingsource.wingOnDeck], playerVessel.airwingsource.catapultPosition.position, playerVessel.airwingsource.catapultPosition.rotation);
                        LaunchAircraft launcher = launchObject.GetComponent<LaunchAircraft>();
                        launcher.launchedAirwing = playerVessel.airwingsource;
                        // The launch object is spawned at the catapult transform, raised by the
                        // launcher's catapult height, then pushed with a fixed force of 50.
                        launchObject.transform.Translate(Vector3.up * launcher.catapultHeight);
                        Vector3 launchDirection = base.transform.TransformDirection(base.transform.forward);
                        launchObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
                        launchObject.GetComponent<Rigidbody>().AddRelativeForce(launchDirection * 50f);
                        // Clearing the deck and marking the wing airborne (2) lets the next wing
                        // be prepared and allows recovery with code 17.
                        playerVessel.airwingsource.wingOnDeck = -1;
                        playerVessel.airwingsource.airWingStatus[playerVessel.airwingsource.currentWing] = 2;
                        this.aircraftmanager.CheckAirWingActions();
                        // The strike slot is refilled to the full wing size, and action 13 is
                        // enabled and suggested so the wing can be sent on a strike. This case
                        // leaves PlayersTurn unchanged.
                        playerVessel.airwingsource.airStrikesAvailable[playerVessel.airwingsource.currentWing] = playerVessel.airwingsource.wingSize;
                        playerVessel.lastActionTaken = 13;
                        playerVessel.capableactions[13] = true;
                        autoNextTimer = 1f;
                    }
                    break;

                case 17:
                    if (playerVessel.damagesystem.isBurning || (playerVessel.damagesystem.damageArrayValues[11] > 0))
                    {
                        this.SetMessageText("Air Operations suspended");
                        return;
                    }
                    if (playerVessel.damagesystem.damageArrayValues[11] == -10)
                    {
                        this.SetMessageText("Flight Deck out of commission");
                        return;
                    }
                    // Recovery needs a clear deck and the current wing airborne (status 2), then
                    // returns it to the hangar (0).
                    if (playerVessel.airwingsource.wingOnDeck != -1)
                    {
                        this.SetMessageText("Flight Deck not clear");
                        return;
                    }
                    if (playerVessel.airwingsource.airWingStatus[playerVessel.airwingsource.currentWing] != 2)
                    {
                        this.SetMessageText(this.aircraftmanager.airWingNames[playerVessel.airwingsource.currentWing] + " Wing already in hanger");
                        return;
                    }
                    playerVessel.airwingsource.airWingStatus[playerVessel.airwingsource.currentWing] = 0;
                    this.aircraftmanager.CheckAirWingActions();
                    playerVessel.lastActionTaken = 15;
                    GameDataManager.ActionDone = true;
                    GameDataManager.PlayersTurn = false;
                    autoNextTimer = 1f;
                    break;

                case 18:
                    // Code 18 cancels a wing being prepared: the deck is cleared, status and
                    // loadout reset to 0, and the on-deck aircraft hidden.
                    if (playerVessel.airwingsource.wingOnDeck == -1)
                    {
                        this.SetMessageText("No Air Wing being prepared");
                        return;
                    }
                    playerVessel.airwingsource.wingOnDeck = -1;
                    playerVessel.airwingsource.airWingStatus[playerVessel.airwingsource.currentWing] = 0;
                    playerVessel.airwingsource.airWingLoadout[playerVessel.airwingsource.currentWing] = 0;
                    playerVessel.airwingsource.HideAirwing();
                    this.aircraftmanager.CheckAirWingActions();
                    playerVessel.lastActionTaken = 15;
                    GameDataManager.ActionDone = true;
                    GameDataManager.PlayersTurn = false;
                    autoNextTimer = 1f;
                    break;

                case 20:
                    // Depth runs from 0 (surface) to 4 (deepest), and each surface action rises
                    // one step. For example, from depth 2 to 1 the periscope goes up, and from 1
                    // to 0 the wake and bow wave come back and the scope goes down.
                    if (!playerVessel.submerged)
                    {
                        this.SetMessageText("Already on surface");
                        return;
                    }
                    playerVessel.submarineFunctions.currentDepth--;
                    playerVessel.surfacing = true;
                    if (playerVessel.submarineFunctions.currentDepth == 0)
                    {
                        playerVessel.wakeObject.SetActive(true);
                        playerVessel.bowwave.Play();
                        playerVessel.submarineFunctions.periWave.Stop();
                        playerVessel.wakedirection = 1;
                        playerVessel.wakeMoving = true;
                        playerVessel.submarineFunctions.enabled = true;
                        playerVessel.submarineFunctions.downScope = true;
                    }
                    if (playerVessel.submarineFunctions.currentDepth == 1)
                    {
                        playerVessel.submarineFunctions.enabled = true;
                        playerVessel.submarineFunctions.upScope = true;
                    }
                    playerVessel.moveAhead = true;
                    break;

                case 21:
                    // At depth 4 the dive is refused, and takenaction is reset to 0 so the refused
                    // order does not use the ship's action.
                    if (playerVessel.submarineFunctions.currentDepth == 4)
                    {
                        playerVessel.takenaction = 0;
                        this.SetMessageText("Already at maximum depth");
                        return;
                    }
                    playerVessel.submarineFunctions.currentDepth++;
                    playerVessel.diving = true;
                    // Leaving the surface (depth 1) swaps the bow wave for the periscope wave and
                    // raises the scope. Going to depth 2 lowers it and stops the periscope wave.
                    if (playerVessel.submarineFunctions.currentDepth == 1)
                    {
                        playerVessel.bowwave.Stop();
                        playerVessel.submarineFunctions.periWave.Play();
                        playerVessel.wakedirection = -1;
                        playerVessel.wakeMoving = true;
                        playerVessel.submarineFunctions.enabled = true;
                        playerVessel.submarineFunctions.upScope = true;
                    }
                    else if (playerVessel.submarineFunctions.currentDepth == 2)
                    {
                        playerVessel.submarineFunctions.enabled = true;
                        playerVessel.submarineFunctions.downScope = true;
                        playerVessel.submarineFunctions.periWave.Stop();
                    }
                    playerVessel.moveAhead = true;
                    break;

                case -1:
                    this.compressMove.gameObject.SetActive(false);
                    // moveAction selects a variant of the move: 1 surfaces, 2 dives, 3 lays smoke,
                    // and other values just move.
                    if (this.moveAction == 1)
                    {
                        if (!playerVessel.submerged)
                        {
                            this.SetMessageText("Already on surface");
                            return;
                        }
                        this.SurfaceSub(playerVessel);
                        if (ManualCameraZoom.binoculars)
                        {
                            this.CancelZoom();
                        }
                    }
                    else if (this.moveAction == 2)
                    {
                        if (playerVessel.submarineFunctions.currentDepth == 4)
                        {
                            playerVessel.takenaction = 0;
                            this.SetMessageText("Already at maximum depth");
                            return;
                        }
                        this.DiveSub(playerVessel);
                        if (ManualCameraZoom.binoculars)
                        {
                            this.CancelZoom();
                        }
                    }
                    this.combatai.shipsMoving = 0;
                    // With both the all-ships and compress toggles at state 0, only the active
                    // ship moves. Otherwise the order is copied to the whole fleet.
                    if ((this.allMove.StateNum == 0) && (this.compressMove.StateNum == 0))
                    {
                        playerVessel.currentTurnModifier = playerVessel.turnModifier;
                        this.MoveShip(playerVessel);
                        if (this.moveAction == 3)
                        {
                            // Laying smoke marks the ship as fully acted (2). Without smoke, a
                            // ship still smoking from an earlier turn has its smoke stopped.
                            playerVessel.takenaction = 2;
                            this.DeploySmoke(playerVessel);
                        }
                        else if (playerVessel.damagesystem.smokeCounter > 0)
                        {
                            this.StopSmoke(playerVessel);
                        }
                    }
                    else
                    {
                        // Setting the active ship to 1 keeps it below the limit of 2, so the loop
                        // below includes it along with every other player ship that has not yet
                        // acted.
                        playerVessel.takenaction = 1;
                        for (int n = GameDataManager.playervesselsonlevel.Length - 1; n >= 0; n--)
                        {
                            // A ship qualifies if takenaction is below 2 and it is not sinking,
                            // capsizing or disengaged. Each one receives the active ship's turn
                            // modifier and telegraph, and is then marked as acted (2).
                            if (((GameDataManager.playervesselsonlevel[n].takenaction < 2) && !GameDataManager.playervesselsonlevel[n].isSinking) && (!GameDataManager.playervesselsonlevel[n].isCapsizing && !GameDataManager.playervesselsonlevel[n].shipData.disengaged))
                            {
                                GameDataManager.playervesselsonlevel[n].currentTurnModifier = playerVessel.turnModifier;
                                GameDataManager.playervesselsonlevel[n].Telegraphvalue = playerVessel.Telegraphvalue;
                                // The rudder angle is copied only when damage slot 1 is zero, so
                                // other ships keep their own rudder setting.
                                if (GameDataManager.playervesselsonlevel[n].damagesystem.damageArrayValues[1] == 0)
                                {
                                    GameDataManager.playervesselsonlevel[n].RudderAngle = playerVessel.RudderAngle;
                                }
                                GameDataManager.playervesselsonlevel[n].takenaction = 2;
                                // Only ships whose damage system can smoke lay or stop smoke in a
                                // fleet move.
                                if (GameDataManager.playervesselsonlevel[n].damagesystem.canSmoke)
                                {
                                    if (this.moveAction == 3)
                                    {
                                        this.DeploySmoke(GameDataManager.playervesselsonlevel[n]);
                                    }
                                    else if (GameDataManager.playervesselsonlevel[n].damagesystem.smokeCounter > 0)
                                    {
                                        this.StopSmoke(GameDataManager.playervesselsonlevel[n]);
                                    }
                                }
                                this.MoveShip(GameDataManager.playervesselsonlevel[n]);
                            }
                        }
                        // A fleet move always ends the player's turn, while a single-ship move
                        // leaves PlayersTurn unchanged.
                        GameDataManager.PlayersTurn = false;
                    }
                    if (GameDataManager.followIJN)
                    {
                        this.skyobjectcenterer.ForceSkyboxPosition(playerVessel.transform);
                    }
                    autoNextTimer = 1f;
                    break;

                case 22:
                    // Leaving combat needs a forward speed (shipSpeed.z) of at least 1 unless
                    // submerged. On refusal the action is reset to move (-1) and the disengage
                    // button hidden.
                    if ((playerVessel.shipSpeed.z < 1f) && !playerVessel.submerged)
                    {
                        this.disengageButton.SetActive(false);
                        this.SetMessageText("Minimum 10kn required to leave combat");
                        GameDataManager.CurrentAction = -1;
                        return;
                    }
                    // A ship that leaves combat is put to sleep, hidden and counted in playersunk.
                    // This is how the check near the top can end the game once every ship is sunk
                    // or gone.
                    playerVessel.shipData.disengaged = true;
                    playerVessel.takenaction = 2;
                    playerVessel.SleepVessel();
                    playerVessel.wakeObject.SetActive(false);
                    playerVessel.shipData.disengaged = true;
                    playerVessel.gameObject.SetActive(false);
                    GameDataManager.playersunk++;
                    GameDataManager.ActionDone = true;
                    GameDataManager.PlayersTurn = false;
                    autoNextTimer = 1f;
                    break;

                case 19:
                    // Code 19 toggles between diving and surfacing based on the current state. The
                    // depth counter is not changed here.
                    if (playerVessel.submerged)
                    {
                        playerVessel.surfacing = true;
                        playerVessel.bowwave.Play();
                    }
                    else
                    {
                        playerVessel.diving = true;
                        playerVessel.bowwave.Stop();
                    }
                    playerVessel.wakeMoving = true;
                    break;

                case 23:
                    GameDataManager.ActionDone = true;
                    GameDataManager.PlayersTurn = false;
                    break;
            }
        }
        // Cleanup after a completed action: the HUD is closed, key bindings disabled, and every
        // vessel's lastRangeGiven reset to -1.
        playerHUDUp = false;
        this.keybindmanager.enabled = false;
        for (int i = 0; i < this.levelloadmanager.tacticalmap.allVesselsList.Length; i++)
        {
            this.levelloadmanager.tacticalmap.allVesselsList[i].shipData.lastRangeGiven = -1f;
        }
        // This test uses GameDataManager.CurrentAction, not the remapped local, so for a code 5
        // launch the lines already freed by case 5 are not freed again.
        if ((playerVessel.hasTorpedoes && (playerVessel.torpedoSource.torpedoNumber > 0)) && (GameDataManager.CurrentAction != 5))
        {
            for (int j = 0; j < playerVessel.torpedoSource.torpedoNumber; j++)
            {
                if (playerVessel.torpedoSource.torpedoLines[j] != null)
                {
                    ObjectPoolManager.DestroyPooled(playerVessel.torpedoSource.torpedoLines[j]);
                }
            }
        }
        // Moves do not count toward tracking a target.
        if (GameDataManager.CurrentAction != -1)
        {
            if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget != null)
            {
                // turnsOnTarget counts actions in a row against the same vessel. Three actions on
                // one target give 1, 2, 3, and switching to another vessel resets it to 1.
                if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.shipData.allVesselListIndex == GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTargetVesselTrackedPreviousTurnIndex)
                {
                    GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].turnsOnTarget++;
                }
                else
                {
                    GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].turnsOnTarget = 1;
                }
                // Both indices are taken from this.currentTarget, so the next comparison is made
                // against the target selected in the HUD.
                GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTargetVesselIndex = this.currentTarget.shipData.allVesselListIndex;
                GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTargetVesselTrackedPreviousTurnIndex = this.currentTarget.shipData.allVesselListIndex;
            }
        }
        this.asw_marker.SetActive(false);
        this.sonar_marker.SetActive(false);
        this.firecontrol.gameObject.SetActive(false);
        this.binoculars.gameObject.SetActive(false);
        this.cancelTurnButton.SetActive(false);
        this.splashHistoryButton.gameObject.SetActive(false);
        this.tacmapHUDbutton.SetActive(false);
        this.playerDataButton.SetActive(false);
        this.currentShipName.gameObject.SetActive(false);
        this.DismissAllSwitches();
        // The bearing tape stays up while the binoculars are in use.
        if (!ManualCameraZoom.binoculars)
        {
            this.SetBearingTape(false);
        }
        // All bearing labels are turned off, then labels 1-3 are turned off again with SetActive.
        foreach (GameObject bearinglabel in this.bearinglabels)
        {
            bearinglabel.active = false;
        }
        GameDataManager.freeLookMode = 1;
        this.bearinglabels[1].SetActive(false);
        this.bearinglabels[2].SetActive(false);
        this.bearinglabels[3].SetActive(false);
        // Resetting alreadychecked makes the torpedo source run its check again on the next turn.
        if (playerVessel.hasTorpedoes || playerVessel.hasAirWings)
        {
            playerVessel.torpedoSource.alreadychecked = false;
        }
    }

    /// <summary>
    /// Lays a smoke screen on the given ship. The smoke particle system is made once per ship,
    /// parented to it at the first funnel's local position, and reused after that.
    /// </summary>
    private void DeploySmoke(Vessel activeVessel)
    {
        if (activeVessel.damagesystem.smoke == null)
        {
            ParticleSystem system = UnityEngine.Object.Instantiate(this.database.shipSmokeScreen[0], activeVessel.transform.position, Quaternion.identity) as ParticleSystem;
            system.transform.parent = activeVessel.transform;
            system.transform.localPosition = activeVessel.damagesystem.funnelSmokeParticles[0].transform.localPosition;
            activeVessel.damagesystem.smoke = system;
            activeVessel.damagesystem.smokeScreenCollider = system.GetComponentInChildren<BoxCollider>();
        }
        activeVessel.damagesystem.isSmoking = true;
        activeVessel.damagesystem.smokedFor++;
        activeVessel.damagesystem.smokeScreenCollider.enabled = true;
        activeVessel.damagesystem.smoke.Play();
        // smokeCounter is set to 2 on each deploy. StopSmoke lowers it by one, so after a deploy a
        // move without smoke stops it (2 to 1), the next one stops it again (1 to 0), and then
        // nothing runs.
        activeVessel.damagesystem.smokeCounter = 2;
        // Laying smoke reveals the ship, and funnel smoke is turned off while the screen is
        // active.
        activeVessel.detected = true;
        this.VesselSetFunnelSmoke(activeVessel, false);
    }

    /// <summary>
    /// Turns off the smoke screen and its collider, clears the duration count and brings back the
    /// funnel smoke. It needs a smoke system made by DeploySmoke or VesselSetSmoke.
    /// </summary>
    private void StopSmoke(Vessel activeVessel)
    {
        activeVessel.damagesystem.isSmoking = false;
        activeVessel.damagesystem.smokedFor = 0;
        activeVessel.damagesystem.smoke.Stop();
        activeVessel.damagesystem.smokeScreenCollider.enabled = false;
        activeVessel.damagesystem.smokeCounter--;
        this.VesselSetFunnelSmoke(activeVessel, true);
    }

    /// <summary>
    /// Returns the nearest enemy submarine's depth as x (the explode depth) and that depth plus
    /// 0.5, capped at 1000, as y (the spawn height). For example, 998 gives (998, 998.5), and 999.7
    /// gives (999.7, 1000) because 1000.2 is capped.
    /// </summary>
    private Vector2 GetASWDepth()
    {
        Vector2 depths = Vector2.zero;
        float depth = this.GetNearestEnemySubDepth();
        depths.x = depth;
        depth += 0.5f;
        if (depth > 1000f)
        {
            depth = 1000f;
        }
        depths.y = depth;
        return depths;
    }

    /// <summary>
    /// Turns the smoke screen on or off for any ship, using the same steps as DeploySmoke and
    /// StopSmoke except that turning it on does not reveal the ship.
    /// </summary>
    public void VesselSetSmoke(Vessel activeVessel, bool on)
    {
        if (on)
        {
            if (activeVessel.damagesystem.smoke == null)
            {
                ParticleSystem system = UnityEngine.Object.Instantiate(this.database.shipSmokeScreen[0], activeVessel.transform.position, Quaternion.identity) as ParticleSystem;
                system.transform.parent = activeVessel.transform;
                system.transform.localPosition = activeVessel.damagesystem.funnelSmokeParticles[0].transform.localPosition;
                activeVessel.damagesystem.smoke = system;
                activeVessel.damagesystem.smokeScreenCollider = system.GetComponentInChildren<BoxCollider>();
            }
            activeVessel.damagesystem.isSmoking = true;
            activeVessel.damagesystem.smokedFor++;
            activeVessel.damagesystem.smokeScreenCollider.enabled = true;
            activeVessel.damagesystem.smoke.Play();
            activeVessel.damagesystem.smokeCounter = 2;
            this.VesselSetFunnelSmoke(activeVessel, false);
        }
        else
        {
            activeVessel.damagesystem.isSmoking = false;
            activeVessel.damagesystem.smokedFor = 0;
            activeVessel.damagesystem.smoke.Stop();
            activeVessel.damagesystem.smokeScreenCollider.enabled = false;
            activeVessel.damagesystem.smokeCounter--;
            this.VesselSetFunnelSmoke(activeVessel, true);
        }
    }

    /// <summary>
    /// Plays or stops every funnel smoke particle system on the ship. It is the opposite of the
    /// smoke screen: funnels stop while the screen is on.
    /// </summary>
    private void VesselSetFunnelSmoke(Vessel activeVessel, bool on)
    {
        for (int i = 0; i < activeVessel.damagesystem.funnelSmokeParticles.Length; i++)
        {
            if (on)
            {
                activeVessel.damagesystem.funnelSmokeParticles[i].Play();
            }
            else
            {
                activeVessel.damagesystem.funnelSmokeParticles[i].Stop();
            }
        }
    }
}
