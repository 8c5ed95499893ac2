using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The dynamic campaign: both navies' rosters (40 slots, -1 empty), renown and experience, the
/// zones and their encounters, the campaign date, and the screens that show them.
/// </summary>
public class DynamicCampaign : MonoBehaviour
{
	public static int currentShipToRender;

	public UIFunctions uifunctions;
	public int campaignTurn;
	public int currentRenown;
	public int currentZone;
	public int nextFifty;
	public int currentShipInstance;
	public bool assignToFleet;

	// Player roster
	public int[] playerShipClasses = new int[40];
	public int[] playerShipInstances = new int[40];
	public int[] playerShipLocations = new int[40];
	public int[] playerShipStatus = new int[40];
	public int[] playerShipToggles = new int[40];
	public int[] playerShipMoves = new int[40];
	public int[] playerShipRepairTime = new int[40];
	public string[] playerDamageStatus = new string[40];
	public float[] playerXP = new float[40];
	public int[] playerPrimaryAmmo = new int[40];
	public int[] playerSecondaryAmmo = new int[40];
	public int[] playerTorpedoAmmo = new int[40];
	public int[] playerShipClassesSunk = new int[0];
	public int[] playerShipInstancesSunk = new int[0];
	public float[] playerChainScores = new float[50];

	// Enemy roster
	public int[] enemyShipClasses = new int[40];
	public int[] enemyShipInstances = new int[40];
	public int[] enemyShipLocations = new int[40];
	public int[] enemyInFormationWith = new int[40];
	public int[] enemyLastDisturbed = new int[40];
	public int[] enemyPrimaryAmmo = new int[40];
	public int[] enemySecondaryAmmo = new int[40];
	public int[] enemyTorpedoAmmo = new int[40];
	public int[] enemyShipClassesSunk = new int[0];
	public int[] enemyShipInstancesSunk = new int[0];

	// Zones
	public int[] playerWarshipsInZone = new int[40];
	public int[] playerSubmarinesInZone = new int[40];
	public int[] enemyWarshipsInZone = new int[40];
	public int[] enemySubmarinesInZone = new int[40];
	public int[] encounterInZonesDone = new int[40];
	int[] standingMarks = new int[40];

	// Tallies
	public int pShipsSunk;
	public int pShipTons;
	public int pMerchantsSunk;
	public int pMerchantTons;
	public int eShipsSunk;
	public int eShipTons;
	public int eMerchantsSunk;
	public int eMerchantTons;

	// Screens
	public ShipRosterObject[] activeRosterObjects = new ShipRosterObject[0];
	public ShipRosterObject[] activeCombatRosterObjects = new ShipRosterObject[0];
	public ShipRosterObject[] activePortRosterObjects = new ShipRosterObject[0];
	public ShipRosterObject[] activePatrolRosterObjects = new ShipRosterObject[0];
	public ShipRosterObject[] activeShipInstancesObjects = new ShipRosterObject[0];
	public GameObject campaignZones;
	public GameObject fleetManager;
	public GameObject dialogueErrorBox;
	public GameObject buyShipDialogue;
	public GameObject combatBox;
	public GameObject filterBar;
	public GameObject zoneInfoPanel;
	public GameObject zoneInfoToolbar;
	public GameObject shipyardOnly;
	public GameObject rndEventPage;
	public SpriteText rndEventTitle;
	public SpriteText rndEventText;
	public SpriteText rndEventDate;
	public SpriteText availableDate;
	public UISlider[] xpBars = new UISlider[4];
	public Material randomEventMaterial;
	public PortBackdrop portbackdrop;
	public Color colorYellow;
	public Color colorOrange;
	public Color colorRed;

	// Campaign set-up: renown, home port and starting fleet of each navy, and each navy's forces
	// and their zones when it is the enemy.
	public int startRenown;
	public int[] homeZones = new int[2];
	public int[] rnStartFleet = new int[0];
	public int[] kmStartFleet = new int[0];
	public int[] rnForceClasses = new int[0];
	public int[] kmForceClasses = new int[0];
	public int[] rnForceZones = new int[0];
	public int[] kmForceZones = new int[0];
	public string[] zoneNames = new string[0];
	public int[] portZones = new int[0];
	public int[] playerShipIndexOrder = new int[0];
	public SpriteText campaignDate;
	public SpriteText zoneInfo;
	public UIScrollList fleetList;
	public UIScrollList combatList;
	public GameObject shipRosterPrefab;

	static readonly string[] monthNames = { "September", "October", "November", "December", "January", "February", "March", "April", "May", "June", "July", "August" };

	/// <summary>
	/// Turn 1 is 1 September 1939, and a month has 8 turns four days apart: turn 217 is
	/// 1 December 1941.
	/// </summary>
	public string DateCalculator(int turn)
	{
		int month = (turn - 1) / 8;
		int day = (turn - 1) % 8 * 4 + 1;
		return day + " " + monthNames[month % 12] + " " + (1939 + (month + 8) / 12);
	}

	public int GetNumberInGroup(int[] group)
	{
		int count = 0;
		foreach (int shipClass in group)
		{
			if (shipClass != -1)
				count++;
		}
		return count;
	}

	public int GetNextFreeFleetSlot(bool player)
	{
		return Array.IndexOf(player ? playerShipClasses : enemyShipClasses, -1);
	}

	/// <summary>
	/// Orders the player's roster by class, then instance, skipping empty slots.
	/// </summary>
	public void GenerateShipIndexOrder(int navy)
	{
		int[] order = new int[GetNumberInGroup(playerShipClasses)];
		int count = 0;
		for (int slot = 0; slot < playerShipClasses.Length; slot++)
		{
			if (playerShipClasses[slot] == -1)
				continue;
			// Each slot goes in after those of lower class, or of its class and a lower instance.
			int i = count++;
			while (i > 0 && (playerShipClasses[order[i - 1]] > playerShipClasses[slot] || playerShipClasses[order[i - 1]] == playerShipClasses[slot] && playerShipInstances[order[i - 1]] > playerShipInstances[slot]))
			{
				order[i] = order[i - 1];
				i--;
			}
			order[i] = slot;
		}
		playerShipIndexOrder = order;
	}

	/// <summary>
	/// Marks the instances of the shipyard's class that are in the fleet or sunk, and picks the
	/// first free one on the current page of fifty.
	/// </summary>
	public void PopulateShipClassInstances()
	{
		int shipClass = GameDataManager.ActiveShip;
		uifunctions.classInstanceStatus = new int[150];
		int instances = Table()[shipClass].instancesInClass.Length;
		if (GameDataManager.missionMode)
		{
			// A single mission's shipyard: the class's ships on the player's side, by name.
			foreach (int[] ship in LevelLoadManager.Side(uifunctions.missionmanager.Chosen(), GameDataManager.playerNavy))
			{
				if (ship[0] == shipClass)
					uifunctions.classInstanceStatus[ship[1] % instances] = 1;
			}
		}
		else
		{
			for (int i = 0; i < playerShipClasses.Length; i++)
			{
				if (playerShipClasses[i] == shipClass)
					uifunctions.classInstanceStatus[playerShipInstances[i]] = 1;
			}
			for (int i = 0; i < playerShipClassesSunk.Length; i++)
			{
				if (playerShipClassesSunk[i] == shipClass)
					uifunctions.classInstanceStatus[playerShipInstancesSunk[i]] = 2;
			}
		}
		currentShipInstance = 0;
		for (int i = 0; i < 50 && 50 * nextFifty + i < instances; i++)
		{
			if (uifunctions.classInstanceStatus[50 * nextFifty + i] == 0)
			{
				currentShipInstance = i;
				break;
			}
		}
		// The preview and its panel name the instance that a purchase takes.
		ShipData shown = GameDataManager.enemyvesselsonlevel[0].shipData;
		shown.instanceOfClass = 50 * nextFifty + currentShipInstance;
		shown.shipname = uifunctions.shipname.Text = Table()[shipClass].instancesInClass[shown.instanceOfClass % instances];
	}

	DatabaseShipData[] Table()
	{
		return uifunctions.database.ShipTable(GameDataManager.playerNavy);
	}

	DatabaseShipData[] EnemyTable()
	{
		return uifunctions.database.ShipTable(1 - GameDataManager.playerNavy);
	}

	public bool InPort(int zone)
	{
		return Array.IndexOf(portZones, zone) >= 0;
	}

	string ZoneName(int zone)
	{
		return zone >= 0 && zone < zoneNames.Length ? zoneNames[zone] : "Sunk";
	}

	/// <summary>
	/// Lists the player's ships in the fleet manager (class, name, damage and location) under the
	/// renown left.
	/// </summary>
	public void SetFleetManagerData()
	{
		uifunctions.renownDisplay.Text = "Renown " + string.Format("{0:#,0}", currentRenown);
		GenerateShipIndexOrder(GameDataManager.playerNavy);
		fleetList.ClearList(true);
		activeRosterObjects = new ShipRosterObject[playerShipIndexOrder.Length];
		var port = new List<ShipRosterObject>();
		var patrol = new List<ShipRosterObject>();
		for (int i = 0; i < playerShipIndexOrder.Length; i++)
		{
			int slot = playerShipIndexOrder[i];
			DatabaseShipData row = Table()[playerShipClasses[slot]];
			int damage = uifunctions.database.GetRosterShipDamage(slot, "player")[29];
			ShipRosterObject rosterobj = RosterRow(row, playerShipInstances[slot], slot, fleetList);
			rosterobj.shipDamage.Text = damage == 0 ? "Ready" : damage + "% damage";
			rosterobj.shipLocation.Text = ZoneName(playerShipLocations[slot]);
			if (playerShipToggles[slot] == 1)
				rosterobj.shipLocation.Text += " > " + ZoneName(playerShipMoves[slot]);
			rosterobj.shipToggle.Data = slot;
			bool inPort = InPort(playerShipLocations[slot]);
			rosterobj.portIcon.SetActive(inPort);
			(inPort ? port : patrol).Add(rosterobj);
			activeRosterObjects[i] = rosterobj;
		}
		activePortRosterObjects = port.ToArray();
		activePatrolRosterObjects = patrol.ToArray();
	}

	public ShipRosterObject RosterRow(DatabaseShipData row, int instance, int slot, UIScrollList list)
	{
		ShipRosterObject rosterobj = ((GameObject)Instantiate(shipRosterPrefab)).GetComponent<ShipRosterObject>();
		rosterobj.shipClass.Text = row.shipDesignation;
		rosterobj.shipName.Text = row.instancesInClass[instance % row.instancesInClass.Length];
		rosterobj.shipIndex = slot;
		rosterobj.name = rosterobj.shipName.Text;
		list.AddItem(rosterobj.gameObject);
		return rosterobj;
	}

	/// <summary>
	/// A zone picked on the map becomes the current zone, with its info panel.
	/// </summary>
	void SelectZone(IUIObject zone)
	{
		currentZone = (int)((UIButton)zone).Data;
		zoneInfoPanel.SetActive(true);
		SetFilter();
	}

	/// <summary>
	/// A fleet row's toggle marks its ship to sail, from port to the current zone or from sea back
	/// to the home port, on the next turn; pressed again, the mark is taken off.
	/// </summary>
	void MarkShip(IUIObject control)
	{
		int slot = (int)((UIButton)control).Data;
		playerShipToggles[slot] = 1 - playerShipToggles[slot];
		playerShipMoves[slot] = InPort(playerShipLocations[slot]) ? currentZone : homeZones[GameDataManager.playerNavy];
		SetFleetManagerData();
	}

	/// <summary>
	/// Refreshes the campaign screen: date, renown, the fleet, and the encounter the current zone
	/// offers where the player has ships (the enemy ships there not yet fought, warships before
	/// submarines).
	/// </summary>
	public void SetFilter()
	{
		campaignDate.Text = DateCalculator(campaignTurn);
		SetFleetManagerData();
		combatList.ClearList(true);
		var encounter = new List<ShipRosterObject>();
		bool warships = enemyWarshipsInZone[currentZone] != 0 && encounterInZonesDone[currentZone] != 1;
		bool playerThere = playerWarshipsInZone[currentZone] + playerSubmarinesInZone[currentZone] > 0;
		for (int slot = 0; slot < enemyShipClasses.Length; slot++)
		{
			if (!playerThere || enemyShipClasses[slot] == -1 || enemyShipLocations[slot] != currentZone || encounterInZonesDone[currentZone] == 2)
				continue;
			DatabaseShipData row = EnemyTable()[enemyShipClasses[slot]];
			if (row.isSubmarine == warships)
				continue;
			ShipRosterObject rosterobj = RosterRow(row, enemyShipInstances[slot], slot, combatList);
			rosterobj.shipLocation.Text = ZoneName(currentZone);
			encounter.Add(rosterobj);
		}
		activeCombatRosterObjects = encounter.ToArray();
		combatBox.SetActive(encounter.Count > 0);
		campaignZones.SetActive(true);
		uifunctions.panelManager.BringIn("Fleet Manager");
		zoneInfo.Text = ZoneName(currentZone) + "\nYour ships: " + playerWarshipsInZone[currentZone] + " warships, " + playerSubmarinesInZone[currentZone] + " submarines"
			+ (encounter.Count > 0 ? "\nEnemy contact: " + encounter.Count + " ships" : "\nNo contact");
	}

	/// <summary>
	/// A week's quarter passes: the marked ships sail and the enemy moves, damaged ships in port
	/// are repaired, the zones fought offer their encounters again once the turn their battle ended
	/// is over, the port backdrop takes the new weather, and the campaign is saved.
	/// </summary>
	public void NextTurn()
	{
		campaignTurn++;
		// The marks standing since the last turn are lifted; one a battle has just set stands on.
		for (int zone = 0; zone < encounterInZonesDone.Length; zone++)
		{
			if (encounterInZonesDone[zone] == standingMarks[zone])
				encounterInZonesDone[zone] = 0;
		}
		standingMarks = (int[])encounterInZonesDone.Clone();
		for (int slot = 0; slot < playerShipClasses.Length; slot++)
		{
			if (playerShipClasses[slot] == -1 || playerShipToggles[slot] == 0)
				continue;
			playerShipLocations[slot] = playerShipMoves[slot];
			playerShipStatus[slot] = InPort(playerShipLocations[slot]) ? 0 : 1;
			playerShipToggles[slot] = 0;
		}
		for (int slot = 0; slot < enemyShipClasses.Length; slot++)
		{
			if (enemyShipClasses[slot] != -1 && Random.value < 0.5f)
				enemyShipLocations[slot] = (enemyShipLocations[slot] + (Random.value < 0.5f ? 1 : zoneNames.Length - 1)) % zoneNames.Length;
		}
		CountZones();
		for (int slot = 0; slot < playerShipClasses.Length; slot++)
		{
			if (playerShipClasses[slot] == -1 || !InPort(playerShipLocations[slot]))
				continue;
			int[] damage = uifunctions.database.GetRosterShipDamage(slot, "player");
			for (int i = 0; i < damage.Length; i++)
			{
				if (damage[i] > 0)
					damage[i] = Mathf.Max(0, damage[i] - 10);
				else if (damage[i] < 0)
					damage[i] = 0;
			}
			playerShipStatus[slot] = 0;
			playerDamageStatus[slot] = string.Empty;
		}
		if (InPort(currentZone))
			portbackdrop.SetupPortBackground(Random.Range(0, 8));
		SetFilter();
		uifunctions.database.dynamiccampaigndata.Save();
	}

	void CountZones()
	{
		playerWarshipsInZone = new int[40];
		playerSubmarinesInZone = new int[40];
		enemyWarshipsInZone = new int[40];
		enemySubmarinesInZone = new int[40];
		for (int slot = 0; slot < 40; slot++)
		{
			if (playerShipClasses[slot] != -1 && playerShipLocations[slot] >= 0)
				(Table()[playerShipClasses[slot]].isSubmarine ? playerSubmarinesInZone : playerWarshipsInZone)[playerShipLocations[slot]]++;
			if (enemyShipClasses[slot] != -1 && enemyShipLocations[slot] >= 0)
				(EnemyTable()[enemyShipClasses[slot]].isSubmarine ? enemySubmarinesInZone : enemyWarshipsInZone)[enemyShipLocations[slot]]++;
		}
	}

	void NewCampaignAllies()
	{
		NewCampaign(0);
	}

	void NewCampaignAxis()
	{
		NewCampaign(1);
	}

	/// <summary>
	/// A new campaign in September 1939: the navy's starting fleet in its home port, the other
	/// navy's forces in their zones.
	/// </summary>
	void NewCampaign(int navy)
	{
		GameDataManager.playerNavy = navy;
		campaignTurn = 1;
		currentRenown = startRenown;
		currentZone = homeZones[navy];
		int[] fleet = navy == 0 ? rnStartFleet : kmStartFleet;
		int[] forces = navy == 0 ? kmForceClasses : rnForceClasses;
		int[] forceZones = navy == 0 ? kmForceZones : rnForceZones;
		for (int slot = 0; slot < 40; slot++)
		{
			playerShipClasses[slot] = playerShipInstances[slot] = playerShipLocations[slot] = -1;
			enemyShipClasses[slot] = enemyShipInstances[slot] = enemyShipLocations[slot] = enemyInFormationWith[slot] = -1;
			uifunctions.database.playerRosterDamage[slot] = new int[30];
			uifunctions.database.enemyRosterDamage[slot] = new int[30];
		}
		playerShipClassesSunk = new int[0];
		playerShipInstancesSunk = new int[0];
		enemyShipClassesSunk = new int[0];
		enemyShipInstancesSunk = new int[0];
		for (int i = 0; i < fleet.Length; i++)
		{
			DatabaseShipData row = Table()[fleet[i]];
			playerShipClasses[i] = fleet[i];
			playerShipInstances[i] = EarlierOfClass(fleet, i);
			playerShipLocations[i] = currentZone;
			playerShipRepairTime[i] = -campaignTurn;
			playerXP[i] = 0f;
			playerPrimaryAmmo[i] = row.primaryAmmo;
			playerSecondaryAmmo[i] = row.secondaryAmmo;
			playerTorpedoAmmo[i] = row.torpedoAmmo;
		}
		for (int i = 0; i < forces.Length; i++)
		{
			DatabaseShipData row = EnemyTable()[forces[i]];
			enemyShipClasses[i] = forces[i];
			enemyShipInstances[i] = EarlierOfClass(forces, i);
			enemyShipLocations[i] = forceZones[i];
			enemyPrimaryAmmo[i] = row.primaryAmmo;
			enemySecondaryAmmo[i] = row.secondaryAmmo;
			enemyTorpedoAmmo[i] = row.torpedoAmmo;
		}
		encounterInZonesDone = new int[40];
		CountZones();
		OpenCampaign();
		uifunctions.database.dynamiccampaigndata.Save();
	}

	// How many ships of the list before this one are of its class: its instance.
	static int EarlierOfClass(int[] classes, int index)
	{
		int count = 0;
		for (int i = 0; i < index; i++)
		{
			if (classes[i] == classes[index])
				count++;
		}
		return count;
	}

	/// <summary>
	/// Goes on with the saved campaign.
	/// </summary>
	void ContinueCampaign()
	{
		if (uifunctions.database.dynamiccampaigndata.ApplyCampaign())
			OpenCampaign();
	}

	void OpenCampaign()
	{
		uifunctions.campaignSelectScreen.SetActive(false);
		filterBar.SetActive(true);
		zoneInfoToolbar.SetActive(true);
		if (InPort(currentZone))
			portbackdrop.SetupPortBackground(Random.Range(0, 8));
		SetFilter();
	}
}
