using UnityEngine;

/// <summary>
/// The ship class tables of both navies, the order the shipyard shows them in and when each
/// becomes available, and the effects shared by every ship.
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

	public string GetFullDesignation(string designation)
	{
		return designation;
	}

	public int[] GetRosterShipDamage(int rosterIndex, string side)
	{
		return new int[10];
	}

	public void InitialiseClassInstance(ShipData shipData, int whichNavy, string shipclass, int instance)
	{
	}

	public void CreateImpactEffect(float calibre, Vector3 position)
	{
	}

	public void CreateSecondaryEffect(Vector3 position, string designation, bool large)
	{
	}
}
