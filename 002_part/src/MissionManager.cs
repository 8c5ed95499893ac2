using UnityEngine;

/// <summary>
/// Single missions, training and mission chains: the mission rows, the chosen mission and the
/// fleet a chain is fought with.
/// </summary>
public class MissionManager : MonoBehaviour
{
	public static bool noAI;
	public static int chainPlaying;

	public MissionRosterObject[] missionrosterobjects = new MissionRosterObject[0];
	public int currentMission;
	public int[] chainZoneTonnage = new int[40];
	public UIStateToggleBtn aidisabledButton;
	public GameObject missionGUI;
	public GameObject trainingGUI;
	public GameObject chainGUI;
	public GameObject tutorialPages;
	public PackedSprite missionHighlightStars;
	public SpriteText chainRenownText;

	public void AddShip()
	{
	}

	public void LeaveMissionShipyard()
	{
	}

	public void PopulateCombatChainRNShips()
	{
	}

	public void PopulateCombatChainKMShips()
	{
	}

	public void SetChainStars()
	{
	}
}
