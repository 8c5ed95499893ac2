using UnityEngine;

/// <summary>
/// The tactical map: a top view of every vessel of the battle with a contact marker each.
/// </summary>
public class TacticalMap : MonoBehaviour
{
	public static bool tacMapEnabled;

	public Vessel[] allVesselsList = new Vessel[0];
	public GameObject[] mapContact = new GameObject[0];
	public GameObject highlight;
	public GameObject tacMapHudDisplay;
	public int tacPlayerShip;
	public int tacActiveShip;
	public Color sonarColor;

	public void SetTacticalMap()
	{
	}

	public void AimAt()
	{
	}

	public float GetNearestSonar(Vessel target)
	{
		return float.MaxValue;
	}

	public void TacticalMapCleanup()
	{
	}
}
