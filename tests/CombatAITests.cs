/*
 * Runs battles with the enemy AI switched on and checks what the enemy does on its turn: firing,
 * closing and turning its tubes to bear, aiming worse at night behind smoke, a convoy's steady
 * speed and shared zig, withdrawing when badly damaged, and sinking the last player ship. Each
 * test starts a mission with the AI on and drives turns through EnemyRound, which passes the
 * player's side and then waits out the enemy's side. The assertions then read the static
 * GameDataManager state and the ui's combatai.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The enemy's turn: it moves, fires and leaves as CombatAI decides, or does nothing with the AI off.
public class CombatAITests : SceneTest
{

    // The player's ships pass their whole turn, and the enemy's round is played out.
    void EnemyRound()
    {
        // Both loops are bounded, 40 passes of 2 seconds and 60 of 1 second, so a turn that never
        // changes hands ends the round rather than hanging the test. The first loop runs while it
        // is still the player's turn, and the second runs until the turn comes back.
        for (int i = 0; i < 40 && GameDataManager.PlayersTurn; i++)
        {
            Click("CancelTurn");
            Wait(2f);
        }
        for (int i = 0; i < 60 && !GameDataManager.PlayersTurn; i++) Wait(1f);
    }

    [Fact]
    public void AnEnemyBattleshipInRangeFiresItsGuns()
    {
        StartMission(5, ai: true);
        Vessel bismarck = GameDataManager.enemyvesselsonlevel[0];
        int loaded = bismarck.gunSource.numberOfLoadedBarrels.Sum();
        EnemyRound();
        // Either check counts as having fired. The barrels may already be loaded again by the end
        // of the round, and then the magazine count below primaryAmmo still shows that shells were
        // spent.
        Assert.True(bismarck.gunSource.numberOfLoadedBarrels.Sum() < loaded || bismarck.gunSource.ammoShells < bismarck.shipData.primaryAmmo);
        Assert.True(bismarck.detected);
    }

    [Fact]
    public void EnemyDestroyersCloseOnTheirBearingThenTurnTheirTubesToBearAndFire()
    {
        StartMission(2, ai: true);
        Vessel destroyer = GameDataManager.enemyvesselsonlevel[0];
        // The first round keeps formation, the next two close on the target.
        for (int round = 0; round < 3; round++) EnemyRound();
        // The target is the player vessel whose index ClosestPlayerVessel returns for the
        // destroyer, so the bearing is measured to that ship.
        Vessel target = GameDataManager.playervesselsonlevel[ui.combatai.ClosestPlayerVessel(destroyer, "A")];
        float bearing = Quaternion.LookRotation(target.transform.position - destroyer.transform.position).eulerAngles.y;
        // The difference between bearing and heading is wrapped into -180 to 180 before the check.
        // For example, a bearing of 350 and a heading of 5 give Repeat(525, 360) - 180 = -15, at
        // the edge of the allowed 15 degrees.
        Assert.InRange(Mathf.Repeat(bearing - destroyer.transform.eulerAngles.y + 180f, 360f) - 180f, -15f, 15f);
        // Loaded tubes are summed over every enemy vessel, so a torpedo fired by any of them in
        // the next three rounds lowers the total.
        int tubes = GameDataManager.enemyvesselsonlevel.Sum(v => v.torpedoSource.numberOfLoadedTubes.Sum());
        for (int round = 0; round < 3; round++) EnemyRound();
        Assert.True(GameDataManager.enemyvesselsonlevel.Sum(v => v.torpedoSource.numberOfLoadedTubes.Sum()) < tubes);
        Assert.True(ui.combatai.engaged);
    }

    [Fact]
    public void TheEnemyAimsWorseAtAShipBehindSmokeAtNight()
    {
        StartMission(5, ai: true);
        // Night and smoke on every player ship are set after the mission starts, so they hold from
        // the first enemy round.
        GameDataManager.isNight = true;
        foreach (Vessel ship in GameDataManager.playervesselsonlevel) ship.damagesystem.isSmoking = true;
        Vessel bismarck = GameDataManager.enemyvesselsonlevel[0];
        float worst = 0f;
        for (int round = 0; round < 5; round++)
        {
            EnemyRound();
            Vessel target = GameDataManager.playervesselsonlevel[ui.combatai.ClosestPlayerVessel(bismarck, "A")];
            float range = Vector3.Distance(bismarck.transform.position, target.transform.position);
            // The relative range error of the enemy's aim is the marker's distance over the true
            // range, minus one: a marker 110 away against a target 100 away gives 0.1. The largest
            // error over five rounds is kept, since any single round may land close.
            worst = Mathf.Max(worst, System.Math.Abs(Vector3.Distance(bismarck.transform.position, ui.distanceMarker.transform.position) / range - 1f));
        }
        // By day in the open the error stays within 12%.
        Assert.True(worst > 0.121f);
    }

    [Fact]
    public void AConvoyKeepsItsSpeedUntilEngagedAndZigZagsTogether()
    {
        StartMission(8, true, true);
        Vessel merchant = GameDataManager.enemyvesselsonlevel.First(v => v.shipData.isMerchant);
        float heading = merchant.transform.eulerAngles.y;
        // Heading and speed are sampled over 30 seconds before any enemy round is played.
        Wait(30f);
        Assert.Equal(heading, merchant.transform.eulerAngles.y, 1);
        // A merchant's forward speed must equal the AI's globalSpeed divided by 10, to three
        // places; a globalSpeed of 8 would mean a shipSpeed.z of 0.8.
        Assert.Equal(ui.combatai.globalSpeed / 10f, merchant.shipSpeed.z, 3);
        for (int round = 0; round < 3; round++) EnemyRound();
        // The fourth round's zig turns every merchant the same way.
        Assert.All(GameDataManager.enemyvesselsonlevel.Where(v => v.shipData.isMerchant), v => Assert.InRange(Mathf.Repeat(v.transform.eulerAngles.y - heading + 180f, 360f) - 180f, -45f, -0.5f));
    }

    [Fact]
    public void ABadlyDamagedEnemyTurnsAwayAndLeavesTheBattle()
    {
        StartMission(0, ai: true);
        Vessel boat = GameDataManager.enemyvesselsonlevel[0];
        // A total damage of 2 and a leaveDistance of 41 are set before any round, so the boat is
        // marked to disengage in the first round.
        boat.vesselTotalDamage = 2f;
        ui.combatai.leaveDistance = 41f;
        // Moving the second enemy 200 units forward keeps it apart from the boat under test.
        GameDataManager.enemyvesselsonlevel[1].transform.position += Vector3.forward * 200f;
        EnemyRound();
        Assert.True(boat.shipData.disengage);
        // Up to five more rounds are played, stopping once disengaged is set; the ship that leaves
        // is expected to be deactivated and counted in enemysunk.
        for (int round = 0; round < 5 && !boat.shipData.disengaged; round++) EnemyRound();
        Assert.True(boat.shipData.disengaged);
        Assert.False(boat.gameObject.activeSelf);
        Assert.Equal(1, GameDataManager.enemysunk);
    }

    [Fact]
    public void TheEnemyCanSinkTheLastPlayerShipAndTheBattleIsLost()
    {
        StartMission(0, ai: true);
        Vessel[] players = GameDataManager.playervesselsonlevel;
        // Sinking the second player ship directly leaves players[0] as the last one afloat, so
        // playersunk reaches 2 when it goes.
        players[1].bouyancyCompartments[0].SinkShip(players[1], false);
        Vessel last = players[0];
        Vessel boat = GameDataManager.enemyvesselsonlevel[0];
        // The boat is placed 10 units off the last ship's side on the same heading, so the target
        // is close in every round.
        boat.transform.position = last.transform.position + last.transform.right * 10f;
        boat.transform.rotation = last.transform.rotation;
        GameDataManager.enemyvesselsonlevel[1].transform.position += Vector3.forward * 200f;
        for (int round = 0; round < 5 && !last.isSinking; round++) EnemyRound();
        // The 10 seconds after the loop give the sinking time to finish and the battle's end to
        // register before the text is read.
        Wait(10f);
        Assert.True(last.isSinking);
        Assert.Equal(2, GameDataManager.playersunk);
        Assert.Equal("DONE", ui.completeActionText.Text);
    }
}
