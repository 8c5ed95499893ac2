using UnityEngine;

// Standard game functions handled here

public partial class UIFunctions : MonoBehaviour
{
    public GameObject        MainCamera;        // Self explanatory
    public GameObject[] bearinglabels;   // Label containing heading indicator
    public GameObject        distanceMarker;    // 3d cube object marker that shows the closest range of the ordinance
    public SpriteText shipclass;                // Class of the player's ship
    public Transform        directionFinder;   // Object used to calculate the heading a player's ship would need to be on to hit the target
    public UIStateToggleBtn binoculars;        // Our Binoculars on the UI
    public Material         tapeRange;         // Custom material that represents our tape - we can just modify our Y axis to represent scrolling the tape
    public Material         tapeBearingSolution;// Custom material that represents the bearing solution tape
    /// <summary>
    /// x is the lower limit and y the upper limit.
    /// </summary>
    public Vector2           elevationLimits;   // If the gun's current elevation is out of bounds, then reset it to the nearest limit
    public GameObject       elevationError;    // Pops up a sprite that tells the player that their elevation is out of those limits
    public static bool    autoHold;            // Checks if the ship should push to the turnBuffer
    /// <summary>
    /// Uses shipSpeed.z as speed. Returns 0 when the navy has no vessels or none with positive
    /// speed.
    /// </summary>
    public float GetMaxSpeed(int navy)
    {
        float maxSpeed = 0f;
        foreach (Vessel activeVessel in levelloadmanager.tacticalmap.allVesselsList)
        {
            if (activeVessel.whichNavy == navy)
            {
                if (activeVessel.shipSpeed.z > maxSpeed)
                {
                    maxSpeed = activeVessel.shipSpeed.z;
                }
            }
        }
        return maxSpeed;
    }

    public void SurfaceSub(Vessel activeVessel)
    {
        // Depth is lowered and clamped before the checks below. Calling this at depth 0 therefore
        // replays the surface effects.
        activeVessel.submarineFunctions.currentDepth--;

        if (activeVessel.submarineFunctions.currentDepth < 0)
        {
            activeVessel.submarineFunctions.currentDepth = 0;
        }

        activeVessel.surfacing = true;

        // Reaching the surface restarts the wake and bow wave, lowers the view and stops the
        // periscope wave.
        if (activeVessel.submarineFunctions.currentDepth == 0)
        {
            activeVessel.wakeObject.SetActive(true);
            activeVessel.bowwave.Play();
            activeVessel.wakedirection = 1;
            activeVessel.wakeMoving = true;
            activeVessel.submarineFunctions.enabled = true;
            activeVessel.submarineFunctions.downScope = true; // Downscope the player's view

            activeVessel.submarineFunctions.periWave.Stop();
            activeVessel.submarineFunctions.periWave.Clear();
        }

        // Depth 1 is periscope depth: the view goes up and the periscope wave plays.
        if (activeVessel.submarineFunctions.currentDepth == 1)
        {
            activeVessel.submarineFunctions.enabled = true;
            activeVessel.submarineFunctions.upScope = true; // Upscope the player's vision so they can see above the water
            activeVessel.submarineFunctions.periWave.Play();
        }
    }

    public void DiveSub(Vessel activeVessel)
    {
        // Checked before the increment, so crew are removed only when leaving the surface.
        if (activeVessel.submarineFunctions.currentDepth == 0) // If the submarine was on the water
        {
            activeVessel.damagesystem.RemoveCrew(); // Remove the crew if the player can't see.
        }

        activeVessel.submarineFunctions.currentDepth++;

        // Depth runs from 0 (surface) to 4, so diving at 4 stays at 4.
        if (activeVessel.submarineFunctions.currentDepth > 4)
        {
            activeVessel.submarineFunctions.currentDepth = 4;
        }

        activeVessel.diving = true;   // Diving has occured

        // Only depths 1 and 2 change visuals; depths 3 and 4 only set the diving flag.
        if (activeVessel.submarineFunctions.currentDepth == 1) // Hide the boat in the water
        {
            activeVessel.bowwave.Stop(); // No more foam
            activeVessel.wakedirection = -1; // Retract the track
            activeVessel.wakeMoving = true;
            activeVessel.submarineFunctions.enabled = true;
            activeVessel.submarineFunctions.upScope = true; // Retract View upward to under water level
        }
        else if (activeVessel.submarineFunctions.currentDepth == 2)
        {
            activeVessel.submarineFunctions.enabled = true;
            activeVessel.submarineFunctions.downScope = true; // Downward scope the view from normal to underwater
        }
    }

    public void MoveShip(Vessel activeVessel)
    {

        CheckGuns(activeVessel);
        CheckTorps(activeVessel); // Checkers to see if they've fired their weapons

        // Illumination counts down once per move. Visual range is restored only when it reaches 0.
        if (activeVessel.shipData.isIlluminated > 0)
        {
            activeVessel.shipData.isIlluminated--;

            if (activeVessel.shipData.isIlluminated == 0) // Reset illumination
            {
                activeVessel.shipData.visualRange = LevelLoadManager.visualRange;
            }
        }

        if (activeVessel.hasAirWings)
        {
            for (int i = 0; i < activeVessel.airwingsource.airWingStatus.Length; i++)
            {
                // Status 3 becomes 2 every move.
                if (activeVessel.airwingsource.airWingStatus[i] == 3) // Refuel airplanes
                {
                    activeVessel.airwingsource.airWingStatus[i] = 2;
                }
            }

        }

        // Handle Ahead controls.

        float engDamage = activeVessel.damagesystem.damageArrayValues[0];

        if (engDamage == 0) // Undamaged
        {
            activeVessel.aheadModifier = 1f;
        }
        else if (engDamage == 1) // Minor damage
        {
            activeVessel.aheadModifier = 0.8f;
        }
        else if (engDamage == 2) // Damaged
        {
            activeVessel.aheadModifier = 0.6f;
        }
        else if (engDamage == 3) // Badly damaged
        {
            activeVessel.aheadModifier = 0.4f;
        }
        else if (engDamage == 4) // Barely operational
        {
            activeVessel.aheadModifier = 0.2f;
        }
        else // Inoperative
        {
            activeVessel.aheadModifier = 0f;
        }

        // ASW hunting overrides the engine damage tier, even an inoperative one, with a fixed 0.3.
        if (activeVessel.shipData.aswHunt)
        {
            activeVessel.aheadModifier = 0.3f; // 3kts is the cruising depth search speed.
        }

        if (activeVessel.aheadModifier < 0)
        {
            activeVessel.aheadtimer = 0f;
        }

        // Handle Rudder control

        engDamage = activeVessel.damagesystem.damageArrayValues[1];

        if (engDamage == 0) // Undamaged
        {
            activeVessel.rudderModifier = 1f;
        }
        else if (engDamage == 1) // Minor damage
        {
            activeVessel.rudderModifier = 0.8f;
        }
        else if (engDamage == 2) // Damaged
        {
            activeVessel.rudderModifier = 0.6f;
        }
        else if (engDamage == 3) // Badly damaged
        {
            activeVessel.rudderModifier = 0.4f;
        }
        else if (engDamage == 4) // Barely operational
        {
            activeVessel.rudderModifier = 0.2f;
        }
        else // Inoperative
        {
            activeVessel.rudderModifier = 0f;
        }

        // A diving or surfacing submarine spends its move on the depth change and does not
        // advance.
        if (!activeVessel.diving && !activeVessel.surfacing) // If the submarine is not using the maneuvering room
        {
            activeVessel.moveAhead = true;
        }

        // Counted once per call, so calling this twice for one vessel counts it twice.
        combatai.shipsMoving++;
        activeVessel.numberOfMoves = 1;
    }

    public float GetNearestEnemySubDepth()
    {
        Vector3 playerPos = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position;
        // Only submerged enemies closer than 500 units count, and the nearest one wins.
        float nearestDistance = 500f;
        float distance = 500f;
        int nearestSlot = 0;

        for (int i = 0; i < GameDataManager.enemyvesselsonlevel.Length; i++)
        {
            if (GameDataManager.enemyvesselsonlevel[i].submerged)
            {
                distance = Vector3.Distance(playerPos, GameDataManager.enemyvesselsonlevel[i].transform.position);

                if (distance < 500f)
                {
                    if (distance < nearestDistance)
                    {
                        nearestDistance = distance;
                        nearestSlot = i;
                    }
                }
            }
        }

        // Sentinel returned when no submerged enemy is strictly within 500 units.
        float depth = 999.8f;

        if (nearestDistance < 500f)
        {
            // depthTiers is indexed by currentDepth, so it needs an entry for every depth up to 4.
            depth = GameDataManager.enemyvesselsonlevel[nearestSlot].submarineFunctions.depthTiers[GameDataManager.enemyvesselsonlevel[nearestSlot].submarineFunctions.currentDepth];

            // Chance to break off is currentDepth * 0.08, so 24% at depth 3 and 32% at depth 4.
            // The roll at depth 1 can pass, but only depths above 1 set the disengage flags.
            // Calling this method therefore changes enemy state.
            if (Random.value < GameDataManager.enemyvesselsonlevel[nearestSlot].submarineFunctions.currentDepth * 0.08f)
            {
                if (GameDataManager.enemyvesselsonlevel[nearestSlot].submarineFunctions.currentDepth > 1)
                {
                    GameDataManager.enemyvesselsonlevel[nearestSlot].shipData.disengage = true;
                    GameDataManager.enemyvesselsonlevel[nearestSlot].submarineFunctions.canDisangage = true;
                }
            }
        }

        return depth;
    }

    public void SolutionUpdate()
    {
        if (GameDataManager.startRender)
        {
            return;
        }  // No action while the scenario is starting up - This just stops this from overloading on startup.

        if (USNactionTextlocal.Text != string.Empty)
        {
            if (!USNactionTextlocal.Text.Contains("Sinking"))
            {
                ClearMessageText();
            } // Clear the message unless it reports a sinking
        }

        float tapeOffsetDisplayPos = 0f;
        float tapeOffsetCalcPos = 0f;

        if (GameDataManager.CurrentAction == -1) // If the player is wanting to move their ship
        {
            // Rudder slider 0 to 1 maps to -30 to +30 degrees. The readout rounds to the nearest
            // 5, so a value of 0.7 gives 12, shown as 10.
            float rudderAngle = 60f * (-0.5f + RudderSlider.Value);

            tapeOffsetCalcPos = rudderAngle;
            tapeOffsetDisplayPos = tapeOffsetCalcPos;

            GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].RudderAngle = rudderAngle;
            HeadingDisplay[0].Text = string.Format("{0:0}", Mathf.Round(tapeOffsetDisplayPos / 5f) * 5f) + "$"; // Change the heading displays texts
            return;
        }

        // Ships without guns return here, except during aircraft actions 13 and 14 or when the
        // class is "Type XXI".
        if (!GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasGuns && GameDataManager.CurrentAction != 13 && GameDataManager.CurrentAction != 14 && GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.shipclass != "Type XXI") // Aircraft are allowed to update their bearings
        {
            return; // No controls if you don't have guns.
        }

        if (GameDataManager.CurrentAction < 10)
        {
            // Bearing read from the solution tape's vertical texture offset; the sign is inverted,
            // so an offset of -0.1 gives about 76.7. For actions 10 and above the heading stays 0
            // here.
            tapeOffsetCalcPos = 767.26f * -tapeBearingSolution.GetTextureOffset("_MainTex").y;
        }

        // Elevation read from the range tape's vertical texture offset: 63.991 * y - 0.3054. For
        // example, y = 0.5 gives about 31.69.
        float tapeOffShip = (63.991f * (tapeRange.GetTextureOffset("_MainTex").y)) - 0.30540f; // Get the offset of our tapes to be compared against the ship
        
        tapeOffsetDisplayPos = tapeOffsetCalcPos;

        // Only the readout is wrapped to 0-360, so -30 shows as 330. The stored heading keeps the
        // signed value.
        if (tapeOffsetCalcPos < 0f)
        {
            tapeOffsetDisplayPos = 360f + tapeOffsetCalcPos;
        }

        if (GameDataManager.CurrentAction == 13 || GameDataManager.CurrentAction == 14) // If bearing is being changed by a player's plane
        {
            if (GameDataManager.HUDActive)
            {
                // Airplanes can rotate 360 degrees if they want.

                float elevationAngle = 10f * (-0.5f + ElevationSliderAircraft.Value);
                float heading = 360f * (-0.5f + HeadingSliderAircraft.Value);

                // Places the label elevationAngle units ahead of the camera target, keeping its
                // own height.
                Vector3 globalForward = ManualCameraZoom.target.TransformPoint(0f, 0f, elevationAngle);
                Quaternion steerTowardsDirection = Quaternion.Euler(0f, heading, 0f);
                bearinglabels[2].transform.position = new Vector3(globalForward.x, bearinglabels[2].transform.position.y, globalForward.z);
                // Slerp with t = 1 returns the target rotation exactly, so the starting rotation
                // has no effect here or in the similar calls below.
                bearinglabels[2].transform.rotation = Quaternion.Slerp(base.transform.rotation, steerTowardsDirection, 1f);

                GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].CurrentAircraftHeading = HeadingSliderAircraft.Value;
                GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].CurrentAircraftElevation = ElevationSliderAircraft.Value;
                return;
            }
        }

        float distanceFromShip = 5f; // Clamp distanceFromShip value

        if (GameDataManager.CurrentAction == 0 || GameDataManager.CurrentAction == 1) // Main guns
        {
            elevationLimits = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.elevationRange;
            // Range is a quadratic in elevation, scaled by the gun's maxRange. At elevation 20 the
            // factor is -0.16 + 0.82 - 0.0055 = 0.6545, so 65.45% of maxRange. It peaks near
            // elevation 51.25 at about 1.045 and falls off beyond that. It is computed before the
            // elevation clamp below, so an out-of-limit elevation still places the marker from the
            // unclamped value.
            distanceFromShip = (-0.0004f * (tapeOffShip * tapeOffShip) + 0.041f * tapeOffShip - 0.0055f) * GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.maxRange;
        }
        else if (GameDataManager.CurrentAction == 2 || GameDataManager.CurrentAction == 3) // Secondary guns
        {
            elevationLimits = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.elevationRange;
            distanceFromShip = (-0.0004f * (tapeOffShip * tapeOffShip) + 0.041f * tapeOffShip - 0.0055f) * GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.maxRange;
        }
        else if (GameDataManager.CurrentAction == 4) // Flak
        {

            if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasSecondaryGuns)
            {
                elevationLimits = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.elevationRange;
                distanceFromShip = (-0.0004f * (tapeOffShip * tapeOffShip) + 0.041f * tapeOffShip - 0.0055f) * GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.maxRange;
            }
            else
            {
                elevationLimits = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.elevationRange;
                distanceFromShip = (-0.0004f * (tapeOffShip * tapeOffShip) + 0.041f * tapeOffShip - 0.0055f) * GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.maxRange;
            }
        }

        // The marker never sits closer than 5 units, even when the polynomial goes negative at low
        // elevations.
        if (GameDataManager.CurrentAction < 5) // Moves the distance marker from the gun, which shows how far the ship's gun range is until it is hit by the one on the end of the barrels
        {
            if (distanceFromShip < 5)
            {
                distanceFromShip = 5;
            }

            distanceMarker.transform.localPosition = new Vector3(0, 0, distanceFromShip);
        }
        
        // Exactly at a limit counts as out of range. For actions 5 and above, the limits are
        // whatever was last assigned, because this method does not reset the field.
        if (tapeOffShip >= elevationLimits.y) // Check if the elevation is out of range.
        {
            tapeOffShip = elevationLimits.y;
            ElevationDisplay.SetColor(Color.red);
            elevationError.SetActive(true);
        }
        else if (tapeOffShip <= elevationLimits.x) // Check if the elevation is too low for the selected gun.
        {
            tapeOffShip = elevationLimits.x;
            ElevationDisplay.SetColor(Color.red);
            elevationError.SetActive(true);
        }
        else // Gun is functioning normally
        {
            ElevationDisplay.SetColor(new Color32(210, 234, 188, 255));
            elevationError.SetActive(false);
        }

        GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].CurrentHeading = tapeOffsetCalcPos; // Finally record the numbers
        GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].CurrentElevation = tapeOffShip;

        string shipForwardOffset = string.Format("{0:0.0}", tapeOffsetDisplayPos); // Change the display numbers to something that the player can see
        string elevationOffset = string.Format("{0:0.0}", tapeOffShip);

        ElevationDisplay.Text = elevationOffset + "$"; // Display the elevation offset
        HeadingDisplay[1].Text = shipForwardOffset + "$"; // Display the bearing offset
        HeadingDisplay[2].Text = shipForwardOffset + "$";

        // Final data recording

        if (GameDataManager.CurrentAction == 0 || GameDataManager.CurrentAction == 1) // Main battery
        {
            GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.currentHeading = tapeOffsetCalcPos;
            GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.currentElevation = tapeOffShip;
        }
        else if (GameDataManager.CurrentAction == 2 || GameDataManager.CurrentAction == 3) // Secondary battery
        {
            GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.currentHeading = tapeOffsetCalcPos;
            GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.currentElevation = tapeOffShip;
        }
        else if (GameDataManager.CurrentAction == 4) // Flak or main battery if they don't have secondary guns
        {
            if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasSecondaryGuns)
            {
                GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.currentHeading = tapeOffsetCalcPos;
                GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.currentElevation = tapeOffShip;
            }
            else
            {
                GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.currentHeading = tapeOffsetCalcPos;
                GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.currentElevation = tapeOffShip;
            }
        }
        else if (GameDataManager.CurrentAction == 5 || GameDataManager.CurrentAction == 6) // Torpedoes
        {
            GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].torpedoSource.currentHeading = tapeOffsetCalcPos;
            GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].torpedoSource.currentElevation = tapeOffShip;
        }

        if (GameDataManager.CurrentAction > 4)
        {
            ElevationDisplay.Text = string.Empty; // Elevation isn't altered for torpedoes, no need to show this here.
        }

        if (GameDataManager.HUDActive && GameDataManager.CurrentAction != -1) // if we're in HUD view and the ship isn't being asked to move
        {

            Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];

            Quaternion steerTowardsDirection = Quaternion.Euler(0f, activeVessel.transform.eulerAngles.y + tapeOffsetCalcPos, 0f);
            bearinglabels[0].transform.rotation = activeVessel.transform.rotation;
            bearinglabels[0].transform.rotation = Quaternion.Slerp(base.transform.rotation, steerTowardsDirection, 1f);

            int weaponToCheck = 0;

            if (GameDataManager.CurrentAction == 5) // Torpedoes
            {
                weaponToCheck = 2;
            }
            else if (GameDataManager.CurrentAction == 2 || GameDataManager.CurrentAction == 3) // Secondary guns
            {
                weaponToCheck = 1;
            }
            else if (GameDataManager.CurrentAction == 4)
            {
                if (activeVessel.hasSecondaryGuns) // Weapon is flak
                {
                    weaponToCheck = 1;
                }
            }

            // Called with aimAt true, so the mounts and rangefinders are turned to the solution as
            // a side effect.
            float onTarget = CheckWeaponOnTarget(activeVessel, activeVessel.CurrentHeading, activeVessel.CurrentElevation, false, weaponToCheck, true);

            // bearinglabels[1] marks the on-target state and bearinglabels[3] marks the off-target
            // state.
            if (onTarget == 0) // If our guns aren't on target, then make our leading line unactive.
            {
                bearinglabels[1].SetActive(false);
                bearinglabels[3].SetActive(true);
            }
            else
            {
                bearinglabels[1].SetActive(true);
                bearinglabels[3].SetActive(false);
            }

            if (GameDataManager.CurrentAction == -1) // Setup phase
            {
                bearinglabels[1].SetActive(true);
                bearinglabels[3].SetActive(false);
            }

            // Stores elevation as a 0-1 slider fraction over 45 degrees, so 22.5 gives 0.5.
            GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastSliderValues.y = activeVessel.CurrentElevation / 45f;

        }
        else
        {
            Quaternion steerTowardsDirection = Quaternion.Euler(0f, 0f, 0f);
            bearinglabels[2].transform.rotation = Quaternion.Slerp(base.transform.rotation, steerTowardsDirection, 1f);
            bearinglabels[0].transform.rotation = Quaternion.Slerp(base.transform.rotation, steerTowardsDirection, 1f);
        }
    }

    void RudderUpdate()
    {

        ElevationDisplay.Text = string.Empty;
        // Slider 0 to 1 maps to -15 to +15.
        float tapeOffsetCalcPos = 30f * (-0.5f + HeadingSlider.Value);
        float tapeOffsetDisplayPos = tapeOffsetCalcPos;

        if (tapeOffsetCalcPos < 0f)
        {
            tapeOffsetDisplayPos = 360f + tapeOffsetCalcPos;
        }
        string shipForwardOffset = string.Format("{0:0.0}", tapeOffsetDisplayPos);

    }

    public float CheckWeaponOnTarget(Vessel activevessel, float rotation, float elevation, bool fireguns, int weaponToCheck, bool aimAt)
    {
        // Vessels with an empty damage array never report a weapon on target.
        if (activevessel.damagesystem.damageArrayValues.Length == 0)
        {
            return 0;
        } // If they don't have any guns (or submarines)

        // Reallocated on every call, so mount slots must stay below 20. A 1 marks a mount on
        // target in this call only.
        gunfiringpattern = new int[20];

        float rotationAngle = rotation;
        float gunsOnTarget = 0f;
        int gunSlot = 0;

        // For player ships the current action overrides the weaponToCheck argument. Actions 0-1
        // mean main guns, 2-3 secondaries, and 4 the secondaries if fitted, otherwise main guns.
        // Action 5 means torpedoes.
        if (activevessel.playercontrolled) // Player controlled ship - they don't know a weapon is being used
        {
            if (GameDataManager.CurrentAction < 2)
            {
                weaponToCheck = 0;
            }
            else if (GameDataManager.CurrentAction < 4)
            {
                weaponToCheck = 1;
            }
            else if (GameDataManager.CurrentAction == 4)
            {
                weaponToCheck = 0;

                if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasSecondaryGuns)
                {
                    weaponToCheck = 1;
                }
            }
            else if (GameDataManager.CurrentAction == 5)
            {
                weaponToCheck = 2;
            }
        }

        if (weaponToCheck == 0) // Main guns
        {

            if (!activevessel.hasGuns)
            {
                return 0;
            }

            float gunCalibre = 0;
            float shellReach = 0.1f;

            gunCalibre = activevessel.gunSource.gunCalibre;

            if (activevessel.damagesystem.damageArrayValues.Length > 0)
            {
                for (int i = 0; i < activevessel.gunSource.rangeFinders.Length; i++)
                {
                    if (activevessel.damagesystem.damageArrayValues[3 + i] >= 0 && aimAt) // Aligning the rangefinder modes
                    {
                        activevessel.gunSource.rangeFinders[i].transform.localRotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(0, rotationAngle, 0), 1);
                    }
                }
            }

            activevessel.gunSource.totalGunsOnTarget = 0;

            foreach (Transform item in activevessel.gunSource.gunMounts)
            {
                // Only mounts whose damage entry at slot + 12 is exactly 0 are considered. Any
                // other value skips the mount, but gunSlot still advances.
                if (activevessel.damagesystem.damageArrayValues.Length > 0 && activevessel.damagesystem.damageArrayValues[gunSlot + 12] == 0)
                {
                    bool gunOnTarget = false; // Are the guns pointing towards the enemy ship?

                    if (item.name == "gund")
                    {
                        // A "gund" mount is on target inside its train arc [x, y] or inside the
                        // mirrored arc [-y, -x]. For example, x = 30 and y = 150 also covers -150
                        // to -30.
                        if ((rotation >= activevessel.gunSource.trainAngles[gunSlot].x && rotation <= activevessel.gunSource.trainAngles[gunSlot].y) && activevessel.gunSource.gunsReloadStatus[gunSlot] >= 0) // Is the turret facing the enemy ship - is this turret ready to actually fire
                        {
                            gunOnTarget = true;
                        }

                        if ((rotation >= -activevessel.gunSource.trainAngles[gunSlot].y && rotation <= -activevessel.gunSource.trainAngles[gunSlot].x && activevessel.gunSource.gunsReloadStatus[gunSlot] >= 0)) // Mirrored check for the other side of the ship
                        {
                            gunOnTarget = true;
                        }
                    }
                    else
                    {  
                        // Other mounts use the arc's central angle z to choose the rule. Below 10
                        // the bearing must lie inside [x, y]; above 170 it must lie outside, at y
                        // or beyond, or at x or below. A mount with z from 10 to 170 is never on
                        // target here.
                        if (activevessel.gunSource.trainAngles[gunSlot].z < 10) // Use our default firing angles
                        {
                            if ((rotation >= activevessel.gunSource.trainAngles[gunSlot].x && rotation <= activevessel.gunSource.trainAngles[gunSlot].y) && activevessel.gunSource.gunsReloadStatus[gunSlot] >= 0) // Is the turret facing the enemy ship - is this turret ready to actually fire
                            {
                                gunOnTarget = true;
                            }
                        }
                        else if (activevessel.gunSource.trainAngles[gunSlot].z > 170f) // 180 degree turret
                        {
                            if (rotation >= activevessel.gunSource.trainAngles[gunSlot].y || rotation <= activevessel.gunSource.trainAngles[gunSlot].x)
                            {
                                if (activevessel.gunSource.gunsReloadStatus[gunSlot] >= 0)
                                {
                                    gunOnTarget = true;
                                }
                            }
                        }
                    }

                    // totalGunsOnTarget sums loaded barrels, while gunsOnTarget counts mounts.
                    if (gunOnTarget && activevessel.gunSource.numberOfLoadedBarrels[gunSlot] > 0 && activevessel.gunSource.gunsReloadStatus[gunSlot] > -1)
                    {
                        gunfiringpattern[gunSlot] = 1;
                        activevessel.gunSource.totalGunsOnTarget += activevessel.gunSource.numberOfLoadedBarrels[gunSlot];

                        // Submerged vessels keep their main guns still while they are still
                        // counted as on target.
                        if (!activevessel.submerged && aimAt) // Don't bother rotating guns we can't see and as long as these guns are meant to be rotated
                        {
                            item.transform.localRotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(0, rotationAngle, 0), 1f);
                            // The elevation is negated because a positive rotation about Unity's X
                            // axis pitches the barrel down.
                            activevessel.gunSource.gunBarrels[gunSlot].transform.localRotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(-elevation, 0f, 0f), 1f);
                        }
                        gunsOnTarget++;

                        if (fireguns) // If the player has issued a fire order
                        {
                            // Firing empties every loaded barrel on the mount.
                            activevessel.gunSource.numberOfLoadedBarrels[gunSlot] -= activevessel.gunSource.numberOfLoadedBarrels[gunSlot];
                            activevessel.gunSource.totalShellsFired = 0;
                        }
                    }
                    else if (activevessel.gunSource.numberOfLoadedBarrels[gunSlot] > 0 && activevessel.gunSource.gunsReloadStatus[gunSlot] >= 0 && aimAt) // Reset the gun rotation, if visible
                    {
                        // Mounts that are loaded but out of arc return to their central train
                        // angle with zero elevation.
                        float centralAngle = activevessel.gunSource.trainAngles[gunSlot].z;
                        item.transform.localRotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(0, centralAngle, 0), 1f);
                        activevessel.gunSource.gunBarrels[gunSlot].transform.localRotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(0f, 0f, 0f), 1f);
                    }
                }
                gunSlot++;
            }

            // Fraction of mounts on target: 3 of 4 mounts gives 0.75. The divisor counts every
            // mount, including damaged ones. With no mounts this is 0f / 0, which in float
            // arithmetic is NaN, not 0.
            gunsOnTarget = gunsOnTarget / gunSlot;
        }
        else if (weaponToCheck == 1) // Secondary guns
        {
            if (!activevessel.hasSecondaryGuns)
            {
                return 0;
            } // Can they use 5 inchers?

            float gunCalibre = 0;
            float shellReach = 0.1f;
            gunCalibre = activevessel.secondaryGunSource.gunCalibre;

            foreach (Transform item in activevessel.gunSource.rangeFinders)
            {
                if (aimAt) // Aligning the rangefinder modes
                {
                    item.transform.localRotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(0, rotationAngle, 0), 1);
                }
            }
            activevessel.secondaryGunSource.totalGunsOnTarget = 0;

            foreach (Transform item in activevessel.secondaryGunSource.gunMounts)
            {
                bool isGunDead = true;

                // Damage entries 20 and 21 remove "gunp" and "guns" mounts. Mounts with other
                // names ignore damage on this path.
                if (activevessel.damagesystem.damageArrayValues[20] != 0 && item.name == "gunp")
                {
                    isGunDead = false;
                }
                else if (activevessel.damagesystem.damageArrayValues[21] != 0 && item.name == "guns")
                {
                    isGunDead = false;
                }
                else
                {

                    bool gunOnTarget = false; // Are the guns pointing towards the enemy ship?
                    // Only side guns

                    if (rotation >= activevessel.secondaryGunSource.trainAngles[gunSlot].x && rotation <= activevessel.secondaryGunSource.trainAngles[gunSlot].y && activevessel.secondaryGunSource.gunsReloadStatus[gunSlot] >= 0) // Is the turret facing the enemy ship - is this turret ready to actually fire
                    {
                        gunOnTarget = true;
                    }

                    if (gunOnTarget && activevessel.secondaryGunSource.numberOfLoadedBarrels[gunSlot] > 0 && activevessel.secondaryGunSource.gunsReloadStatus[gunSlot] > -1)
                    {
                        gunfiringpattern[gunSlot] = 1;
                        activevessel.secondaryGunSource.totalGunsOnTarget += activevessel.secondaryGunSource.numberOfLoadedBarrels[gunSlot];

                        if (aimAt) // Don't bother rotating guns we can't see
                        {
                            item.transform.localRotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(0, rotationAngle, 0), 1f);
                            activevessel.secondaryGunSource.gunBarrels[gunSlot].transform.localRotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(-elevation, 0f, 0f), 1f);
                        }
                        gunsOnTarget++;

                        if (fireguns) // If the player has issued a fire order
                        {
                            activevessel.secondaryGunSource.numberOfLoadedBarrels[gunSlot] -= activevessel.secondaryGunSource.numberOfLoadedBarrels[gunSlot];
                            activevessel.secondaryGunSource.totalShellsFired = 0;
                        }
                    }
                    else if (activevessel.secondaryGunSource.numberOfLoadedBarrels[gunSlot] > 0 && activevessel.secondaryGunSource.gunsReloadStatus[gunSlot] >= 0 && aimAt) // Reset the gun rotation, if visible
                    {
                        float centralAngle = activevessel.secondaryGunSource.trainAngles[gunSlot].z;
                        item.transform.localRotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(0, centralAngle, 0), 1f);
                        activevessel.secondaryGunSource.gunBarrels[gunSlot].transform.localRotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(0f, 0f, 0f), 1f);
                    }
                }
                gunSlot++;
            }
            gunsOnTarget = gunsOnTarget / gunSlot;
        }
        else if (weaponToCheck == 2) // Torpedoes
        {
            int numberOfTorps = 0;
            bool notTheFirstTorpedo = false;

            if (!activevessel.hasTorpedoes)
            {
                return 0;
            }

            if (!activevessel.playercontrolled) // AI-controlled ships use the automatic firing mode
            {
                fireTorpedoes = 100;
            }

            foreach (Transform item in activevessel.torpedoSource.torpedoLaunchers)
            {
                bool torpedoesReady = true;

                // Damage entries 22 and 23 disable "torphp" and "torphs" by name whatever their
                // slot.
                if (activevessel.damagesystem.damageArrayValues[22] != 0 && item.name == "torphp")
                {
                    torpedoesReady = false;
                }
                else if (activevessel.damagesystem.damageArrayValues[23] != 0 && item.name == "torphs")
                {
                    torpedoesReady = false;
                }
                else if (activevessel.damagesystem.damageArrayValues[gunSlot + 22] != 0 && activevessel.torpedoSource.torpedoLaunchers.Length < 3)
                {
                    torpedoesReady = false;
                }
                else if (activevessel.torpedoSource.torpedoReloadStatus[gunSlot] >= 0)
                {
                    float tubeAngle = 0f;

                    if (activevessel.torpedoSource.flipTubes)
                    {
                        tubeAngle = 180f;
                    }

                    if (aimAt) // Torpedo tubes face forwards by default, or aft when flipped
                    {
                        item.transform.localRotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(0, tubeAngle, 0), 1);
                    }

                    // Launcher sectors by bearing: "torpf" from -45 to 45, "torphs"/"torpd" from
                    // 45 to 135, "torphp"/"torpd" from -135 to -45, "torpr" at 135 or beyond
                    // either side. Because the branches are else-if, a bearing of exactly 45 or
                    // -45 goes to the forward test first.
                    if (rotation >= -45f && rotation <= 45f && item.name == "torpf")
                    {
                        numberOfTorps += activevessel.torpedoSource.numberOfLoadedTubes[gunSlot];

                        // Manual mode fires at most one torpedo per call. Only the first loaded
                        // matching tube is decremented, and notTheFirstTorpedo blocks the rest.
                        if (fireTorpedoes == 1 && activevessel.torpedoSource.numberOfLoadedTubes[gunSlot] > 0)
                        {
                            if (!notTheFirstTorpedo)
                            {
                                activevessel.torpedoSource.numberOfLoadedTubes[gunSlot]--;
                                activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunSlot;
                            }
                            notTheFirstTorpedo = true;
                        }

                        gunsOnTarget = 1;

                        // In automatic mode the last matching tube decides: if it is empty, the
                        // result is 0 even when an earlier tube was loaded, and its slot
                        // overwrites torpedoSourcePattern.
                        if (fireTorpedoes == 100 && activevessel.torpedoSource.numberOfLoadedTubes[gunSlot] < 1) // The ship is firing torpedoes but doesn't have a torpedo loaded on that slot, so it is not on target.
                        {
                            gunsOnTarget = 0;
                        }
                        else if (fireTorpedoes == 100) // Ship is firing torpedoes and a torpedo is loaded in the torpedo source pattern array
                        {
                            activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunSlot;
                        }
                    }
                    else if (rotation >= 45f && rotation <= 135f)
                    {
                        if (item.name == "torphs" || item.name == "torpd")
                        {
                            numberOfTorps += activevessel.torpedoSource.numberOfLoadedTubes[gunSlot];

                            if (fireTorpedoes == 1 && activevessel.torpedoSource.numberOfLoadedTubes[gunSlot] > 0)
                            {
                                if (!notTheFirstTorpedo)
                                {
                                    activevessel.torpedoSource.numberOfLoadedTubes[gunSlot]--;
                                    activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunSlot;
                                }
                                notTheFirstTorpedo = true;
                            }

                            if (aimAt) // Swing the torpedo tube around
                            {
                                item.transform.localRotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(0, rotation, 0), 1);
                            }

                            gunsOnTarget = 1;

                            if (fireTorpedoes == 100 && activevessel.torpedoSource.numberOfLoadedTubes[gunSlot] < 1) // The ship is firing torpedoes but doesn't have a torpedo loaded on that slot, so it is not on target.
                            {
                                gunsOnTarget = 0;
                            }
                            else if (fireTorpedoes == 100) // Ship is firing torpedoes and a torpedo is loaded in the torpedo source pattern array
                            {
                                activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunSlot;
                            }
                        }
                    }
                    else if (rotation >= -135 && rotation <= -45)
                    {
                        if (item.name == "torphp" || item.name == "torpd")
                        {
                            numberOfTorps += activevessel.torpedoSource.numberOfLoadedTubes[gunSlot];

                            if (fireTorpedoes == 1 && activevessel.torpedoSource.numberOfLoadedTubes[gunSlot] > 0)
                            {
                                if (!notTheFirstTorpedo)
                                {
                                    activevessel.torpedoSource.numberOfLoadedTubes[gunSlot]--;
                                    activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunSlot;
                                }
                                notTheFirstTorpedo = true;
                            }

                            if (aimAt)
                            {
                                item.transform.localRotation = Quaternion.Slerp(item.transform.localRotation, Quaternion.Euler(0, rotation, 0), 1f);
                            }

                            gunsOnTarget = 1;

                            if (fireTorpedoes == 100 && activevessel.torpedoSource.numberOfLoadedTubes[gunSlot] < 1) // The ship is firing torpedoes but doesn't have a torpedo loaded on that slot, so it is not on target.
                            {
                                gunsOnTarget = 0;
                            }
                            else if (fireTorpedoes == 100) // Ship is firing torpedoes and a torpedo is loaded in the torpedo source pattern array
                            {
                                activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunSlot;
                            }
                        }
                    }
                    else if (((rotation <= -135 || rotation >= 135)) && item.name == "torpr")
                    {
                        numberOfTorps += activevessel.torpedoSource.numberOfLoadedTubes[gunSlot];

                        if (fireTorpedoes == 1 && activevessel.torpedoSource.numberOfLoadedTubes[gunSlot] > 0)
                        {
                            if (!notTheFirstTorpedo)
                            {
                                activevessel.torpedoSource.numberOfLoadedTubes[gunSlot] -= 1;
                                activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunSlot;
                            }
                            notTheFirstTorpedo = true;
                        }

                        gunsOnTarget = 1;

                        if (fireTorpedoes == 100 && activevessel.torpedoSource.numberOfLoadedTubes[gunSlot] < 1) // The ship is firing torpedoes but doesn't have a torpedo loaded on that slot, so it is not on target.
                        {
                            gunsOnTarget = 0;
                        }
                        else if (fireTorpedoes == 100) // Ship is firing torpedoes and a torpedo is loaded in the torpedo source pattern array
                        {
                            activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunSlot;
                        }
                    }
                }
                gunSlot++;
            }
            // Clearing here consumes the fire order, so one request is acted on by a single call.
            fireTorpedoes = 0;

            // The tube was counted before it was decremented, so this brings the display to the
            // post-shot count. With 4 loaded in one tube, firing shows 3.
            if (notTheFirstTorpedo) // If we've fired our torpedoes, that means we can retain the external torpedo count on screen for the delay. This helps with the player's knowledge of what's going on during the confirm order.
            {
                numberOfTorps--;
            }

            if (numberOfTorps == 0 && !notTheFirstTorpedo)
            {
                gunsOnTarget = 0;
            }

            torpOnTargetDisplay.Text = numberOfTorps.ToString();

            if (gunsOnTarget == 0)
            {
                // With no torpedo solution, the bearing label moves back onto the ship at its own
                // height.
                bearinglabels[0].transform.position = new Vector3(activevessel.gameObject.transform.position.x, bearinglabels[0].transform.position.y, activevessel.gameObject.transform.position.z); // Move the bearing label back onto the ship
            }
        }
        else if (GameDataManager.CurrentAction == 11)
        {
            if (rotation >= 135)
            {
                gunsOnTarget = 1;
            }
            else
            {
                gunsOnTarget = 0;
            }
        }

        return gunsOnTarget;
    }

    public float GetBearingToVessel(Vessel activeVessel, Vessel targetVessel) // Old Function
    {
        // The finder is parented to the vessel so its local yaw is the relative bearing. It is
        // unparented again before returning.
        directionFinder.transform.parent = activeVessel.transform;
        directionFinder.localPosition = Vector3.zero;
        directionFinder.LookAt(targetVessel.transform.position);
        float rotateTowardsHeading = directionFinder.localEulerAngles.y;
        // Wraps to -180 to 180, so 270 becomes -90, matching the signed bearings used in the arc
        // checks.
        if (rotateTowardsHeading > 180f)
        {
            rotateTowardsHeading -= 360f;
        }
        directionFinder.transform.parent = null;
        return rotateTowardsHeading;
    }

    private bool IsFacingTarget(string name, float rotation, float actualrotation)
    {
        return false;
    }

    private void CompleteActionM()
    {
        // The binocular zoom is undone before the level ends.
        if (ManualCameraZoom.binoculars)
        {
            ZoomView();
        }

        MainCamera.GetComponent<Camera>().nearClipPlane = 0.2f;
        // Cleared before EndLevel so the next level does not start holding.
        autoHold = false;
        EndLevel();
    }
}
