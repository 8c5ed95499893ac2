using System;

/// <summary>
/// One row of a navy's ship class table: what the shipyard shows and what a new ship of the class
/// starts with. name is the prefab under Resources/ships.
/// </summary>
[Serializable]
public class DatabaseShipData
{
	public string name;
	public string shipclass;
	public string shipDesignation;
	public string[] instancesInClass = new string[0];
	public int shipCost;
	public int displacement;
	public float speed;
	public float beltArmor;
	public float deckArmor;
	public float turretArmor;
	public int mainGunsNumber;
	public float mainGunsCalibre;
	public string[] mainGunsNames = new string[0];
	public int secGunsNumber;
	public float secGunsCalibre;
	public int torpedoNumber;
	public float torpedoCalibre;
	public string[] torpedoNames = new string[0];
	public int numberofAircraft;
	public bool isSubmarine;
	public bool isEscort;
	public int primaryAmmo;
	public int secondaryAmmo;
	public int torpedoAmmo;
	public bool[] damageArray = new bool[0];
}
