using UnityEngine;

/// <summary>
/// The air strikes of a battle: each navy's land-based strikes, the strike aircraft and the
/// ordnance they carry, the aerial torpedoes in the water, and the carrier wing names and
/// loadouts that the aircraft panel shows.
/// </summary>
public class AircraftManager : MonoBehaviour
{
	public UIFunctions uifunctions;
	public string[] airWingNames = new string[0];
	public string[] ordnanceNames = new string[0];
	public GameObject[] ordnance = new GameObject[0];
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
	public float aerialTorpedoRunTime = 20f;

	static readonly string[] statusNames = { "Hangar", "On Deck", "Airborne", "Refuelling" };

	public GameObject GetAircraftLaunched(Vessel vessel)
	{
		// A torpedo strike flies in low, as a land-based one does (DoAction 14).
		startHeight = vessel.airwingsource.airWingLoadout[vessel.airwingsource.currentStrike] == 1 ? 1000.2f : 1005f;
		return vessel.whichNavy == 0 ? alliesStrikeAircraft : axisStrikeAircraft;
	}

	/// <summary>
	/// The first airborne wing with aircraft left becomes the strike; -1 when there is none.
	/// </summary>
	public int GetFirstAirstrike(AirwingSource airwing)
	{
		for (int i = 0; i < airwing.airWingStatus.Length; i++)
		{
			if (airwing.airWingStatus[i] == 2 && airwing.airStrikesAvailable[i] > 0)
			{
				airwing.currentStrike = i;
				return i;
			}
		}
		return -1;
	}

	public void GetFirstReadyAirwing(AirwingSource airwing)
	{
		FirstWing(airwing, 0);
	}

	public void GetFirstRecoverAirwing(AirwingSource airwing)
	{
		FirstWing(airwing, 2);
	}

	void FirstWing(AirwingSource airwing, int status)
	{
		int wing = System.Array.IndexOf(airwing.airWingStatus, status);
		if (wing >= 0)
			airwing.currentWing = wing;
	}

	AirwingSource ActiveAirwing()
	{
		return GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].airwingsource;
	}

	public void GetNextWing()
	{
		AirwingSource airwing = ActiveAirwing();
		airwing.currentWing = (airwing.currentWing + 1) % airwing.airWingStatus.Length;
		SetAirWingText(airwing, airwing.currentWing);
	}

	/// <summary>
	/// The next ordnance the current wing may carry.
	/// </summary>
	public void GetNextLoadout()
	{
		AirwingSource airwing = ActiveAirwing();
		do
			airwing.currentLoadout = (airwing.currentLoadout + 1) % ordnanceNames.Length;
		while (airwing.currentWing == 1 && !airwing.wing1Loadouts[airwing.currentLoadout]);
		SetAirWingText(airwing, airwing.currentWing);
	}

	/// <summary>
	/// The wing's name and where it is, its loadout (the one chosen while it waits in the hangar),
	/// and the strikes it has left.
	/// </summary>
	public void SetAirWingText(AirwingSource airwing, int wing)
	{
		int status = airwing.airWingStatus[wing];
		airstrikeWingName.Text = airWingNames[wing] + " Wing: " + statusNames[status];
		airStrikeLoadoutName.Text = ordnanceNames[status == 0 ? airwing.currentLoadout : airwing.airWingLoadout[wing]];
		airstrikeNumbers.Text = airwing.airStrikesAvailable[wing].ToString();
	}

	/// <summary>
	/// Offers the carrier actions its wings allow: ready (15), launch (16), recover (17), cancel
	/// (18) and strike (13).
	/// </summary>
	public void CheckAirWingActions()
	{
		Vessel carrier = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		AirwingSource airwing = carrier.airwingsource;
		bool deckClear = airwing.wingOnDeck == -1;
		carrier.capableactions[15] = deckClear && System.Array.IndexOf(airwing.airWingStatus, 0) >= 0;
		carrier.capableactions[16] = !deckClear;
		carrier.capableactions[17] = deckClear && System.Array.IndexOf(airwing.airWingStatus, 2) >= 0;
		carrier.capableactions[18] = !deckClear;
		carrier.capableactions[13] = false;
		for (int i = 0; i < airwing.airWingStatus.Length; i++)
		{
			if (airwing.airWingStatus[i] == 2 && airwing.airStrikesAvailable[i] > 0)
				carrier.capableactions[13] = true;
		}
		GameDataManager.updateactions = true;
	}

	/// <summary>
	/// An aerial torpedo in the water joins its navy's pool, where the torpedo phases run it.
	/// </summary>
	public void AddAerialTorpedo(Projectile torpedo)
	{
		// Out of the pool it runs afresh: down to its depth, then an aerial torpedo's whole run.
		torpedo.torpedoSplash = false;
		torpedo.torpedoTotalRunTime = aerialTorpedoRunTime;
		if (torpedo.whichNavy == 0)
		{
			torpedo.torpedoID = alliesTorpNumber++;
			System.Array.Resize(ref alliesAerialTorps, alliesAerialTorps.Length + 1);
			System.Array.Resize(ref alliesAerialTorpsUsed, alliesAerialTorpsUsed.Length + 1);
			alliesAerialTorps[alliesAerialTorps.Length - 1] = torpedo;
		}
		else
		{
			torpedo.torpedoID = axisTorpNumber++;
			System.Array.Resize(ref axisAerialTorps, axisAerialTorps.Length + 1);
			System.Array.Resize(ref axisAerialTorpsUsed, axisAerialTorpsUsed.Length + 1);
			axisAerialTorps[axisAerialTorps.Length - 1] = torpedo;
		}
	}

	/// <summary>
	/// The battle's aircraft and aerial torpedoes are gone.
	/// </summary>
	public void CleanupAircraft()
	{
		foreach (Aircraft aircraft in FindObjectsOfType(typeof(Aircraft)))
			ObjectPoolManager.DestroyPooled(aircraft.gameObject);
		alliesAerialTorps = new Projectile[0];
		axisAerialTorps = new Projectile[0];
		alliesAerialTorpsUsed = new bool[0];
		axisAerialTorpsUsed = new bool[0];
		alliesTorpNumber = axisTorpNumber = 0;
		GameDataManager.playerinair = GameDataManager.enemyinair = 0;
		currentAirStrikeAircraft = null;
	}
}
