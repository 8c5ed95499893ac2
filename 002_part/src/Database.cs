using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The ship class tables of both navies, the order the shipyard shows them in and when each
/// becomes available, the roster damage of both navies, and the effects shared by every ship.
/// The tables are read from StreamingAssets/database.txt.
/// </summary>
public class Database : MonoBehaviour
{
	public DynamicCampaignData dynamiccampaigndata;
	public DatabaseShipData[] rnDatabaseShipData = new DatabaseShipData[0];
	public DatabaseShipData[] kmDatabaseShipData = new DatabaseShipData[0];
	public int[] rnRenderOrder = new int[0];
	public int[] kmRenderOrder = new int[0];
	public int[] rnClassAvailability = new int[0];
	public int[] kmClassAvailability = new int[0];
	public string[] damageArrayNames = new string[0];
	public GameObject[] muzzleFlashes = new GameObject[0];
	public ParticleSystem[] shipFires = new ParticleSystem[0];
	public ParticleSystem[] shipSmokeScreen = new ParticleSystem[0];
	public GameObject[] impactEffects = new GameObject[0];
	public GameObject[] secondaryEffects = new GameObject[0];

	// Damage carried between battles, 30 values a roster slot (see Vessel.Start for the layout).
	public int[][] playerRosterDamage = new int[40][];
	public int[][] enemyRosterDamage = new int[40][];

	void Awake()
	{
		for (int i = 0; i < 40; i++)
		{
			playerRosterDamage[i] = new int[30];
			enemyRosterDamage[i] = new int[30];
		}
		var rows = new List<DatabaseShipData>[] { new List<DatabaseShipData>(), new List<DatabaseShipData>() };
		var availability = new List<int>[] { new List<int>(), new List<int>() };
		string[] header = null;
		int navy = -1;
		foreach (string raw in File.ReadAllLines(Application.streamingAssetsPath + "/database.txt"))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			if (line == "[rn]" || line == "[km]")
			{
				navy = line == "[rn]" ? 0 : 1;
				header = null;
			}
			else if (navy < 0)
			{
				string key = line.Substring(0, line.IndexOf(" = "));
				string[] values = line.Substring(line.IndexOf(" = ") + 3).Split(';');
				if (key == "damageArrayNames")
					damageArrayNames = values;
				else
					GetType().GetField(key).SetValue(this, Array.ConvertAll(values, int.Parse));
			}
			else if (header == null)
				header = line.Split('|');
			else
			{
				string[] cells = line.Split('|');
				var row = new DatabaseShipData();
				for (int i = 0; i < header.Length; i++)
				{
					FieldInfo field = typeof(DatabaseShipData).GetField(header[i]);
					if (field != null)
						field.SetValue(row, Parse(cells[i], field.FieldType));
				}
				availability[navy].Add(int.Parse(cells[Array.IndexOf(header, "availability")]));
				row.damageArray = DamageSlots(row);
				rows[navy].Add(row);
			}
		}
		rnDatabaseShipData = rows[0].ToArray();
		kmDatabaseShipData = rows[1].ToArray();
		rnClassAvailability = availability[0].ToArray();
		kmClassAvailability = availability[1].ToArray();
	}

	public static object Parse(string cell, Type type)
	{
		if (type == typeof(string[]))
			return cell.Length == 0 ? new string[0] : cell.Split(';');
		if (type == typeof(int[]))
			return cell.Length == 0 ? new int[0] : Array.ConvertAll(cell.Split(';'), int.Parse);
		if (type == typeof(Vector2))
		{
			string[] xy = cell.Split(';');
			return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
		}
		return Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
	}

	// The damage report slots a class has, in the layout DamageSystem.DamageInit gives its ships.
	bool[] DamageSlots(DatabaseShipData row)
	{
		bool[] slots = new bool[28];
		slots[0] = slots[1] = slots[2] = slots[27] = true;
		if (row.mainGunsNumber > 0)
		{
			slots[3] = slots[6] = true;
			for (int i = 0; i < row.mainGunsNames.Length; i++)
				slots[12 + i] = true;
		}
		if (row.secGunsNumber > 0)
			slots[20] = slots[21] = true;
		for (int i = 0; i < row.torpedoNames.Length && i < 2; i++)
			slots[22 + i] = true;
		if (row.isSubmarine || row.isEscort)
			slots[9] = slots[26] = true;
		if (row.numberofAircraft > 0 && row.shipDesignation.StartsWith("CV"))
			slots[11] = true;
		return slots;
	}

	public DatabaseShipData[] ShipTable(int navy)
	{
		return navy == 0 ? rnDatabaseShipData : kmDatabaseShipData;
	}

	public string GetFullDesignation(string designation)
	{
		switch (designation)
		{
		case "BB": return "Battleship";
		case "BC": return "Battlecruiser";
		case "CV": return "Aircraft Carrier";
		case "CVE": return "Escort Carrier";
		case "CA": return "Heavy Cruiser";
		case "CL": return "Light Cruiser";
		case "HK": return "Auxiliary Cruiser";
		case "DD": return "Destroyer";
		case "TB": return "Torpedo Boat";
		case "DC": return "Escort";
		case "SS": return "Submarine";
		case "MS": return "Merchant";
		}
		return designation;
	}

	/// <summary>
	/// The roster slot's own damage values; callers change them in place.
	/// </summary>
	public int[] GetRosterShipDamage(int rosterIndex, string side)
	{
		return side == "player" ? playerRosterDamage[rosterIndex] : enemyRosterDamage[rosterIndex];
	}

	/// <summary>
	/// Makes a vessel of the class named shipclass the given instance of it: its name and the
	/// class values it starts a battle with.
	/// </summary>
	public void InitialiseClassInstance(ShipData shipData, int whichNavy, string shipclass, int instance)
	{
		DatabaseShipData[] table = ShipTable(whichNavy);
		int classID = 0;
		while (table[classID].shipclass != shipclass)
			classID++;
		DatabaseShipData row = table[classID];
		shipData.classID = classID;
		shipData.instanceOfClass = instance;
		shipData.shipname = row.instancesInClass[instance % row.instancesInClass.Length];
		shipData.shipDesignation = row.shipDesignation;
		shipData.speed = row.speed;
		shipData.primaryAmmo = row.primaryAmmo;
		shipData.secondaryAmmo = row.secondaryAmmo;
		shipData.torpedoAmmo = row.torpedoAmmo;
		shipData.parentVessel.damagesystem.DamageInit();
	}

	/// <summary>
	/// The explosion of a munition, small under 8", medium under 12", large above.
	/// </summary>
	public void CreateImpactEffect(float calibre, Vector3 position)
	{
		ObjectPoolManager.CreatePooled(impactEffects[calibre < 8f ? 0 : calibre < 12f ? 1 : 2], position, Quaternion.identity);
	}

	/// <summary>
	/// A blast aboard a ship: a large one for a magazine, a wreck or a sinking.
	/// </summary>
	public void CreateSecondaryEffect(Vector3 position, string designation, bool large)
	{
		ObjectPoolManager.CreatePooled(secondaryEffects[large ? 1 : 0], position, Quaternion.identity);
	}
}
