using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Single missions and the chain of fifty missions: the mission rows read from
/// StreamingAssets/missions.txt (missionID 100 on are the chain), the chosen mission and the
/// fleet a chain is fought with.
/// </summary>
public class MissionManager : MonoBehaviour
{
	public static bool noAI;
	public static int chainPlaying;

	public UIFunctions uifunctions;
	public MissionRosterObject[] missionrosterobjects = new MissionRosterObject[0];
	public MissionRosterObject[] chainrosterobjects = new MissionRosterObject[0];
	public int currentMission;
	public int[] chainZoneTonnage = new int[50];
	public UIStateToggleBtn aidisabledButton;
	public GameObject missionGUI;
	public GameObject trainingGUI;
	public GameObject chainGUI;
	public GameObject tutorialPages;
	public PackedSprite missionHighlightStars;
	public SpriteText chainRenownText;
	public SpriteText missionBriefing;
	public GameObject missionRosterPrefab;
	public UIScrollList missionList;
	public UIScrollList chainList;
	public UIScrollList chainFleetList;

	void Awake()
	{
		var missions = new List<MissionRosterObject>();
		var chain = new List<MissionRosterObject>();
		string[] header = null;
		foreach (string line in File.ReadAllLines(Application.streamingAssetsPath + "/missions.txt"))
		{
			if (line.Trim().Length == 0 || line.StartsWith("#"))
				continue;
			if (header == null)
			{
				header = line.Split('|');
				continue;
			}
			string[] cells = line.Split('|');
			MissionRosterObject mission = ((GameObject)Instantiate(missionRosterPrefab)).GetComponent<MissionRosterObject>();
			for (int i = 0; i < header.Length; i++)
			{
				FieldInfo field = typeof(MissionRosterObject).GetField(header[i]);
				if (field.FieldType == typeof(SpriteText))
					((SpriteText)field.GetValue(mission)).Text = cells[i];
				else
					field.SetValue(mission, Database.Parse(cells[i], field.FieldType));
			}
			(mission.missionID < 100 ? missions : chain).Add(mission);
			mission.missionNumber.Text = ((mission.missionID % 100) + 1).ToString();
			(mission.missionID < 100 ? missionList : chainList).AddItem(mission.gameObject);
		}
		missionrosterobjects = missions.ToArray();
		chainrosterobjects = chain.ToArray();
	}

	/// <summary>
	/// The AI switch: with it on, enemy ships do nothing.
	/// </summary>
	void ToggleAI()
	{
		noAI = aidisabledButton.StateNum == 1;
	}

	/// <summary>
	/// Opens the single battles: the missions listed and the first one chosen.
	/// </summary>
	void MissionSelect()
	{
		GameDataManager.missionMode = true;
		GameDataManager.chainMode = false;
		uifunctions.panelManager.DismissImmediate();
		missionGUI.SetActive(true);
		currentMission = 0;
		ShowMission();
	}

	/// <summary>
	/// Opens training: its battle is the first single mission, fought with its tutorial.
	/// </summary>
	void TrainingSelect()
	{
		GameDataManager.trainingMode = true;
		GameDataManager.missionMode = true;
		GameDataManager.chainMode = false;
		GameDataManager.playerNavy = 0;
		uifunctions.panelManager.DismissImmediate();
		trainingGUI.SetActive(true);
		currentMission = 0;
	}

	void LeaveTraining()
	{
		GameDataManager.trainingMode = false;
	}

	/// <summary>
	/// Plays the missions, or the chain, on the Royal Navy's side.
	/// </summary>
	void PlayAllies()
	{
		PlaySide(0);
	}

	void PlayAxis()
	{
		PlaySide(1);
	}

	void PlaySide(int navy)
	{
		GameDataManager.playerNavy = navy;
		if (GameDataManager.chainMode)
		{
			DynamicCampaign campaign = uifunctions.dynamiccampaign;
			if (!uifunctions.database.dynamiccampaigndata.ApplyChain(navy))
			{
				for (int slot = 0; slot < 40; slot++)
					campaign.playerShipClasses[slot] = campaign.playerShipInstances[slot] = -1;
				campaign.playerXP = new float[40];
				campaign.playerChainScores = new float[50];
				campaign.currentRenown = campaign.startRenown;
			}
			for (int i = 0; i < chainrosterobjects.Length; i++)
			{
				int[] enemies = navy == 0 ? chainrosterobjects[i].kmShipClasses : chainrosterobjects[i].rnShipClasses;
				chainZoneTonnage[i] = 0;
				foreach (int shipClass in enemies)
					chainZoneTonnage[i] += uifunctions.database.ShipTable(1 - navy)[shipClass].displacement;
			}
			uifunctions.chainSelectScreen.SetActive(false);
			chainGUI.SetActive(true);
			chainRenownText.Text = "Renown " + string.Format("{0:#,0}", campaign.currentRenown);
			if (navy == 0)
				PopulateCombatChainRNShips();
			else
				PopulateCombatChainKMShips();
			SetChainStars();
		}
		ShowMission();
	}

	void NextMission()
	{
		StepMission(1);
	}

	void PrevMission()
	{
		StepMission(-1);
	}

	void StepMission(int step)
	{
		if (GameDataManager.chainMode)
			chainPlaying = (chainPlaying + step + chainrosterobjects.Length) % chainrosterobjects.Length;
		else
			currentMission = (currentMission + step + missionrosterobjects.Length) % missionrosterobjects.Length;
		ShowMission();
	}

	public MissionRosterObject Chosen()
	{
		return GameDataManager.chainMode ? chainrosterobjects[chainPlaying] : missionrosterobjects[currentMission];
	}

	// The designation and name of each ship a navy has in the mission.
	string ShipNames(MissionRosterObject mission, int navy)
	{
		int[] classes = navy == 0 ? mission.rnShipClasses : mission.kmShipClasses;
		int[] instances = navy == 0 ? mission.rnShipInstances : mission.kmShipInstances;
		DatabaseShipData[] table = uifunctions.database.ShipTable(navy);
		string names = "";
		for (int i = 0; i < classes.Length; i++)
		{
			DatabaseShipData row = table[classes[i]];
			names += (i > 0 ? ", " : "") + row.shipDesignation + " " + row.instancesInClass[instances[i] % row.instancesInClass.Length];
		}
		return names;
	}

	void ShowMission()
	{
		MissionRosterObject mission = Chosen();
		// The briefing is shown on the screen it belongs to, and with it.
		missionBriefing.transform.parent = (GameDataManager.chainMode ? chainGUI : missionGUI).transform;
		missionHighlightStars.transform.position = mission.transform.position;
		int navy = GameDataManager.playerNavy;
		missionBriefing.Text = mission.missionName.Text + "\n" + mission.date + "\n" + mission.briefing + "\nEnemy: " + ShipNames(mission, 1 - navy);
		if (!GameDataManager.chainMode)
			missionBriefing.Text += "\nYour ships: " + ShipNames(mission, navy);
	}

	/// <summary>
	/// Adds the shipyard's class to the player's side of the chosen mission: the instance its panel
	/// names, the first whose ship is not there yet, while the side has fewer than the ten ships the
	/// report lists.
	/// </summary>
	public void AddShip()
	{
		MissionRosterObject mission = missionrosterobjects[currentMission];
		int shipClass = GameDataManager.ActiveShip;
		int[] classes = GameDataManager.playerNavy == 0 ? mission.rnShipClasses : mission.kmShipClasses;
		int[] instances = GameDataManager.playerNavy == 0 ? mission.rnShipInstances : mission.kmShipInstances;
		if (classes.Length >= 10)
		{
			uifunctions.shipyardError.Text = "Fleet Full";
			uifunctions.dynamiccampaign.dialogueErrorBox.SetActive(true);
			return;
		}
		int instance = 50 * uifunctions.dynamiccampaign.nextFifty + uifunctions.dynamiccampaign.currentShipInstance;
		if (uifunctions.classInstanceStatus[instance] != 0)
		{
			uifunctions.shipyardError.Text = "Ship already in Fleet";
			uifunctions.dynamiccampaign.dialogueErrorBox.SetActive(true);
			return;
		}
		if (GameDataManager.playerNavy == 0)
		{
			mission.rnShipClasses = Append(classes, shipClass);
			mission.rnShipInstances = Append(instances, instance);
		}
		else
		{
			mission.kmShipClasses = Append(classes, shipClass);
			mission.kmShipInstances = Append(instances, instance);
		}
	}

	public static int[] Append(int[] list, int value)
	{
		int[] longer = new int[list.Length + 1];
		list.CopyTo(longer, 0);
		longer[list.Length] = value;
		return longer;
	}

	/// <summary>
	/// Back from the shipyard to the mission or chain screen.
	/// </summary>
	public void LeaveMissionShipyard()
	{
		uifunctions.LeaveShipyard();
		uifunctions.shipyardRightPanel.SetActive(false);
		(GameDataManager.chainMode ? chainGUI : missionGUI).SetActive(true);
		ShowMission();
	}

	public void PopulateCombatChainRNShips()
	{
		PopulateChainFleet(0);
	}

	public void PopulateCombatChainKMShips()
	{
		PopulateChainFleet(1);
	}

	void PopulateChainFleet(int navy)
	{
		DynamicCampaign campaign = uifunctions.dynamiccampaign;
		chainFleetList.ClearList(true);
		campaign.GenerateShipIndexOrder(navy);
		foreach (int slot in campaign.playerShipIndexOrder)
		{
			DatabaseShipData row = uifunctions.database.ShipTable(navy)[campaign.playerShipClasses[slot]];
			ShipRosterObject rosterobj = campaign.RosterRow(row, campaign.playerShipInstances[slot], slot, chainFleetList);
			rosterobj.shipDamage.Text = string.Format("{0:#,0}", campaign.playerXP[slot]) + " XP";
		}
	}

	/// <summary>
	/// Each chain mission shows a star for every third of its enemy tonnage the best score sank.
	/// </summary>
	public void SetChainStars()
	{
		for (int i = 0; i < chainrosterobjects.Length; i++)
		{
			float share = uifunctions.dynamiccampaign.playerChainScores[i] / chainZoneTonnage[i];
			int stars = share >= 1f ? 3 : share >= 0.66f ? 2 : share >= 0.33f ? 1 : 0;
			chainrosterobjects[i].stars.Text = new string('*', stars);
		}
	}
}
