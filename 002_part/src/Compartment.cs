using UnityEngine;

/// <summary>
/// One of a hull's ten buoyancy compartments. floodingAmount follows the damage it has taken
/// (1 is full), and a sinking ship floods every compartment; Vessel.FixedUpdate takes the lift of
/// a flooded compartment away.
/// </summary>
public class Compartment : MonoBehaviour
{
	public Vessel activeVessel;
	public float compartmentCurrentDamage;
	public float compartmentMaximumDamage = 1f;
	public float compartmentHeight;
	public float lowestYValue;
	public float floodingAmount;
	public float floodingRate = 0.1f;
	public bool isBurning;
	public bool isCapsizing;
	public bool isSinking;
	public bool isSleeping;

	void FixedUpdate()
	{
		float flooded = activeVessel.isSinking || activeVessel.isCapsizing ? 1f : Mathf.Clamp01(compartmentCurrentDamage);
		if (floodingAmount < flooded)
			floodingAmount = Mathf.Min(flooded, floodingAmount + floodingRate * Time.deltaTime);
		isSinking = activeVessel.isSinking;
	}

	public void CreateHitEffect(Vector3 position, bool large)
	{
		activeVessel.uifunctions.database.CreateSecondaryEffect(position, activeVessel.shipData.shipDesignation, large);
	}

	/// <summary>
	/// The ship is lost: counted once for its side, and it takes no more actions.
	/// </summary>
	public void SinkShip(Vessel vessel, bool hasSplash)
	{
		if (!vessel.isSinking)
		{
			if (vessel.whichNavy == GameDataManager.playerNavy)
				GameDataManager.playersunk++;
			else
				GameDataManager.enemysunk++;
			if (hasSplash)
				CreateHitEffect(vessel.transform.position, true);
		}
		vessel.isSinking = true;
		vessel.takenaction = 2;
		vessel.WakeVessel(20f);
	}
}
