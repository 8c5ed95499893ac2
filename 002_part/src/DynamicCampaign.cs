using UnityEngine;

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
	public float[] playerChainScores = new float[40];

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

	public string DateCalculator(int turn)
	{
		return string.Empty;
	}

	public int GetNumberInGroup(int[] group)
	{
		return 0;
	}

	public int GetNextFreeFleetSlot(bool player)
	{
		return -1;
	}

	public void GenerateShipIndexOrder(int navy)
	{
	}

	public void PopulateShipClassInstances()
	{
	}

	public void SetFleetManagerData()
	{
	}

	public void SetFilter()
	{
	}

	public void NextTurn()
	{
	}
}
