/*
 * Drives the strategic screens through the same scene: a new campaign and its saved turn, the
 * shipyard's purchases and refusals, mission chains with their stars and renown, single missions
 * whose fleets the shipyard adds to, and the way back to the main menu from each. Helpers click
 * through the menus by button name, and BrowseTo steps the shipyard forward until a class label
 * matches. State is read from ui, its dynamiccampaign and missionmanager, and the static
 * GameDataManager. A Restart followed by continuing or reopening shows what the saved files kept.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The campaign, chain, mission and shipyard screens, run from the start's scene.
public class StrategicTests : SceneTest
{
    DynamicCampaign campaign { get { return ui.dynamiccampaign; } }

    void NewCampaign()
    {
        // A new Allied campaign is begun from the main menu, and it writes campaign.dat, which a
        // later test reads.
        Click("CampaignSelect");
        Click("NewCampaignAllies");
    }

    // Steps the shipyard to the class named, from the class it shows.
    void BrowseTo(string shipclass)
    {
        // The loop steps forward at most 30 times, so an unknown class fails the assertion below
        // instead of looping forever. The match is on the start of the label, for example "Tribal
        // Class" followed by the ship type.
        for (int i = 0; i < 30 && !ui.shipclass.Text.StartsWith(shipclass + " Class"); i++) Click("NextShip");
        Assert.StartsWith(shipclass + " Class", ui.shipclass.Text);
    }

    [Fact]
    public void ANewCampaignOpensOnItsDateRenownAndFleetAndNextTurnIsSavedForTheNextStart()
    {
        NewCampaign();
        Assert.Equal("1 September 1939", campaign.campaignDate.Text);
        Assert.Equal("Renown 50,000", ui.renownDisplay.Text);
        Assert.Equal(new[] { "Vanessa", "Vanoc", "Acasta" }, campaign.activeRosterObjects.Select(r => r.shipName.Text));
        Assert.Equal(new[] { "DD", "DD", "DD" }, campaign.activeRosterObjects.Select(r => r.shipClass.Text));
        Assert.Equal("Scapa Flow", campaign.activeRosterObjects[0].shipLocation.Text);

        // One NextTurn moves the calendar four days on and leaves the port backdrop's water
        // material with a texture.
        Click("NextTurn");
        Assert.Equal("5 September 1939", campaign.campaignDate.Text);
        Assert.NotNull(MainTexture("DynamicCampaign.portbackdrop.waterLayerMaterial"));

        // After Restart, Continue reads the saved campaign; turn 2 and the same three roster
        // entries show that NextTurn saved it.
        Restart();
        Click("CampaignSelect");
        Click("ContinueCampaign");
        Assert.Equal(2, campaign.campaignTurn);
        Assert.Equal("5 September 1939", campaign.campaignDate.Text);
        Assert.Equal(3, campaign.activeRosterObjects.Length);
    }

    [Fact]
    public void TheShipyardShowsEachClassAndABoughtShipJoinsTheFleet()
    {
        NewCampaign();
        Click("ShipyardInit");
        Assert.Equal("V and W Class Destroyer", ui.shipclass.Text);
        // Prices and renown are shown with a thousands separator.
        Assert.Equal("Buy Ship 7,500 Renown", ui.shipBuyButton.Text);
        Click("BuyShipConfirm");
        Assert.Equal("Purchase DD Vansittart\nfor 7,500 Renown?", ui.buyShipConfirm.Text);
        Click("BuyShip");
        Assert.Equal("Vansittart", campaign.activeRosterObjects[2].shipName.Text);
        // After a purchase, the shipyard shows the next ship of the class that has not been
        // bought, here Verdun.
        Assert.Equal("Verdun", ui.shipname.Text);
        BrowseTo("Tribal");
        // Guns, torpedo tubes, displacement and top speed fill one text, with its exact spacing
        // and line break.
        Assert.Equal("8 x 4.7\" / 4 x 21\" TT\n1,870t   36 kn max   ", ui.shipguns.Text);
        // The class's damage list is the layout its ships are given.
        Assert.Equal(GameDataManager.enemyvesselsonlevel[0].damagesystem.damageArray, ui.database.rnDatabaseShipData[GameDataManager.ActiveShip].damageArray);
        Assert.Equal("4.7\" Shells\nTorpedoes", ui.ammoSummary.Text);

        Click("BuyShipConfirm");
        Assert.Equal("Purchase DD Afridi\nfor 12,500 Renown?", ui.buyShipConfirm.Text);
        Click("BuyShip");
        // 50,000 less 7,500 and 12,500 leaves 30,000, so each purchase took exactly its listed
        // price.
        Assert.Equal(30000, campaign.currentRenown);
        Assert.Contains("Afridi", campaign.activeRosterObjects.Select(r => r.shipName.Text));
        Assert.True(campaign.fleetManager.activeSelf);

        // The shipyard's preview model sits in enemyshipsonlevel[0]; it is held here so its
        // destruction on leaving can be checked.
        GameObject preview = GameDataManager.enemyshipsonlevel[0];
        Click("LeaveShipyard");
        Assert.False(GameDataManager.startRender);
        // Unity's overloaded == reports a destroyed object as null, which is why the check uses ==
        // null rather than Assert.Null.
        Assert.True(preview == null);
        Assert.False(ui.MainCamera.activeSelf);
        Assert.False(ui.shipyardRightPanel.activeSelf);
    }

    [Fact]
    public void TheShipyardRefusesWhatTheCampaignCannotBuy()
    {
        NewCampaign();
        Click("ShipyardInit");
        BrowseTo("Revenge");
        Click("BuyShipConfirm");
        // The refusal for Revenge is for renown, and the error box opens over the Fleet Manager.
        Assert.Equal("Insufficient Renown", ui.shipyardError.Text);
        Assert.True(campaign.dialogueErrorBox.activeSelf);
        Click("DismissShipyardError");
        Assert.True(campaign.fleetManager.activeSelf);
        Assert.False(campaign.dialogueErrorBox.activeSelf);

        BrowseTo("King George V");
        Click("BuyShipConfirm");
        // The error text for a class not yet in service also gives the date from which it becomes
        // available.
        Assert.Equal("Ship Class not ready for action.\nAvailable: 1 September 1940", ui.shipyardError.Text);
        Click("DismissShipyardError");
        // Opened again on the campaign's first class, the shipyard dates that class afresh.
        Click("LeaveShipyard");
        Click("BackToMain");
        Click("CampaignSelect");
        Click("ContinueCampaign");
        Click("ShipyardInit");
        Assert.Equal("V and W Class Destroyer", ui.shipclass.Text);
        Assert.Equal("", campaign.availableDate.Text);
        Click("BuyShipConfirm");
        Assert.Equal("Purchase DD Vansittart\nfor 7,500 Renown?", ui.buyShipConfirm.Text);
        // Left with the purchase dialog open, the shipyard takes it away and the Fleet Manager comes back.
        Click("LeaveShipyard");
        Assert.False(campaign.buyShipDialogue.activeSelf);
        Assert.True(campaign.fleetManager.activeSelf);
        Click("ShipyardInit");

        BrowseTo("York");
        // Renown is raised to 200,000 so that price cannot cause the refusal that follows two York
        // purchases.
        campaign.currentRenown = 200000;
        for (int i = 0; i < 2; i++) { Click("BuyShipConfirm"); Click("BuyShip"); }
        Click("BuyShipConfirm");
        Assert.Equal("Ship already in Fleet or Sunk", ui.shipyardError.Text);

        // Writing 0 into the first 30 entries of playerShipClasses leaves no entry free, and the
        // next confirm is expected to report Fleet Full.
        System.Array.Fill(campaign.playerShipClasses, 0, 0, 30);
        Click("BuyShipConfirm");
        Assert.Equal("Fleet Full", ui.shipyardError.Text);
    }

    [Fact]
    public void AChainShowsItsMissionsStarsRenownAndFleet()
    {
        Click("ChainSelect");
        Click("PlayAllies");
        MissionManager missions = ui.missionmanager;
        // The chain screen lists 50 missions and starts with the same 50,000 renown as a campaign.
        Assert.Equal(50, missions.chainrosterobjects.Length);
        Assert.Equal("Renown 50,000", missions.chainRenownText.Text);
        Click("ShipyardInit");
        Click("BuyShipConfirm");
        Click("BuyShip");
        // The chain fleet starts empty, so after one purchase it holds exactly one ship, Vanessa.
        Assert.Equal("Vanessa", missions.chainFleetList.items.Single().GetComponent<ShipRosterObject>().shipName.Text);

        // A score equal to the zone's tonnage gives three stars and half of it gives one; the
        // third mission, with no score set, shows none.
        campaign.playerChainScores[0] = missions.chainZoneTonnage[0];
        campaign.playerChainScores[1] = missions.chainZoneTonnage[1] * 0.5f;
        missions.SetChainStars();
        Assert.Equal(new[] { "***", "*", "" }, missions.chainrosterobjects.Take(3).Select(m => m.stars.Text));

        Restart();
        Click("ChainSelect");
        Click("PlayAllies");
        // After Restart the chain keeps its renown, 50,000 less the 7,500 paid, and its one-ship
        // fleet, so chain purchases are saved on their own.
        Assert.Equal("Renown 42,500", ui.missionmanager.chainRenownText.Text);
        Assert.Single(ui.missionmanager.chainFleetList.items);
    }

    [Fact]
    public void ASingleMissionIsChosenAndTheShipyardAddsToItsFleet()
    {
        Click("MissionSelect");
        Click("NextMission");
        MissionManager missions = ui.missionmanager;
        // One NextMission moves from the first mission to index 1.
        Assert.Equal(1, missions.currentMission);
        Assert.StartsWith("Battle of the River Plate", missions.missionBriefing.Text);
        Click("ShipyardInit");
        // In a single mission the button reads Add Ship with no price, and confirming adds the
        // ship at once with no purchase dialog.
        Assert.Equal("Add Ship", ui.shipBuyButton.Text);
        Click("BuyShipConfirm");
        // rnShipClasses holds the mission's class indices; the added V and W destroyer appears as
        // 0 after the three ships already present.
        Assert.Equal(new[] { 13, 10, 10, 0 }, missions.missionrosterobjects[1].rnShipClasses);
        Assert.EndsWith("Your ships: CA Exeter, CL Ajax, CL Achilles, DD Vanessa", missions.missionBriefing.Text);
        Assert.True(missions.missionGUI.activeSelf);
        Assert.False(ui.shipyardRightPanel.activeSelf);

        // The Leander class's ships the mission lacks, each named by the panel as it is added, then none.
        var names = new System.Collections.Generic.List<string>();
        // The loop is bounded at six tries and stops at the first refusal. Each pass reopens the
        // shipyard on Leander, whose panel names the next ship of the class not yet in the
        // mission.
        for (int i = 0; i < 6 && ui.shipyardError.Text == ""; i++)
        {
            Click("ShipyardInit");
            BrowseTo("Leander");
            string named = ui.shipname.Text;
            Click("BuyShipConfirm");
            if (ui.shipyardError.Text == "") { Assert.EndsWith(", CL " + named, missions.missionBriefing.Text); names.Add(named); }
        }
        Assert.Equal("Ship already in Fleet", ui.shipyardError.Text);
        Click("DismissShipyardError");
        Assert.Equal(new[] { "Leander", "Neptune", "Orion", "Sydney", "Perth" }, names);
        // One ship from the class after the first brings rnShipClasses to 10 entries, and the next
        // confirm is refused as Fleet Full.
        Click("ShipyardInit");
        Click("NextShip");
        Click("BuyShipConfirm");
        Click("ShipyardInit");
        Click("BuyShipConfirm");
        Assert.Equal(10, missions.missionrosterobjects[1].rnShipClasses.Length);
        Assert.Equal("Fleet Full", ui.shipyardError.Text);
        Click("DismissShipyardError");
        // Dismissing the error in a single mission does not bring up the campaign's Fleet Manager.
        Assert.False(campaign.fleetManager.activeSelf);
    }

    [Fact]
    public void TheMainMenuIsReachedBackFromEachScreenAndTheChainLeavesTheCampaignAlone()
    {
        NewCampaign();
        string saved = System.IO.Path.Combine(dataPath, "campaign.dat");
        // The campaign file's bytes are kept so the test can later show that nothing done in the
        // chain writes to it.
        byte[] campaignData = System.IO.File.ReadAllBytes(saved);
        // From the open shipyard: its panel and its preview go with the campaign's screens.
        Click("ShipyardInit");
        GameObject preview = GameDataManager.enemyshipsonlevel[0];
        Click("BackToMain");
        Assert.False(campaign.campaignZones.activeSelf);
        Assert.False(campaign.fleetManager.activeSelf);
        Assert.False(ui.shipyardRightPanel.activeSelf);
        Assert.True(preview == null);
        Click("ChainSelect");
        Click("PlayAllies");
        // The chain's screen has no Next Turn button; that button belongs to the campaign.
        Assert.DoesNotContain("NextTurn: Next Turn", Program.Show());
        Click("ShipyardInit");
        Click("BuyShipConfirm");
        Click("BuyShip");
        // A purchase in the chain leaves campaign.dat byte for byte as it was.
        Assert.Equal(campaignData, System.IO.File.ReadAllBytes(saved));
        Click("BackToMain");
        Click("MissionSelect");
        Click("BackToMain");
        Assert.False(ui.missionmanager.missionGUI.activeSelf);
        Assert.Contains("CampaignSelect: Start New Campaign", Program.Show());
    }
}
