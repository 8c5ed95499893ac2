using UnityEngine;

/// <summary>
/// The tactical map: a top view of every vessel of the battle, a contact marker each (the
/// marker of allVesselsList[i] is mapContact[i]), and a highlight on the ship looked at.
/// </summary>
public class TacticalMap : MonoBehaviour
{
	public static bool tacMapEnabled;

	public LevelLoadManager levelloadmanager;
	public Vessel[] allVesselsList = new Vessel[0];
	public GameObject[] mapContact = new GameObject[0];
	public GameObject contactPrefab;
	public GameObject highlight;
	public GameObject tacMapHudDisplay;
	public int tacPlayerShip;
	public int tacActiveShip;
	public Color sonarColor;

	/// <summary>
	/// Shows the map, or hides it when it is shown.
	/// </summary>
	public void SetTacticalMap()
	{
		tacMapEnabled = !tacMapEnabled;
		tacMapHudDisplay.SetActive(tacMapEnabled);
		levelloadmanager.oceanblending.enabled = tacMapEnabled;
		if (mapContact.Length != allVesselsList.Length)
		{
			mapContact = new GameObject[allVesselsList.Length];
			for (int i = 0; i < allVesselsList.Length; i++)
				mapContact[i] = (GameObject)Instantiate(contactPrefab);
		}
		for (int i = 0; i < allVesselsList.Length; i++)
		{
			mapContact[i].SetActive(tacMapEnabled && allVesselsList[i].gameObject.activeSelf);
			mapContact[i].transform.position = allVesselsList[i].transform.position;
		}
		if (tacMapEnabled)
			AimAt();
	}

	/// <summary>
	/// The highlight goes to the active ship's contact.
	/// </summary>
	public void AimAt()
	{
		if (tacActiveShip < mapContact.Length)
			highlight.transform.position = mapContact[tacActiveShip].transform.position;
	}

	/// <summary>
	/// How far the target is from the nearest player ship with sonar.
	/// </summary>
	public float GetNearestSonar(Vessel target)
	{
		float nearest = float.MaxValue;
		foreach (Vessel vessel in GameDataManager.playervesselsonlevel)
		{
			if (vessel.shipData.hasSonar && !vessel.isSinking)
				nearest = Mathf.Min(nearest, Vector3.Distance(vessel.transform.position, target.transform.position));
		}
		return nearest;
	}

	public void TacticalMapCleanup()
	{
		foreach (GameObject contact in mapContact)
			Destroy(contact);
		mapContact = new GameObject[0];
		allVesselsList = new Vessel[0];
		tacMapEnabled = false;
		tacMapHudDisplay.SetActive(false);
	}
}
