/*
 * Fires each weapon in a battle started from the scene and checks what it does: gun salvos with
 * reload and splash history, sonar and sights on submerged boats, torpedoes and their run depth,
 * depth charges, hedgehog and squid patterns, smoke, star shells, fire, flooding, blasts, repair
 * and scuttling. Most tests call HoldStill, aim at a vessel with a launcher's fireForce, press a
 * key, wait simulated seconds, and then read damage, flooding and sinking state from the vessels
 * and the GameDataManager counters. Blast builds a blast zone directly for tests that need damage
 * without firing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Guns, torpedoes, depth charges, smoke and star shells in a battle from the start, and the damage they do.
public class WeaponTests : SceneTest
{
    // A shell's blast of this calibre, on the target at `height` above its waterline.
    Blastzone Blast(Vessel target, float calibre, float height)
    {
        // A projectile is instantiated one unit above the target only to get its blastzone; the
        // 0.02 seconds let the new object run a frame before its fields are overwritten.
        Blastzone blast = ((GameObject)Object.Instantiate(ui.alliesProjectile, target.transform.position + Vector3.up, Quaternion.identity)).GetComponent<Projectile>().blastzone;
        Wait(0.02f);
        blast.projectile.projectileCalibre = calibre;
        blast.transform.position = target.transform.position + Vector3.up * height;
        blast.hitVessel = target;
        // expand is set last, after calibre, position and hitVessel, so the blast begins with all
        // of them in place.
        blast.expand = true;
        return blast;
    }

    [Fact]
    public void AimedGunsFireShellsThatHitAndDamageTheTargetAndTheGunsReload()
    {
        StartMission(0);
        HoldStill();
        Vessel firer = Active;
        Vessel target = GameDataManager.enemyvesselsonlevel[0];
        Aim(target, firer.gunSource.fireForce);
        Press("Set Target");
        int loaded = firer.gunSource.numberOfLoadedBarrels.Sum();
        Press("FIRE/Do Action");
        // Firing takes barrels out of the loaded count at once, before any shell lands.
        Assert.True(firer.gunSource.numberOfLoadedBarrels.Sum() < loaded);
        Wait(15f);
        // The salvo's flashes, splashes and blasts are back in their pools.
        Assert.DoesNotContain(EngineLoop.Scene, g => g.activeInHierarchy && g.GetComponent<Gunfire>() != null);
        Assert.True(target.vesselTotalDamage > 0f);
        Assert.Contains(target.bouyancyCompartments, c => c.compartmentCurrentDamage > 0f);
        Assert.False(target.isSinking);
        Assert.InRange(firer.gunSource.shotHistory[1].y, 35f, 45f);
        // After the salvo the turn passes on, so Active no longer refers to the firer.
        Assert.NotSame(firer, Active);

        // The next turn the guns are loaded again from the magazine, and the splash history reads
        // the fall of shot on the target still tracked.
        int ammunition = firer.gunSource.ammoShells;
        // Two CancelTurn clicks and 12 seconds bring the turn back to the firer, whose barrels are
        // then loaded to the earlier count from ammoShells.
        for (int i = 0; i < 2; i++) { Click("CancelTurn"); Wait(2f); }
        Wait(12f);
        Assert.Same(firer, Active);
        HoldStill();
        Assert.Equal(loaded, firer.gunSource.numberOfLoadedBarrels.Sum());
        Assert.True(firer.gunSource.ammoShells < ammunition);
        Press("Set Target");
        Press("Splash History");
        Assert.Contains(ui.splashReadout, r => r.gameObject.activeSelf && r.Text != "");
    }

    [Fact]
    public void ABoatAtPeriscopeDepthIsFoundBySonarInTheSights()
    {
        StartMission(8);
        Wait(30f);
        HoldStill();
        Vessel boat = GameDataManager.enemyvesselsonlevel[0];
        Assert.Equal(999.9f, boat.transform.position.y, 3);
        // Placed 10 units ahead and 0.1 below the active ship, the boat is close enough for the
        // sights to report a sonar contact.
        boat.transform.position = Active.transform.position + Active.transform.forward * 10f + Vector3.up * -0.1f;
        Aim(boat, Active.gunSource.fireForce);
        Press("Set Target");
        Assert.StartsWith("SONAR Contact", ui.targetInfo.Text);
        // The spread narrows for a submerged boat only when it is near.
        boat.transform.position = Active.transform.position + Active.transform.forward * 50f + Vector3.up * -0.1f;
        // CalculateSolutionModifier varies between calls, so 20 samples are taken at 50 units; at
        // least one must exceed 0.05, which shows the spread is not narrowed at that range.
        Assert.True(Enumerable.Range(0, 20).Max(_ => Mathf.Abs(ui.CalculateSolutionModifier(Active, boat, 0f))) > 0.05f);
    }

    [Fact]
    public void AMarkedTorpedoRunsAndFloodsItsTarget()
    {
        StartMission(0);
        Vessel target = GameDataManager.enemyvesselsonlevel[0];
        target.transform.position = Active.transform.position + Active.transform.right * 6f;
        HoldStill();
        // Two NextAction clicks step the selection to action 5, the torpedo action that the
        // Torpedoes key also selects.
        Click("NextAction");
        Click("NextAction");
        Assert.Equal(5, GameDataManager.CurrentAction);
        Aim(target, Active.gunSource.fireForce);
        int tubes = Active.torpedoSource.numberOfLoadedTubes.Sum();
        Press("Mark Torpedo");
        // Mark Torpedo readies one torpedo, and TorpedoesAway launches it.
        Assert.Equal(1, Active.torpedoSource.torpedoNumber);
        Click("TorpedoesAway");
        Wait(10f);
        // Exactly one tube empties, matching the single marked torpedo.
        Assert.Equal(tubes - 1, Active.torpedoSource.numberOfLoadedTubes.Sum());
        Assert.True(target.vesselTotalDamage > 0f);
        Assert.Contains(target.bouyancyCompartments, c => c.floodingAmount > 0f);
    }

    [Fact]
    public void ASalvoLaidLongPassesOverItsTarget()
    {
        StartMission(0);
        Vessel target = SalvoAt(false, 1.25f);
        Wait(10f);
        // Damage must still be exactly 0 after 10 seconds, so no shell of the long salvo may touch
        // the target.
        Assert.Equal(0f, target.vesselTotalDamage);
    }

    [Fact]
    public void DepthChargesDroppedOverASubmergedBoatEndTheActionAndTheBoatComesUpAndSinks()
    {
        StartMission(8);
        Wait(30f);
        // After 30 seconds the active ship is the Flower class that drops the charges.
        Assert.Equal("Flower", Active.shipData.shipclass);
        Vessel boat = GameDataManager.enemyvesselsonlevel[0];
        Assert.True(boat.submerged);
        HoldStill();
        // The boat keeps its depth but is moved directly under the dropper, so the pattern falls
        // on it.
        boat.transform.position = new Vector3(Active.transform.position.x, boat.transform.position.y, Active.transform.position.z);
        Press("Anti-Submarine");
        Assert.Equal(10, GameDataManager.CurrentAction);
        Vessel dropper = Active;
        Press("FIRE/Do Action");
        Wait(15f);
        Assert.True(boat.vesselTotalDamage > 0f);
        // A charge went off on contact, and the pattern still ended the action; the boat came up and was lost, once.
        Assert.Contains(EngineLoop.Scene, g => g.GetComponent<Projectile_DepthCharge>() != null && g.GetComponent<Projectile_DepthCharge>().isContactExploded);
        Assert.NotSame(dropper, Active);
        Assert.False(boat.submerged);
        Assert.True(boat.isSinking);
        // enemysunk is exactly 1, so the boat that surfaced and sank was counted once.
        Assert.Equal(1, GameDataManager.enemysunk);
    }

    [Fact]
    public void AHedgehogThatMissesEndsTheActionAndTheNextPatternGoesOffOnContactWithABoat()
    {
        // Without trainingMode the Flower class cannot use action 11, as
        // SonarFindsANearBoatAndHedgehogWaitsForItsDate shows, so it is set before the mission
        // starts and the action is then selected directly along with its HUD.
        GameDataManager.trainingMode = true;
        StartMission(8);
        Wait(30f);
        HoldStill();
        Vessel thrower = Active;
        Vessel boat = GameDataManager.enemyvesselsonlevel[0];
        GameDataManager.CurrentAction = 11;
        ui.SwitchHUD(11);
        Press("FIRE/Do Action");
        Wait(20f);
        // A takenaction of 2 after the miss shows that the action was spent and the turn moved on.
        Assert.Equal(2, thrower.takenaction);
        Assert.NotSame(thrower, Active);
        Assert.Equal(0f, boat.vesselTotalDamage);

        // The next pattern comes out of the pool and falls on the boat.
        HoldStill();
        GameDataManager.CurrentAction = 11;
        ui.SwitchHUD(11);
        // The boat is moved under the asw_marker at its own depth, so the second pattern falls on
        // it.
        boat.transform.position = new Vector3(ui.asw_marker.transform.position.x, boat.transform.position.y, ui.asw_marker.transform.position.z);
        Press("FIRE/Do Action");
        Wait(20f);
        Assert.True(boat.vesselTotalDamage > 0f);
        Assert.Contains(EngineLoop.Scene, g => g.GetComponent<Projectile_DepthCharge>() != null && g.GetComponent<Projectile_DepthCharge>().isContactExploded);
    }

    [Fact]
    public void AFloodedShipStillAfloatIsInTheSights()
    {
        StartMission(0);
        HoldStill();
        Vessel target = GameDataManager.enemyvesselsonlevel[0];
        // A light damage of 0.05 to compartment 4 is enough to settle the ship below 1000 within
        // 10 seconds without sinking it.
        target.bouyancyCompartments[4].compartmentCurrentDamage = 0.05f;
        target.WakeVessel(20f);
        Wait(10f);
        Assert.False(target.isSinking);
        Assert.True(target.transform.position.y < 1000f);
        Aim(target, Active.gunSource.fireForce);
        Press("Set Target");
        // The sights still report the flooded ship by its name with the "TB " prefix, not as a
        // sonar or smoke contact.
        Assert.StartsWith("TB " + target.name, ui.targetInfo.Text);
    }

    [Fact]
    public void AFireThatSpreadsBurnsUntilItIsPutOut()
    {
        StartMission(0);
        DamageSystem damage = GameDataManager.enemyvesselsonlevel[0].damagesystem;
        damage.SetFire(0, true);
        // CheckFireSecondaries is called directly because the fire may not spread on any single
        // call; 200 calls bound the loop if it never does.
        for (int turn = 0; turn < 200 && !damage.firesBurning[1]; turn++) damage.CheckFireSecondaries();
        Assert.True(damage.firesBurning[1]);
        Assert.True(damage.fires[1].isPlaying);
        // CheckFireStatus is called in the same way until isBurning clears, and the fire effect on
        // slot 1 must then have stopped.
        for (int turn = 0; turn < 200 && damage.isBurning; turn++) damage.CheckFireStatus();
        Assert.False(damage.isBurning);
        Assert.False(damage.fires[1].isPlaying);
    }

    [Fact]
    public void SonarFindsANearBoatAndHedgehogWaitsForItsDate()
    {
        StartMission(8);
        Vessel boat = GameDataManager.enemyvesselsonlevel[2];
        // enemyvesselsonlevel[2] is placed 10 units from the first player ship and 0.1 below it,
        // within sonar reach for the 30 second wait.
        boat.transform.position = GameDataManager.playervesselsonlevel[0].transform.position + new Vector3(0, -0.1f, 10f);
        Wait(30f);
        Assert.StartsWith("Sonar: Contact Bearing", ui.sonarReadout.Text);
        Assert.True(boat.detected);
        // capableactions[11], the hedgehog, stays false for the active ship when trainingMode is
        // off.
        Assert.False(Active.capableactions[11]);
    }

    [Fact]
    public void SmokeHidesAShipFromTheSightsAndIsLaidAndStopped()
    {
        StartMission(0);
        // NextMoveAction cycles the move action button to Smoke, which FIRE then lays.
        Click("NextMoveAction");
        Assert.Equal("Smoke", ui.moveActionButton.Text);
        Press("FIRE/Do Action");
        Wait(6f);
        Vessel layer = GameDataManager.playervesselsonlevel[0];
        Assert.True(layer.damagesystem.isSmoking);
        Assert.True(layer.damagesystem.smokeScreenCollider.enabled);
        // The smoke collider is enabled and placed on layer 19.
        Assert.Equal(19, layer.damagesystem.smokeScreenCollider.gameObject.layer);

        Assert.Equal(2, layer.takenaction);
        Vessel target = GameDataManager.enemyvesselsonlevel[0];
        // VesselSetSmoke puts smoke on the enemy directly; Set Target then reads only "Smoke"
        // instead of the target's details.
        ui.VesselSetSmoke(target, true);
        HoldStill();
        Aim(target, Active.gunSource.fireForce);
        Press("Set Target");
        Assert.Equal("Smoke", ui.targetInfo.Text);
        // With no target yet, Focus on Target finds nothing to look at behind the smoke.
        Assert.Null(Active.lastTarget);
        // LookAtTarget is called while lastTarget is null.
        ui.LookAtTarget();
        ui.VesselSetSmoke(target, false);
        Assert.False(target.damagesystem.isSmoking);
    }

    [Fact]
    public void AStarShellAtNightLightsTheShipsBelowIt()
    {
        StartMission(10);
        Assert.True(GameDataManager.isNight);
        HoldStill();
        // Action 4, the star shell, is available at night; it is aimed with secondaryGunSource's
        // force rather than the main guns'.
        Assert.True(Active.capableactions[4]);
        Vessel target = GameDataManager.enemyvesselsonlevel[0];
        target.transform.position = Active.transform.position + Active.transform.forward * 20f;
        GameDataManager.CurrentAction = 4;
        Aim(target, Active.secondaryGunSource.fireForce);
        Press("FIRE/Do Action");
        Wait(15f);
        // The one shell fired is tracked as the only entry in combatai's starshells.
        Assert.Single(ui.combatai.starshells);
        Assert.Equal(3, target.shipData.isIlluminated);
        // Orion, already flooded when the battle began, fights on lower in the water.
        Vessel orion = GameDataManager.playervesselsonlevel[2];
        Assert.Equal("Orion", orion.name);
        Assert.False(orion.isSinking);
        Assert.True(orion.transform.position.y < 1000f);
    }

    [Fact]
    public void FloodingSinksAShipOnceAndTheBattleIsWon()
    {
        StartMission(0);
        foreach (Vessel enemy in GameDataManager.enemyvesselsonlevel)
        {
            // The first four compartments of each enemy are fully damaged, enough to sink both
            // within 20 seconds.
            foreach (Compartment compartment in enemy.bouyancyCompartments.Take(4))
                compartment.compartmentCurrentDamage = 1f;
            enemy.WakeVessel(20f);
        }
        Wait(20f);
        Assert.All(GameDataManager.enemyvesselsonlevel, v => Assert.True(v.isSinking));
        // Each sinking counts once, so two enemies give an enemysunk of exactly 2.
        Assert.Equal(2, GameDataManager.enemysunk);
        Wait(60f);
        Assert.All(GameDataManager.enemyvesselsonlevel, v => Assert.False(v.gameObject.activeSelf));
        // After 60 seconds the sunk ships are inactive, and ending the turn then brings up DONE.
        Click("CancelTurn");
        Wait(4f);
        Assert.Equal("DONE", ui.completeActionText.Text);
        Click("CompleteAction");
        Assert.Equal("Sunk", ui.actionReportRosterObjects[0].statusPointsAxis.Text.Split('\n')[0]);
        // Earned points are 840 per sunk ship, shown with a thousands separator: 2 * 840 = 1680
        // appears as "1,680".
        Assert.Equal(string.Format("{0:#,0}", 2 * 840), ui.earnedPoints.Text);
    }

    [Fact]
    public void ABlastDamagesOnce()
    {
        StartMission(0);
        Vessel target = GameDataManager.enemyvesselsonlevel[0];
        Blast(target, 12f, 0f);
        // Damage is read 0.1 seconds after the blast and again a second later; an unchanged total
        // shows the blast hit only once.
        Wait(0.1f);
        float damage = target.vesselTotalDamage;
        Assert.True(damage > 0f);
        Wait(1f);
        Assert.Equal(damage, target.vesselTotalDamage);
    }

    [Fact]
    public void DamagedSystemsAreRepairedTurnByTurnAndListedInTheDamageRoster()
    {
        StartMission(0);
        Vessel ship = GameDataManager.playervesselsonlevel[1];
        // Index 0 is listed as Engines and index 12 as A Turret. Two passed turns take Engines
        // from 2 to 1, shown yellow, while the -10 on A Turret is shown red.
        ship.damagesystem.damageArrayValues[0] = 2;
        ship.damagesystem.damageArrayValues[12] = -10;
        Click("CancelTurn");
        Wait(2f);
        Click("CancelTurn");
        Wait(2f);
        Assert.Equal(1, ship.damagesystem.damageArrayValues[0]);
        GameDataManager.startRender = false;
        ui.PopulateShipInfoData(ship.shipData);
        Assert.Contains(ui.activeDamageObjects, r => r.systemName.Text == "Engines" && r.damageToggle.color == ui.dynamiccampaign.colorYellow);
        Assert.Contains(ui.activeDamageObjects, r => r.systemName.Text == "A Turret" && r.damageToggle.color == ui.dynamiccampaign.colorRed);
        bool shown = ui.damageRoster.gameObject.activeSelf;
        Click("DisplayDamageRoster");
        // The button toggles the roster, so the check compares against the state before the click.
        Assert.NotEqual(shown, ui.damageRoster.gameObject.activeSelf);
    }

    [Fact]
    public void ShipsAreScuttledOneOrAllAndAShipCanLeaveCombat()
    {
        StartMission(0);
        Click("ScuttleIndividualShip");
        Vessel scuttled = GameDataManager.playervesselsonlevel[0];
        Assert.True(scuttled.isSinking && scuttled.shipData.scuttled);
        Assert.Equal(1, GameDataManager.playersunk);
        Wait(4f);
        // After 4 seconds control passes from the scuttled ship to slot 1.
        Assert.Equal(1, GameDataManager.activePlayerSlot);
        Click("DisengageShip");
        Assert.True(GameDataManager.playervesselsonlevel[1].shipData.disengaged);
        Assert.False(GameDataManager.playervesselsonlevel[1].gameObject.activeSelf);
        // A ship that disengages is deactivated and counted in playersunk along with the scuttled
        // one, giving 2.
        Assert.Equal(2, GameDataManager.playersunk);
    }

    [Fact]
    public void ScuttlingTheFleetSinksEveryShipAndReportsIt()
    {
        StartMission(0);
        Click("ScuttleShip");
        Assert.All(GameDataManager.playervesselsonlevel, v => Assert.True(v.isSinking && v.shipData.scuttled));
        Assert.Equal("Scuttled", ui.actionReportRosterObjects[0].statusPointsAllies.Text.Split('\n')[0]);
    }

    [Fact]
    public void ASquidPatternAheadOfTheShipDamagesTheBoatBelow()
    {
        Click("ChainSelect");
        Click("PlayAllies");
        Click("ShipyardInit");
        // Nine NextShip clicks reach the Loch class from the first class, and five NextMission
        // clicks reach the mission fought below.
        for (int i = 0; i < 9; i++) Click("NextShip");
        Assert.StartsWith("Loch Class", ui.shipclass.Text);
        Click("BuyShipConfirm");
        Click("BuyShip");
        for (int i = 0; i < 5; i++) Click("NextMission");
        Click("LoadBattle");
        Wait(0.1f);
        Vessel boat = GameDataManager.enemyvesselsonlevel[0];
        Assert.True(boat.submerged);
        Wait(12f);
        // The Loch can use the squid, action 12, but not the hedgehog, action 11.
        Assert.True(Active.capableactions[12]);
        Assert.False(Active.capableactions[11]);
        HoldStill();
        // The boat is put 3.6 units ahead of the ship at its own depth, where the squid pattern is
        // expected to land.
        Vector3 ahead = Active.transform.position + Active.transform.forward * 3.6f;
        boat.transform.position = new Vector3(ahead.x, boat.transform.position.y, ahead.z);
        GameDataManager.CurrentAction = 12;
        Click("SwitchToSpecial");
        Press("FIRE/Do Action");
        Wait(15f);
        Assert.True(boat.vesselTotalDamage > 0f);
    }

    [Fact]
    public void AHeavyBlastAboveTheWaterlineStartsAFireThatBurnsOut()
    {
        StartMission(0);
        Vessel target = GameDataManager.enemyvesselsonlevel[0];
        Blast(target, 40f, 0.05f);
        Wait(0.1f);
        Assert.True(target.damagesystem.isBurning);
        Assert.True(target.vesselTotalSuperstructureDamage > 0f);
        for (int turn = 0; turn < 40 && target.damagesystem.isBurning; turn++)
            target.damagesystem.CheckFireStatus();
        Assert.False(target.damagesystem.isBurning);
    }

    [Fact]
    public void ATorpedoMarkedOnASubmergedBoatRunsDeepEnoughToHitIt()
    {
        StartMission(8);
        Wait(20f);
        // Four passed turns bring the active ship round to a V and W destroyer.
        for (int i = 0; i < 4; i++) { Click("CancelTurn"); Wait(2f); }
        Assert.Equal("V and W", Active.shipData.shipclass);
        HoldStill();
        Vessel boat = GameDataManager.enemyvesselsonlevel[0];
        boat.transform.position = Active.transform.position + Active.transform.right * 5f + new Vector3(0, -0.1f, 0);
        // lastTarget is set to the submerged boat, 5 units to the side and 0.1 below, so the
        // torpedo marked on it runs at a depth to reach it.
        Active.lastTarget = boat;
        Press("Torpedoes");
        Assert.Equal(5, GameDataManager.CurrentAction);
        Aim(boat, Active.gunSource.fireForce);
        Press("Mark Torpedo");
        Click("TorpedoesAway");
        Wait(1f);
        Projectile torpedo = Active.torpedoSource.torpedoesInWater[0];
        // A run depth of 999.89 lies a hundredth below the boat's 999.9, deep enough to hit it.
        Assert.Equal(999.89f, torpedo.runDepth, 3);
        Wait(8f);
        Assert.True(boat.vesselTotalDamage > 0f);
    }
}
