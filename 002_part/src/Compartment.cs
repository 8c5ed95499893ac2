using UnityEngine;

/// <summary>
/// One of a hull's buoyancy compartments: the damage it has taken and the flooding that follows.
/// </summary>
public class Compartment : MonoBehaviour
{
	public Vessel activeVessel;
	public float compartmentCurrentDamage;
	public float compartmentMaximumDamage = 1f;
	public float compartmentHeight;
	public float lowestYValue;
	public float floodingAmount;
	public bool isBurning;
	public bool isCapsizing;
	public bool isSinking;
	public bool isSleeping;

	public void CreateHitEffect(Vector3 position, bool fire)
	{
	}

	public void SinkShip(Vessel vessel, bool hasSplash)
	{
	}
}
