/*
 * The tests play battles through the input helpers inherited from SceneTest: StartMission, Click
 * and Press on named buttons or actions, Program.Run commands such as set, click, drag and scroll,
 * and Wait between steps that take time. After each step they read the shared static state in
 * GameDataManager, ManualCameraZoom and TacticalMap, the vessels, the ui fields and the text from
 * Program.Show. A ship's turn runs in order as a move phase and then a weapon phase, and
 * takenaction counts the phases it has used. That is why weapon tests call Move first and why
 * passing a turn takes two cancels. Several tests carry on into the campaign, chain, training and
 * mission screens that a battle returns to.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// A battle from the start: loading, the turn loop of both sides, movement, targeting, camera, quitting.
public class BattleTests : SceneTest
{
    // No action in both phases: the move and the weapon.
    void PassTurn()
    {
        // Each CancelTurn ends one phase, and the two seconds let the hand-over finish before the
        // next click. After both phases the ship's takenaction is 2, as the AI-off test checks.
        for (int phase = 0; phase < 2; phase++)
        {
            Click("CancelTurn");
            Wait(2f);
        }
    }

    void Move()
    {
        // This runs whatever phase the HUD has chosen. Six seconds is how long these tests let a
        // move play out before they read positions.
        Press("FIRE/Do Action");
        Wait(6f);
    }

    [Fact]
    public void ABattleStartsWithTheHudOnTheFirstPlayerShip()
    {
        StartMission(0);
        Assert.True(GameDataManager.HUDActive);
        Assert.True(GameDataManager.PlayersTurn);
        Assert.Equal(2, GameDataManager.playerNumberofShips);
        Assert.Equal(2, GameDataManager.enemyNumberofShips);
        // Show's text carries the active ship's name and speed on two lines, so the whole string
        // must match, including the newline.
        Assert.Contains("currentShipName: DD Acasta\n26.3kn", Program.Show());
        Assert.Equal(new[] { "Acasta", "Achates", "T1", "T2" }, ui.levelloadmanager.tacticalmap.allVesselsList.Select(v => v.name));
        // The index stored on each ship's data matches its place in the tactical map's list. The
        // fourth vessel, T2, holds 3.
        Assert.Equal(3, ui.levelloadmanager.tacticalmap.allVesselsList[3].shipData.allVesselListIndex);
        // With a precision of 0 the distance is rounded to whole units before it is compared with
        // 40.
        Assert.Equal(40f, Vector3.Distance(GameDataManager.playervesselsonlevel[0].transform.position, GameDataManager.enemyvesselsonlevel[0].transform.position), 0);
    }

    [Fact]
    public void AMoveSailsTheShipOnItsRudderAndTelegraphAndAFleetMoveSailsThemAll()
    {
        StartMission(0);
        Vector3 start = Active.transform.position;
        Program.Run(main, "set", "RudderSlider 0.75");
        Click("SolutionUpdate");
        Assert.Equal(15f, Active.RudderAngle);
        Click("IncreaseTelegraph");
        Assert.Equal(5, Active.Telegraphvalue);
        Move();
        Vessel first = GameDataManager.playervesselsonlevel[0];
        // A move at telegraph 5 is expected to cover between 2 and 4 units. The blocking test
        // later compares its 0.05 limit with this.
        Assert.InRange(Vector3.Distance(start, first.transform.position), 2f, 4f);
        Assert.InRange(first.transform.eulerAngles.y, 5f, 90f);
        // After the move only the weapon phase is left, so one action has been taken.
        Assert.Equal(1, first.takenaction);

        // Cancelling the first ship's weapon phase hands the turn to the second ship. Its position
        // is kept to show that the fleet move sails it too.
        Click("CancelTurn");
        Wait(2f);
        Vector3 second = Active.transform.position;
        ui.allMove.SetToggleState(1);
        Move();
        Assert.NotEqual(second, GameDataManager.playervesselsonlevel[1].transform.position);
        // A fleet move leaves the second ship with both of its actions used.
        Assert.Equal(2, GameDataManager.playervesselsonlevel[1].takenaction);
    }

    [Fact]
    public void ASubmarineDivesAStepAndRisesAStep()
    {
        Click("MissionSelect");
        // Eight clicks step forward from the first mission to the one these submarine checks need.
        for (int i = 0; i < 8; i++) Click("NextMission");
        Click("PlayAxis");
        Click("LoadBattle");
        Wait(30f);
        Vessel boat = Active;
        Assert.Equal(1, boat.submarineFunctions.currentDepth);
        // From depth 1, Dive is reached with two clicks. Once the boat is submerged, Surface comes
        // after one, so the order of the move actions follows the depth.
        Click("NextMoveAction");
        Click("NextMoveAction");
        Assert.Equal("Dive", ui.moveActionButton.Text);
        Move();
        Assert.Equal(2, boat.submarineFunctions.currentDepth);
        // The precision of 3 compares the height to three decimal places after the dive step.
        Assert.Equal(999.7f, boat.transform.position.y, 3);
        PassTurn();
        // With the rest of the player's side passed and the enemy's turn waited out, the turn
        // comes round to the same boat, which Assert.Same checks.
        for (int ship = 1; ship < 3; ship++) PassTurn();
        Wait(30f);
        Assert.Same(boat, Active);
        Click("NextMoveAction");
        Assert.Equal("Surface", ui.moveActionButton.Text);
        Move();
        Assert.Equal(1, boat.submarineFunctions.currentDepth);
        Assert.Equal(999.9f, boat.transform.position.y, 3);
    }

    [Fact]
    public void WeaponsAreChosenAndTargetsRead()
    {
        StartMission(0);
        Move();
        // Right after a move the weapon phase starts on action 0, and NextAction steps to 1.
        Assert.Equal(0, GameDataManager.CurrentAction);
        Click("NextAction");
        Assert.Equal(1, GameDataManager.CurrentAction);
        Assert.Equal("4.7\" Guns Rapid Fire", ui.ActionDisplayBar[0].Text);
        Press("Set Target");
        Assert.StartsWith("TB T", ui.targetInfo.Text);
        // The click command's argument names a ship followed by what is clicked on it. Here it
        // selects T1 as the current target.
        Program.Run(main, "click", "T1 CameraShipSelection");
        Assert.Equal("T1", ui.currentTarget.name);
        Press("Binoculars");
        // The ship shown with binoculars is the one Set Target chose, so its name is read from
        // lastTarget rather than fixed.
        Program.Run(main, "click", Active.lastTarget.name + " CameraShipSelection");
        Assert.Contains("shipname: " + Active.lastTarget.name, Program.Show());
        Assert.Contains("shipclass: Type 35 Class Torpedo Boat", Program.Show());
        // The ship's info only: none of the campaign's buttons.
        Assert.DoesNotContain(Program.Show(), w => w.StartsWith("NextTurn:") || w.StartsWith("ShipyardInit:") || w.StartsWith("BackToMain:"));
    }

    [Fact]
    public void AStormThrowsLightningFarFromTheCameraAndItGoesBackToItsPool()
    {
        StartMission(6);
        Assert.True(LevelLoadManager.isStorm);
        GameObject lightning = EngineLoop.Scene.First(g => g.activeInHierarchy && g.name == "lightningObjects(Clone)");
        Vector3 camera = ManualCameraZoom.maincameratransform.position;
        Assert.Equal(1020f, lightning.transform.position.y);
        // The camera is lifted to the lightning's height so that only the horizontal distance is
        // measured. That distance must be about 300 units.
        Assert.InRange(Vector3.Distance(new Vector3(camera.x, 1020f, camera.z), lightning.transform.position), 290f, 310f);
        Wait(3f);
        // Three seconds after the strike the clone is inactive but still in the scene, so it can
        // be used again.
        Assert.False(lightning.activeSelf);
    }

    [Fact]
    public void OptionsOpenedInABattleGoBackToIt()
    {
        StartMission(0);
        Click("QuitLevel");
        // The combat options are opened from the quit dialogue, and accepting them returns to the
        // HUD.
        Click("BringInOptionsCombat");
        Assert.Equal(-1614f, OptionsManager.optionsPanel.transform.localPosition.y);
        Click("AcceptOptions");
        Assert.False(OptionsManager.optionsPanel.activeSelf);
        Assert.True(ui.HUDholder.activeSelf);
        // startRender stays false, so the battle has not ended. After the report in
        // TheLastTurnEndsTheBattleWithTheReport it is true.
        Assert.False(GameDataManager.startRender);
    }

    [Fact]
    public void AShipSteeredIntoAnotherIsBlocked()
    {
        StartMission(0);
        Vessel ship = Active, other = GameDataManager.playervesselsonlevel[1];
        // The ship is put 0.3 units behind the other along that ship's heading, close enough for
        // their colliders to overlap.
        ship.transform.position = other.transform.position - other.transform.forward * 0.3f;
        // A tenth of a second lets a physics step run, and its trigger contact records the other
        // ship as collidedVessel.
        Wait(0.1f);
        Assert.Same(other, ship.shipData.collidedVessel);
        Vector3 start = ship.transform.position;
        Move();
        // A normal move covers 2 to 4 units, so less than 0.05 shows the blocked ship stayed put.
        Assert.True(Vector3.Distance(start, ship.transform.position) < 0.05f);
    }

    [Fact]
    public void ACompressedMoveIsOfferedAgainAndTheWeaponPhaseFollowsANormalMove()
    {
        StartMission(0);
        Program.Run(main, "set", "compressMove 1");
        Move();
        // A compressed move spends both phases of every player ship at once.
        Assert.All(GameDataManager.playervesselsonlevel, v => Assert.Equal(2, v.takenaction));
        Click("CompleteAction");
        // Twelve seconds cover the enemy's turn, so the player's side is active again.
        Wait(12f);
        Assert.True(GameDataManager.PlayersTurn);
        Assert.True(ui.compressMove.gameObject.activeSelf);
        // The compressed-move toggle is offered again but is reset to its first state, so the next
        // move is a normal one.
        Assert.Equal(0, ui.compressMove.StateNum);
        Move();
        Assert.Equal(1, Active.takenaction);
        // Any value other than -1 shows a weapon action has been chosen for the phase that
        // follows.
        Assert.NotEqual(-1, GameDataManager.CurrentAction);
    }

    [Fact]
    public void ATurnGoesOnAfterARefusedActionAndAfterItsShipSinks()
    {
        // Orion has only B turret left: astern, no gun bears.
        StartMission(10);
        PassTurn();
        PassTurn();
        Vessel orion = Active;
        Assert.Equal("Orion", orion.name);
        Move();
        Assert.Equal(0, GameDataManager.CurrentAction);
        Program.Run(main, "set", "grabBox2 709");
        Press("FIRE/Do Action");
        Assert.Equal("No Guns on Target", ui.USNactionTextlocal.Text);
        Assert.Same(orion, Active);
        // Another action is chosen on the HUD: no action, and the turn is handed on.
        for (int i = 0; i < 10 && GameDataManager.CurrentAction != 23; i++) Click("NextAction");
        Press("FIRE/Do Action");
        Assert.False(GameDataManager.PlayersTurn);

        // A ship sunk as its turn begins hands it on at FIRE.
        Wait(20f);
        Vessel sunk = Active;
        Assert.Equal(0, sunk.takenaction);
        // The ship is sunk before it acts, so its takenaction is still 0.
        sunk.bouyancyCompartments[0].SinkShip(sunk, false);
        Press("FIRE/Do Action");
        Wait(6f);
        Assert.True(GameDataManager.PlayersTurn);
        Assert.NotSame(sunk, Active);
        // The ship that takes over starts its turn fresh.
        Assert.Equal(0, Active.takenaction);
    }

    [Fact]
    public void WithTheAIOffPassedTurnsGoToTheEnemyAndARoundLowersTheTurnCount()
    {
        Click("MissionSelect");
        Click("ToggleAI");
        Click("LoadBattle");
        Wait(0.1f);
        // The first enemy's position is kept to show that, with the AI off, it has not moved by
        // the time the enemy turn is over.
        Vector3 place = GameDataManager.enemyvesselsonlevel[0].transform.position;
        for (int ship = 0; ship < 2; ship++)
        {
            PassTurn();
            Assert.Equal(2, GameDataManager.playervesselsonlevel[ship].takenaction);
        }
        Assert.False(GameDataManager.PlayersTurn);
        Wait(12f);
        Assert.True(GameDataManager.PlayersTurn);
        Assert.Equal(19, GameDataManager.turnNumber);
        Assert.Equal(0, GameDataManager.activePlayerSlot);
        // The enemy turn ends with every enemy ship's actions reset.
        Assert.All(GameDataManager.enemyvesselsonlevel, v => Assert.Equal(0, v.takenaction));
        Assert.Equal(place, GameDataManager.enemyvesselsonlevel[0].transform.position);
    }

    [Fact]
    public void TheLastTurnEndsTheBattleWithTheReport()
    {
        // battleTurns is set before StartMission so that the battle loads with only one turn.
        ui.levelloadmanager.battleTurns = 1;
        StartMission(0);
        // noAI is cleared only after StartMission, so the AI plays the enemy side during the 14
        // seconds waited.
        MissionManager.noAI = false;
        PassTurn();
        PassTurn();
        Wait(14f);
        Assert.Equal("DONE", ui.completeActionText.Text);
        Assert.Equal(-6, GameDataManager.turnNumber);
        Click("CompleteAction");
        Assert.True(GameDataManager.startRender);
        // The report rows hold class and name with a trailing newline. Row 0 lists the first ally
        // and row 1 the second axis ship.
        Assert.Equal("DD Acasta\n", ui.actionReportRosterObjects[0].shipClassNameAllies.Text);
        Assert.Equal("TB T2\n", ui.actionReportRosterObjects[1].shipClassNameAxis.Text);
        // The earned points read 0 because no ship was sunk.
        Assert.Equal("0", ui.earnedPoints.Text);
    }

    [Fact]
    public void TheCameraFollowsZoomsAndShowsTheMap()
    {
        StartMission(0);
        Move();
        Press("Set Target");
        Press("Binoculars");
        Assert.True(ManualCameraZoom.binoculars);
        Press("Binocular Zoom");
        Assert.Equal(7.5f, ui.MainCamera.GetComponent<Camera>().fieldOfView);
        Press("Binocular Zoom");
        Press("Binocular Zoom");
        // Each further press halves the field of view: 7.5, then 3.75, then 1.875.
        Assert.Equal(1.875f, ui.MainCamera.GetComponent<Camera>().fieldOfView);
        Click("LookAtTarget");
        Click("CancelZoom");
        // CancelZoom leaves binocular mode, and the next LookAtTarget then moves the camera's
        // target to the last target.
        Assert.False(ManualCameraZoom.binoculars);
        Click("LookAtTarget");
        Assert.Same(Active.lastTarget.transform, ManualCameraZoom.target);
        Click("BackToPlayerShip");
        Assert.Same(Active.transform, ManualCameraZoom.target);
        Program.Run(main, "click", "T2 SetCamera");
        Assert.Equal("T2", ManualCameraZoom.target.name);
        Wait(0.1f);
        Vector3 camera = ui.MainCamera.transform.position;
        Assert.InRange(Vector3.Distance(camera, ManualCameraZoom.target.position), 1f, 10f);
        // The ocean has followed the camera there, snapped to its grid.
        Vector3 sea = ui.levelloadmanager.oceanObjectInstance.transform.position;
        // The z coordinate of the ocean's position is a whole multiple of 10.
        Assert.Equal(0f, sea.z % 10f);
        // The ocean lies within 15 units of the camera on the horizontal plane, with heights
        // ignored.
        Assert.InRange(Vector3.Distance(new Vector3(sea.x, 0, sea.z), new Vector3(camera.x, 0, camera.z)), 0f, 15f);

        Press("Camera Mode");
        Press("Camera Mode");
        // Two presses bring the camera-mode button to state 2, where the camera no longer follows
        // the IJN ships.
        Assert.Equal(2, ui.followIJNButton.StateNum);
        Assert.False(GameDataManager.followIJN);

        // The view turns with a drag, the more the higher the sensitivity.
        float x = ManualCameraZoom.x;
        Program.Run(main, "drag", "1 0");
        float turned = ManualCameraZoom.x - x;
        Assert.True(turned > 0f);
        ManualCameraZoom.sensitivity *= 2f;
        Program.Run(main, "drag", "1 0");
        // Subtracting the first turn from the total gives the second drag's turn. At twice the
        // sensitivity it must be twice the first, to three decimal places.
        Assert.Equal(2f * turned, ManualCameraZoom.x - x - turned, 3);
        // The wheel brings it no nearer than its least distance, and takes it out again at once.
        Program.Run(main, "scroll", "100");
        Assert.Equal(ManualCameraZoom.minDistance, ManualCameraZoom.distance);
        Program.Run(main, "scroll", "-0.1");
        Assert.True(ManualCameraZoom.distance > ManualCameraZoom.minDistance);

        // The battle's ocean is tiled under the camera, and its sound plays.
        Transform ocean = ui.levelloadmanager.oceanObjectInstance.transform;
        Assert.Same(ocean, ui.MainCamera.GetComponent<OceanTiling>().oceanposition);
        Assert.True(ocean.gameObject.activeInHierarchy);
        Assert.True(ui.oceansound.isPlaying);
        Press("Map");
        Assert.True(TacticalMap.tacMapEnabled);
        // All four vessels, two on each side, appear as active contacts on the map.
        Assert.Equal(4, ui.levelloadmanager.tacticalmap.mapContact.Count(c => c.activeSelf));
        Press("Map");
        Assert.False(TacticalMap.tacMapEnabled);
    }

    [Fact]
    public void QuittingAsksFirstThenReportsAndCleansUpBackToTheMissions()
    {
        StartMission(0);
        Click("QuitLevel");
        Assert.True(ui.dialogueBox.gameObject.activeSelf);
        // The quit dialogue hides the HUD while it is open, and QuitLevelNo brings the HUD back.
        Assert.False(ui.HUDholder.activeSelf);
        Click("QuitLevelNo");
        Assert.True(ui.HUDholder.activeSelf);
        Click("QuitLevel");
        Click("QuitLevelYes");
        Assert.Equal("Score", ui.earnedText.Text);
        Click("CleanupLevel");
        Assert.False(GameDataManager.HUDActive);
        Assert.True(ui.missionmanager.missionGUI.activeSelf);
        Assert.True(ui.missionmanager.missionBriefing.gameObject.activeInHierarchy);
        // Cleanup leaves no object with a Vessel in the scene.
        Assert.DoesNotContain(EngineLoop.Scene, g => g.GetComponent<Vessel>() != null);
    }

    [Fact]
    public void ACampaignEncounterIsFoughtAndItsCleanUpSavesAndTurns()
    {
        // A run in which the enemy's ships stay in the zone when the battle's turn ends.
        Restart(4);
        Click("CampaignSelect");
        Click("NewCampaignAllies");
        DynamicCampaign campaign = ui.dynamiccampaign;
        // Array.Fill with start 1 and count 39 sets entries 1 through 39 to -1 and leaves entry 0
        // alone, so only the first enemy ship remains in play.
        System.Array.Fill(campaign.enemyShipClasses, -1, 1, 39);
        // Two ships sail from port to the zone picked on the map.
        Program.Run(main, "click", "Skagerrak SelectZone");
        Assert.True(campaign.zoneInfoPanel.activeSelf);
        Program.Run(main, "click", "Vanessa MarkShip");
        Program.Run(main, "click", "Vanoc MarkShip");
        Click("NextTurn");
        // The two marked ships share one location, and the third, which was not marked, stays
        // elsewhere.
        Assert.Equal(new[] { 17, 17, 9 }, campaign.playerShipLocations.Take(3));
        Assert.Equal(1, campaign.playerShipStatus[0]);
        Assert.StartsWith("Skagerrak\nYour ships: 2 warships", campaign.zoneInfo.Text);
        // A U-boat and a warship in the zone: the warship is offered first.
        campaign.enemyShipLocations[0] = campaign.currentZone;
        // Entry 1, cleared by the fill above, is brought back as the warship in the same zone as
        // entry 0. The per-zone counts are set to match before SetFilter.
        campaign.enemyShipClasses[1] = 1;
        campaign.enemyShipInstances[1] = 0;
        campaign.enemyShipLocations[1] = campaign.currentZone;
        campaign.enemyWarshipsInZone[campaign.currentZone] = 1;
        campaign.enemySubmarinesInZone[campaign.currentZone] = 1;
        campaign.SetFilter();
        Assert.True(campaign.combatBox.activeSelf);
        Click("LoadBattle");
        Wait(0.1f);
        Assert.Equal(2, GameDataManager.playerNumberofShips);
        // Only one enemy is loaded, Z23, so the warship's encounter is fought first.
        Assert.Equal("Z23", GameDataManager.enemyvesselsonlevel.Single().name);
        Click("WithdrawAll");
        Click("CleanupLevel");
        Assert.Equal(3, campaign.campaignTurn);
        // Cleanup writes the campaign file under the test's data path.
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dataPath, "campaign.dat")));
        Assert.True(campaign.campaignZones.activeSelf);
        Assert.True(campaign.fleetManager.activeSelf);
        // Through the turn the battle ended the warship is not offered again, and the U-boat is.
        Assert.Equal(1, campaign.encounterInZonesDone[campaign.currentZone]);
        Assert.Equal(new[] { "U-96" }, campaign.activeCombatRosterObjects.Select(r => r.shipName.Text));
        Click("LoadBattle");
        Wait(0.1f);
        Click("WithdrawAll");
        Click("CleanupLevel");
        // The second encounter in the zone counts as done, and nothing is left to offer, so the
        // combat box closes.
        Assert.Equal(2, campaign.encounterInZonesDone[campaign.currentZone]);
        Assert.False(campaign.combatBox.activeSelf);

        Program.Run(main, "click", "Vanessa MarkShip");
        Click("NextTurn");
        // Marking Vanessa again and ending the turn brings it back to location 9 with status 0.
        Assert.Equal(9, campaign.playerShipLocations[0]);
        Assert.Equal(0, campaign.playerShipStatus[0]);
    }

    [Fact]
    public void ATrainingBattleShowsItsTutorialAndEndsBackOnTheTrainingScreen()
    {
        Click("TrainingSelect");
        Click("LoadBattle");
        Wait(0.1f);
        GameObject tutorial = ui.missionmanager.tutorialPages;
        Assert.True(tutorial.activeInHierarchy);
        Assert.Equal("Acasta", Active.name);
        Click("QuitLevel");
        Click("QuitLevelYes");
        Click("CleanupLevel");
        Wait(0.1f);
        // This uses == rather than Assert.Null, which checks only for a null reference, so the
        // object's own equality decides whether the destroyed tutorial counts as null.
        Assert.True(tutorial == null);
        Assert.True(ui.missionmanager.trainingGUI.activeSelf);
        Click("LeaveTraining");
        Assert.False(GameDataManager.trainingMode);
        Assert.Contains("TrainingSelect: Training", Program.Show());
    }

    [Fact]
    public void WinningTheChainShowsTheVictoryAndUnlocksTheLionFromTheNextStart()
    {
        Click("ChainSelect");
        Click("PlayAllies");
        Click("ShipyardInit");
        Click("BuyShipConfirm");
        Click("BuyShip");
        Click("PrevMission");
        Click("LoadBattle");
        Wait(0.1f);
        // Every enemy ship is sunk through its compartment 4, which wins the chain battle before
        // quitting.
        foreach (Vessel enemy in GameDataManager.enemyvesselsonlevel) enemy.bouyancyCompartments[4].SinkShip(enemy, false);
        Click("QuitLevel");
        Click("QuitLevelYes");
        Click("CleanupLevel");
        Assert.Equal("Allied Victory", ui.dynamiccampaign.rndEventTitle.Text);
        Assert.EndsWith("Lion Class Battleship now available in 1) Single Battles and 2) Campaign.", ui.dynamiccampaign.rndEventText.Text);
        Click("ChainSelect");
        Assert.False(ui.dynamiccampaign.rndEventPage.activeSelf);
        Assert.True(ui.chainSelectScreen.activeSelf);

        // The unlock survives a restart, so it is kept beyond the running session.
        Restart();
        Assert.True(GameDataManager.rnChainComplete);
        // It is offered in the single battles and the campaign, not in the chains.
        Click("ChainSelect");
        Click("PlayAllies");
        Click("ShipyardInit");
        // In the chain shipyard, thirty clicks through the ships never show the Lion class.
        for (int i = 0; i < 30; i++) { Click("NextShip"); Assert.NotEqual("Lion Class Battleship", ui.shipclass.Text); }
        Click("LeaveShipyard");
        Click("BackToMain");
        Click("MissionSelect");
        Click("ShipyardInit");
        // The loop stops as soon as the Lion class shows, and the assert fails if it never does
        // within 30 clicks.
        for (int i = 0; i < 30 && ui.shipclass.Text != "Lion Class Battleship"; i++) Click("NextShip");
        Assert.Equal("Lion Class Battleship", ui.shipclass.Text);
    }

    [Fact]
    public void AShipThatRunsOntoLandSinks()
    {
        StartMission(2);
        GameObject land = EngineLoop.Scene.FirstOrDefault(g => g.name == "Land");
        Assert.NotNull(land);
        // The ship is placed 3.2 units along the land's negative right axis.
        Active.transform.position = land.transform.position - land.transform.right * 3.2f;
        // Turning the land's rotation 90 degrees about y makes the ship's bow face along the
        // land's right axis, which points toward the land.
        Active.transform.rotation = land.transform.rotation * Quaternion.Euler(0, 90, 0);
        Program.Run(main, "set", "RudderSlider 0.5");
        Click("SolutionUpdate");
        Move();
        Assert.True(GameDataManager.playervesselsonlevel[0].isSinking);
        // Running aground counts as one player ship sunk.
        Assert.Equal(1, GameDataManager.playersunk);
    }
}
