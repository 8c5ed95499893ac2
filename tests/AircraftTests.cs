using System.Linq;
using UnityEngine;
using Xunit;

// Carrier air wings and land-based air strikes in the Bismarck battle (mission 6: Ark Royal is the fourth ship,
// and one land-based torpedo strike is offered).
public class AircraftTests : SceneTest
{
    // Passes whole turns until the ship in slot `slot` is in its move phase.
    void TurnOf(int slot)
    {
        for (int i = 0; i < 40 && !(GameDataManager.PlayersTurn && GameDataManager.activePlayerSlot == slot && Active.takenaction == 0); i++)
        {
            if (GameDataManager.PlayersTurn) Click("CancelTurn");
            Wait(2f);
        }
        Assert.Equal(slot, GameDataManager.activePlayerSlot);
    }

    void Act(int action)
    {
        GameDataManager.CurrentAction = action;
        ui.SwitchHUD(action);
        Press("FIRE/Do Action");
    }

    // The carrier's move, then its action.
    void CarrierActs(int action)
    {
        TurnOf(3);
        Press("FIRE/Do Action");
        Wait(6f);
        Act(action);
    }

    // The active ship's land-based strike, flown from 5 units off Bismarck's bow on her heading turned by `turn`
    // degrees: back towards her (180) or away from her (0).
    Vessel StrikeAtBismarck(float turn = 180f)
    {
        Press("FIRE/Do Action");
        Wait(6f);
        Vessel target = GameDataManager.enemyvesselsonlevel[0];
        Program.Run(main, "click", "Bismarck SetCamera");
        Press("Aircraft");
        Assert.Equal(14, GameDataManager.CurrentAction);
        ui.ElevationSliderAircraft.Value = 1f;
        ui.HeadingSliderAircraft.Value = Mathf.Repeat((target.transform.eulerAngles.y + turn) / 360f, 1f);
        Click("SolutionUpdate");
        Press("FIRE/Do Action");
        return target;
    }

    [Fact]
    public void ALandBasedTorpedoStrikeHitsTheShipItIsAimedAtItsBomberIsShotDownAndTheTurnGoesOn()
    {
        // A run in which Bismarck's anti-aircraft fire brings the bomber down.
        Restart(4);
        StartMission(6);
        Vessel striker = Active;
        Vessel target = StrikeAtBismarck();
        Assert.Equal(0, ui.aircraftmanager.alliesAirStrikes);
        Aircraft strike = ui.aircraftmanager.currentAirStrikeAircraft;
        Wait(2f);
        Click("DropBomb");
        Assert.True(strike.bombsAway);
        for (int i = 0; i < 30 && !strike.goingDown; i++) Wait(0.5f);
        Assert.True(strike.goingDown);
        Wait(8f);
        Assert.Equal(1, ui.aircraftmanager.alliesTorpNumber);
        Assert.True(target.vesselTotalDamage > 0f);
        Assert.False(strike.gameObject.activeSelf);
        Assert.Equal(0, GameDataManager.playerinair);
        Wait(6f);
        Assert.True(GameDataManager.PlayersTurn);
        Assert.NotSame(striker, Active);
        Assert.Equal(0, Active.takenaction);
    }

    [Fact]
    public void AnAerialTorpedoThatMissesRunsOutAndIsGone()
    {
        StartMission(6);
        StrikeAtBismarck(0f);
        Wait(0.5f);
        Click("DropBomb");
        Wait(8f);
        Projectile torpedo = ui.aircraftmanager.alliesAerialTorps.Single();
        Assert.True(torpedo.torpedoSplash);
        Assert.True(torpedo.transform.position.y < 1000f);
        TurnOf(1);
        TurnOf(0);
        Assert.True(ui.aircraftmanager.alliesAerialTorpsUsed[0]);
        Assert.False(torpedo.gameObject.activeSelf);
        Assert.Equal(0f, GameDataManager.enemyvesselsonlevel[0].vesselTotalDamage);
    }

    [Fact]
    public void ACarrierReadiesStandsDownLaunchesStrikesWithAndRecoversItsWingWhateverFlewBefore()
    {
        StartMission(6);
        // A land-based torpedo strike flies first, and its aircraft goes back to the pool.
        StrikeAtBismarck();
        Wait(1f);
        Click("DropBomb");
        TurnOf(3);
        AirwingSource wings = Active.airwingsource;
        Press("FIRE/Do Action");
        Wait(6f);
        // The Action key cycles a carrier's actions; its guns are named by their calibre.
        Press("Action");
        Assert.Equal("4.5\" Secondary Guns", ui.ActionDisplayBar[0].Text);
        GameDataManager.CurrentAction = 15;
        ui.SwitchHUD(15);
        Assert.Equal("Fighter Wing: Hangar", ui.aircraftmanager.airstrikeWingName.Text);
        Click("NextWing");
        Assert.Equal("Striker Wing: Hangar", ui.aircraftmanager.airstrikeWingName.Text);
        Click("NextWing");
        Click("NextWing");
        Assert.Equal("Bomb", ui.aircraftmanager.airStrikeLoadoutName.Text);
        Act(15);
        Assert.Equal(1, wings.airWingStatus[0]);
        Assert.Equal(0, wings.wingOnDeck);
        Assert.True(wings.airWingObjects[0].activeSelf);

        CarrierActs(18);
        Assert.Equal(-1, wings.wingOnDeck);
        Assert.Equal(0, wings.airWingStatus[0]);
        Assert.False(wings.airWingObjects[0].activeSelf);

        CarrierActs(15);
        CarrierActs(16);
        Assert.Equal(2, wings.airWingStatus[0]);
        Assert.Equal(wings.wingSize, wings.airStrikesAvailable[0]);
        Assert.True(Active.capableactions[13]);
        Wait(7f);
        Assert.False(wings.airWingObjects[0].activeSelf);

        CarrierActs(13);
        Assert.Equal(wings.wingSize - 1, wings.airStrikesAvailable[0]);
        Aircraft strike = ui.aircraftmanager.currentAirStrikeAircraft;
        Assert.Equal(Active, strike.takeoffVessel);
        Assert.Equal(1005f, strike.transform.position.y, 3);
        Assert.Equal(4, strike.projectile.weaponType);
        Wait(25f);
        Assert.True(strike.bombsAway);

        CarrierActs(17);
        Assert.Equal(0, wings.airWingStatus[0]);
    }

    [Fact]
    public void ABombReleasedByItselfInAStormFallsOnTheShipBelow()
    {
        // A run whose storm blows along the strike's run.
        Restart(5);
        StartMission(6);
        Assert.True(LevelLoadManager.isStorm);
        Assert.True(GameDataManager.windX > 0.004f);
        ui.aircraftmanager.alliesStrikeLoadout = 0;
        Vessel target = StrikeAtBismarck();
        Aircraft strike = ui.aircraftmanager.currentAirStrikeAircraft;
        Wait(10f);
        Assert.True(strike.forcedrop);
        Assert.True(target.vesselTotalDamage > 0f);
    }

    [Fact]
    public void ACancelledStrikeGoesBackToThePool()
    {
        StartMission(6);
        StrikeAtBismarck();
        Assert.Equal(0, ui.aircraftmanager.alliesAirStrikes);
        Click("CancelProjectile");
        Assert.Equal(1, ui.aircraftmanager.alliesAirStrikes);
        Assert.Equal(1f, UIFunctions.autoNextTimer);
    }
}
