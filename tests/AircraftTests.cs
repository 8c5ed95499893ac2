using System.Linq;
using UnityEngine;
using Xunit;

// Carrier air wings and land-based air strikes in the Bismarck battle (mission 6: Ark Royal is the fourth ship,
// and one land-based torpedo strike is offered).
public class AircraftTests : SceneTest
{
    // The enemy stands still and Bismarck's anti-aircraft fire is silenced, so no strike is lost by chance.
    void StartBismarck()
    {
        StartMission(6);
        GameDataManager.enemyvesselsonlevel[0].shipData.antiAircraftValues = Vector3.zero;
    }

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

    [Fact]
    public void ACarrierReadiesLaunchesStrikesWithAndRecoversAWing()
    {
        StartBismarck();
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
        Click("NextLoadout");
        Assert.Equal("Torpedo", ui.aircraftmanager.airStrikeLoadoutName.Text);
        Act(15);
        Assert.Equal(1, wings.airWingStatus[0]);
        Assert.Equal(0, wings.wingOnDeck);
        Assert.True(wings.airWingObjects[0].activeSelf);

        TurnOf(3);
        Press("FIRE/Do Action");
        Wait(6f);
        Act(16);
        Assert.Equal(2, wings.airWingStatus[0]);
        Assert.Equal(wings.wingSize, wings.airStrikesAvailable[0]);
        Assert.True(Active.capableactions[13]);
        Wait(7f);
        Assert.False(wings.airWingObjects[0].activeSelf);

        TurnOf(3);
        Press("FIRE/Do Action");
        Wait(6f);
        Act(13);
        Assert.Equal(wings.wingSize - 1, wings.airStrikesAvailable[0]);
        Aircraft strike = ui.aircraftmanager.currentAirStrikeAircraft;
        Assert.Equal(Active, strike.takeoffVessel);
        Assert.Equal(1000.2f, strike.transform.position.y, 3);
        Wait(1f);
        Assert.Equal(3, strike.projectile.weaponType);
        Wait(25f);
        Assert.True(strike.bombsAway);
        // Its torpedo runs with the aerial torpedoes, whatever became of the aircraft.
        Assert.Equal(1, ui.aircraftmanager.alliesTorpNumber);

        TurnOf(3);
        Press("FIRE/Do Action");
        Wait(6f);
        Act(17);
        Assert.Equal(0, wings.airWingStatus[0]);
    }

    [Fact]
    public void AReadiedWingCanBeStoodDown()
    {
        StartBismarck();
        TurnOf(3);
        Press("FIRE/Do Action");
        Wait(6f);
        Act(15);
        TurnOf(3);
        Press("FIRE/Do Action");
        Wait(6f);
        Act(18);
        Assert.Equal(-1, Active.airwingsource.wingOnDeck);
        Assert.Equal(0, Active.airwingsource.airWingStatus[0]);
        Assert.False(Active.airwingsource.airWingObjects[0].activeSelf);
    }

    // The land-based strike flown at Bismarck from 5 units off her bow, heading for her.
    Vessel StrikeAtBismarck()
    {
        Press("FIRE/Do Action");
        Wait(6f);
        Vessel target = GameDataManager.enemyvesselsonlevel[0];
        Program.Run(main, "click", "Bismarck SetCamera");
        Press("Aircraft");
        Assert.Equal(14, GameDataManager.CurrentAction);
        ui.ElevationSliderAircraft.Value = 1f;
        ui.HeadingSliderAircraft.Value = Mathf.Repeat(target.transform.eulerAngles.y / 360f + 0.5f, 1f);
        Click("SolutionUpdate");
        Press("FIRE/Do Action");
        return target;
    }

    [Fact]
    public void ALandBasedTorpedoStrikeHitsTheShipItIsAimedAt()
    {
        StartBismarck();
        Vessel target = StrikeAtBismarck();
        Assert.Equal(0, ui.aircraftmanager.alliesAirStrikes);
        Aircraft strike = ui.aircraftmanager.currentAirStrikeAircraft;
        Wait(2f);
        Click("DropBomb");
        Assert.True(strike.bombsAway);
        Wait(8f);
        Assert.Equal(1, ui.aircraftmanager.alliesTorpNumber);
        Assert.True(target.vesselTotalDamage > 0f);
    }

    [Fact]
    public void ABombReleasedByItselfFallsOnTheShipBelow()
    {
        StartBismarck();
        ui.aircraftmanager.alliesStrikeLoadout = 0;
        GameDataManager.windX = GameDataManager.windY = 0f;
        Vessel target = StrikeAtBismarck();
        Aircraft strike = ui.aircraftmanager.currentAirStrikeAircraft;
        Wait(10f);
        Assert.True(strike.forcedrop);
        Assert.True(target.vesselTotalDamage > 0f);
    }

    [Fact]
    public void ACancelledStrikeGoesBackToThePool()
    {
        StartBismarck();
        Press("FIRE/Do Action");
        Wait(6f);
        Press("Aircraft");
        Press("FIRE/Do Action");
        Assert.Equal(0, ui.aircraftmanager.alliesAirStrikes);
        Click("CancelProjectile");
        Assert.Equal(1, ui.aircraftmanager.alliesAirStrikes);
        Assert.Equal(1f, UIFunctions.autoNextTimer);
    }

    [Fact]
    public void AStrikeOverAShipIsShotDownByItsAntiAircraftFireAndGoesIntoTheSea()
    {
        StartMission(6);
        Press("FIRE/Do Action");
        Wait(6f);
        Program.Run(main, "click", "Bismarck SetCamera");
        Press("Aircraft");
        // Bismarck's fire is sure to hit within its reach.
        GameDataManager.enemyvesselsonlevel[0].shipData.antiAircraftValues = new Vector3(0, 0, 1e6f);
        Press("FIRE/Do Action");
        Aircraft strike = ui.aircraftmanager.currentAirStrikeAircraft;
        for (int i = 0; i < 50 && !strike.goingDown; i++) Wait(0.5f);
        Assert.True(strike.goingDown);
        Wait(10f);
        Assert.False(strike.gameObject.activeSelf);
        Assert.Equal(0, GameDataManager.playerinair);
    }
}
