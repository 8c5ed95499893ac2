using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the battle of the current mission or campaign encounter and the 3D backdrop behind the
/// menus and the shipyard: ships, environment, ocean, sky and wind.
/// </summary>
public class LevelLoadManager : MonoBehaviour
{
	public static bool isStorm;
	public static float visualRange;

	public TacticalMap tacticalmap;
	public int[] enemy0OnLevel = new int[40];
	public int environmenttype;
	public float cetoOceanDetailLevel;
	public Renderer[] celestial = new Renderer[2];
	public GameObject environmentObject;
	public GameObject oceanObjectInstance;
	public OceanBlending oceanblending;
	public WaveClock waveclockx;
	public WaveClock waveclocky;
	public WindMeter windmeterobject;
	public Transform panCam;
	public Transform scopeTransformPosition;
	public Transform directorTapePosition;
	public GameObject[] enemyactionbackground = new GameObject[2];
	public Color tapeColor = Color.white;
	public UIFunctions uifunctions;
	public GameObject environmentPrefab;
	public GameObject oceanPrefab;
	public GameObject landPrefab;
	public int battleTurns;
	public float shipSpacing;

	/// <summary>
	/// The 3D backdrop behind the menus and the shipyard: environment, ocean, main camera, and a
	/// preview ship of the player's navy in slot 0 (in the shipyard, the class being browsed).
	/// </summary>
	public void Background3DRender(bool shipyard)
	{
		GameDataManager.startRender = true;
		RenderSettings.fog = true;
		ShowWorld();
		if (!shipyard && GameDataManager.enemyshipsonlevel[0] != null)
			return;
		if (shipyard)
			uifunctions.database.dynamiccampaigndata.UnlockChainClasses();
		int[] renderOrder = GameDataManager.playerNavy == 0 ? uifunctions.database.rnRenderOrder : uifunctions.database.kmRenderOrder;
		DatabaseShipData[] table = uifunctions.database.ShipTable(GameDataManager.playerNavy);
		enemy0OnLevel[0] = renderOrder[shipyard ? DynamicCampaign.currentShipToRender % renderOrder.Length : 0];
		GameDataManager.ActiveShip = enemy0OnLevel[0];
		GameObject ship = (GameObject)Instantiate(Resources.Load("ships/" + table[enemy0OnLevel[0]].name), new Vector3(1f, 1000f, 2f), Quaternion.identity);
		GameDataManager.enemyshipsonlevel = new GameObject[] { ship };
		GameDataManager.enemyvesselsonlevel = new Vessel[] { ship.GetComponent<Vessel>() };
		GameDataManager.enemyNumberofShips = 1;
		GameDataManager.playerNumberofShips = 0;
		uifunctions.database.InitialiseClassInstance(GameDataManager.enemyvesselsonlevel[0].shipData, GameDataManager.enemyvesselsonlevel[0].whichNavy, table[enemy0OnLevel[0]].shipclass, 0);
		SetupPanCamera();
		if (shipyard)
		{
			// The class shown first is dated afresh, as Next and Prev date theirs.
			uifunctions.dynamiccampaign.PopulateShipClassInstances();
			uifunctions.dynamiccampaign.availableDate.Text = string.Empty;
			uifunctions.CheckShipDate();
		}
	}

	// A new environment and ocean in place of any before them (which may be going already), tiled
	// under the main camera that looks at them.
	void ShowWorld()
	{
		Destroy(environmentObject);
		Destroy(oceanObjectInstance);
		environmentObject = (GameObject)Instantiate(environmentPrefab);
		oceanObjectInstance = (GameObject)Instantiate(oceanPrefab);
		uifunctions.MainCamera.GetComponent<OceanTiling>().oceanposition = oceanObjectInstance.transform;
		uifunctions.MainCamera.SetActive(true);
		uifunctions.MainCamera.GetComponent<AudioListener>().enabled = true;
	}

	/// <summary>
	/// The underwater look (fog) on or off as the camera goes below or above the surface.
	/// </summary>
	public void EnvironmentSwitch(bool on)
	{
		ManualCameraZoom.underwater = on;
		RenderSettings.fog = on;
	}

	void Update()
	{
		GameDataManager.xclock = waveclockx.value;
		GameDataManager.yclock = waveclocky.value;
	}

	/// <summary>
	/// Starts the battle of the chosen mission or chain mission, or of the encounter in the
	/// campaign's zone: both navies' ships in formation, the time of day, weather and wind, and
	/// the first turn on the next frame.
	/// </summary>
	void LoadBattle()
	{
		MissionManager missions = uifunctions.missionmanager;
		DynamicCampaign campaign = uifunctions.dynamiccampaign;
		int navy = GameDataManager.playerNavy;
		// Class, instance and roster slot of each ship of a side.
		List<int[]> player;
		List<int[]> enemy;
		MissionRosterObject mission = null;
		if (GameDataManager.missionMode || GameDataManager.chainMode)
		{
			mission = missions.Chosen();
			enemy = Side(mission, 1 - navy);
			player = GameDataManager.chainMode ? Roster(campaign, false) : Side(mission, navy);
		}
		else
		{
			player = Roster(campaign, true);
			enemy = new List<int[]>();
			foreach (ShipRosterObject row in campaign.activeCombatRosterObjects)
				enemy.Add(new[] { campaign.enemyShipClasses[row.shipIndex], campaign.enemyShipInstances[row.shipIndex], row.shipIndex });
		}
		if (player.Count == 0 || enemy.Count == 0)
			return;
		string timeofday = mission != null ? mission.timeofday : new[] { "day", "dusk", "night", "dawn" }[Random.Range(0, 4)];
		int weather = mission != null ? mission.environment : Random.Range(0, 8);
		float distance = mission != null ? mission.distance : Random.Range(40f, 60f);
		float bearing = mission != null ? mission.globalSpawnRotation : Random.Range(0f, 360f);
		Vector2 headings = mission != null ? mission.localSpawnRotation : new Vector2(Random.Range(0f, 360f), Random.Range(0f, 360f));

		uifunctions.ClearStartBackgroundRender();
		uifunctions.panelManager.DismissImmediate();
		foreach (GameObject screen in new[] { missions.missionGUI, missions.chainGUI, uifunctions.shipyardRightPanel, campaign.campaignZones, campaign.fleetManager, campaign.combatBox, campaign.filterBar, campaign.zoneInfoToolbar, campaign.zoneInfoPanel, missions.trainingGUI })
			screen.SetActive(false);
		if (GameDataManager.trainingMode)
			missions.tutorialPages = (GameObject)Instantiate(Resources.Load("help/help_training"));
		uifunctions.HUDCamera.SetActive(true);
		uifunctions.HUDholder.SetActive(true);
		ShowWorld();
		// The level's object pool; CleanupLevel destroys it with the level.
		if (FindObjectOfType(typeof(ObjectPoolManager)) == null)
			new GameObject("ObjectPoolManager").AddComponent<ObjectPoolManager>();

		GameDataManager.isNight = timeofday == "night";
		Environment.whiteLevel = GameDataManager.isNight ? new Color(0.35f, 0.35f, 0.4f) : timeofday == "day" ? Color.white : new Color(0.7f, 0.65f, 0.6f);
		visualRange = (GameDataManager.isNight ? 30f : timeofday == "day" ? 100f : 60f) * (1f - weather * 0.06f);
		isStorm = weather == 5 || weather == 7;
		GameDataManager.smokeAngle = Random.Range(0f, 360f);
		GameDataManager.windX = Mathf.Sin(GameDataManager.smokeAngle * Mathf.Deg2Rad) * weather * 0.001f;
		GameDataManager.windY = Mathf.Cos(GameDataManager.smokeAngle * Mathf.Deg2Rad) * weather * 0.001f;
		RenderSettings.fog = weather > 3;

		Vector3 enemyCentre = Quaternion.Euler(0f, bearing, 0f) * Vector3.forward * distance;
		// Battles in a port's zone are fought off its coast, which lies beside the player's fleet.
		int zone = mission != null ? mission.missionZone : campaign.currentZone;
		if (campaign.InPort(zone))
			Instantiate(landPrefab, Quaternion.Euler(0f, headings.x, 0f) * Vector3.right * 8f + Vector3.up * 1000f, Quaternion.Euler(0f, headings.x, 0f)).name = "Land";
		GameDataManager.playervesselsonlevel = Fleet(player, navy, new Vector3(0f, 1000f, 0f), headings.x, true);
		GameDataManager.enemyvesselsonlevel = Fleet(enemy, 1 - navy, new Vector3(enemyCentre.x, 1000f, enemyCentre.z), headings.y, false);
		GameDataManager.enemyshipsonlevel = new GameObject[enemy.Count];
		GameDataManager.playerNumberofShips = player.Count;
		GameDataManager.enemyNumberofShips = enemy.Count;
		tacticalmap.allVesselsList = new Vessel[player.Count + enemy.Count];
		GameDataManager.playervesselsonlevel.CopyTo(tacticalmap.allVesselsList, 0);
		GameDataManager.enemyvesselsonlevel.CopyTo(tacticalmap.allVesselsList, player.Count);
		float slowest = float.MaxValue;
		for (int i = 0; i < tacticalmap.allVesselsList.Length; i++)
			tacticalmap.allVesselsList[i].shipData.allVesselListIndex = i;
		for (int i = 0; i < enemy.Count; i++)
		{
			GameDataManager.enemyshipsonlevel[i] = GameDataManager.enemyvesselsonlevel[i].gameObject;
			slowest = Mathf.Min(slowest, GameDataManager.enemyvesselsonlevel[i].shipData.speed);
		}

		GameDataManager.playersunk = GameDataManager.enemysunk = 0;
		GameDataManager.playerinair = GameDataManager.enemyinair = 0;
		GameDataManager.activePlayerSlot = 0;
		GameDataManager.turnNumber = battleTurns;
		GameDataManager.startRender = false;
		GameDataManager.PlayersTurn = false;
		GameDataManager.ActionDone = false;
		GameDataManager.CurrentAction = -1;
		GameDataManager.HUDActive = true;
		GameDataManager gamedata = uifunctions.gamedatamanager;
		gamedata.totalplayertonnagesunk = gamedata.totalplayermerchanttonnagesunk = gamedata.totalenemytonnagesunk = gamedata.totalenemymerchanttonnagesunk = 0;
		CombatAI combatai = uifunctions.combatai;
		combatai.enemyVessels = GameDataManager.enemyvesselsonlevel;
		combatai.engaged = false;
		combatai.disengage = false;
		combatai.globalSpeed = slowest * 0.75f;
		combatai.shipsMoving = combatai.torpsDone = combatai.totalTorpsinWater = combatai.turnsSinceLastFormationZig = 0;
		combatai.enemytorpchecked = combatai.playertorpchecked = false;
		combatai.starshells = new StarShell[0];
		combatai.globalCRudderAngle = combatai.globalERudderAngle = -100f;
		uifunctions.aircraftmanager.alliesAirStrikes = mission != null ? mission.alliedairstrikes : 0;
		uifunctions.aircraftmanager.axisAirStrikes = mission != null ? mission.axisairstrikes : 0;
		uifunctions.aircraftmanager.alliesStrikeLoadout = mission != null ? mission.alliedloadout : 0;
		uifunctions.aircraftmanager.axisStrikeLoadout = mission != null ? mission.axisloadout : 0;
		waveclockx.Start();
		waveclocky.Start();
		windmeterobject.Start();
		if (uifunctions.gamedatamanager.optionsSettings[14])
			uifunctions.SwitchMusicTrack(GameDataManager.isNight ? 4 : 3);
		// The side without the initiative waits: its ships count as having acted.
		if (mission != null && mission.initiative == 1)
		{
			foreach (Vessel vessel in GameDataManager.playervesselsonlevel)
				vessel.takenaction = 2;
		}
		StartCoroutine(FirstTurn());
	}

	public static List<int[]> Side(MissionRosterObject mission, int navy)
	{
		int[] classes = navy == 0 ? mission.rnShipClasses : mission.kmShipClasses;
		int[] instances = navy == 0 ? mission.rnShipInstances : mission.kmShipInstances;
		var side = new List<int[]>();
		for (int i = 0; i < classes.Length; i++)
			side.Add(new[] { classes[i], instances[i], i });
		return side;
	}

	// The player's roster ships, or those of them in the campaign's zone.
	static List<int[]> Roster(DynamicCampaign campaign, bool inZone)
	{
		var roster = new List<int[]>();
		for (int i = 0; i < 40; i++)
		{
			if (campaign.playerShipClasses[i] != -1 && (!inZone || campaign.playerShipLocations[i] == campaign.currentZone))
				roster.Add(new[] { campaign.playerShipClasses[i], campaign.playerShipInstances[i], i });
		}
		return roster;
	}

	// The ships of one side in line abreast about centre, all on the heading given.
	Vessel[] Fleet(List<int[]> ships, int navy, Vector3 centre, float heading, bool player)
	{
		DatabaseShipData[] table = uifunctions.database.ShipTable(navy);
		Quaternion rotation = Quaternion.Euler(0f, heading, 0f);
		var fleet = new Vessel[ships.Count];
		for (int i = 0; i < ships.Count; i++)
		{
			Vector3 position = centre + rotation * Vector3.right * (i - (ships.Count - 1) / 2f) * shipSpacing;
			GameObject ship = (GameObject)Instantiate(Resources.Load("ships/" + table[ships[i][0]].name), position, rotation);
			Vessel vessel = ship.GetComponent<Vessel>();
			uifunctions.database.InitialiseClassInstance(vessel.shipData, navy, table[ships[i][0]].shipclass, ships[i][1]);
			ship.name = vessel.shipData.shipname;
			vessel.shipID = ships[i][0];
			vessel.playercontrolled = player;
			vessel.shipData.rosterIndex = ships[i][2];
			vessel.shipData.vesselListIndex = i;
			fleet[i] = vessel;
		}
		return fleet;
	}

	// The ships start in the frame after they are made; the first turn waits for them.
	IEnumerator FirstTurn()
	{
		yield return null;
		uifunctions.CompleteAction();
	}

	/// <summary>
	/// The pan camera circles the preview ship.
	/// </summary>
	public void SetupPanCamera()
	{
		panCam.position = GameDataManager.enemyvesselsonlevel[0].transform.position;
		ManualCameraZoom.target = panCam;
	}

	public void SetCetoOceanDetail(int level)
	{
		cetoOceanDetailLevel = level;
	}
}
