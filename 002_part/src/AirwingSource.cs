using UnityEngine;

/// <summary>
/// A carrier's air wings: where each wing is (0 hangar, 1 on deck, 2 airborne), its loadout and
/// strikes, and the deck objects that show a wing being readied.
/// </summary>
public class AirwingSource : MonoBehaviour
{
	public int[] airWingStatus = new int[3];
	public int[] airWingLoadout = new int[3];
	public int[] airStrikesAvailable = new int[3];
	public int wingOnDeck = -1;
	public int currentWing;
	public int currentStrike;
	public int currentLoadout;
	public bool[] wing1Loadouts = new bool[5];
	public int wingSize;
	public bool hasDiveBombers;
	public Transform catapultPosition;
	public GameObject[] airWingObjects = new GameObject[3];
	public GameObject[] airWingShadows = new GameObject[3];
	public GameObject[] airWingLaunchObjects = new GameObject[3];

	public void SetAirwing(int wing, bool show, bool shadows)
	{
	}

	public void ClearAirwing()
	{
	}

	public void HideAirwing()
	{
	}
}
