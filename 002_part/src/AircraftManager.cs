using UnityEngine;

/// <summary>
/// The air strikes of a battle: each navy's land-based strikes and aerial torpedo pools, and the
/// carrier wing names and loadouts that the aircraft panel shows.
/// </summary>
public class AircraftManager : MonoBehaviour
{
	public string[] airWingNames = new string[0];
	public string[] ordnanceNames = new string[0];
	public SpriteText airstrikeWingName;
	public SpriteText airStrikeLoadoutName;
	public SpriteText airstrikeNumbers;
	public float aircraftSpeed;
	public float startHeight;
	public Aircraft currentAirStrikeAircraft;

	public int alliesAirStrikes;
	public int axisAirStrikes;
	public GameObject alliesStrikeAircraft;
	public GameObject axisStrikeAircraft;
	public int alliesStrikeLoadout;
	public int axisStrikeLoadout;

	public Projectile[] alliesAerialTorps = new Projectile[0];
	public Projectile[] axisAerialTorps = new Projectile[0];
	public bool[] alliesAerialTorpsUsed = new bool[0];
	public bool[] axisAerialTorpsUsed = new bool[0];
	public int alliesTorpNumber;
	public int axisTorpNumber;
	public int alliesTorpNumberDone;
	public int axisTorpNumberDone;

	public GameObject GetAircraftLaunched(Vessel vessel)
	{
		return null;
	}

	public int GetFirstAirstrike(AirwingSource airwing)
	{
		return -1;
	}

	public void GetFirstReadyAirwing(AirwingSource airwing)
	{
	}

	public void GetFirstRecoverAirwing(AirwingSource airwing)
	{
	}

	public void GetNextWing()
	{
	}

	public void GetNextLoadout()
	{
	}

	public void SetAirWingText(AirwingSource airwing, int wing)
	{
	}

	public void CheckAirWingActions()
	{
	}

	public void CleanupAircraft()
	{
	}
}
