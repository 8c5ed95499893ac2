using System.Collections;
using UnityEngine;

/// <summary>
/// The enemy's side of the battle: each enemy ship's move and action, and the battle-wide state
/// that the turn loop and the munitions share with it.
/// </summary>
public class CombatAI : MonoBehaviour
{
	public int shipsMoving;
	public int torpsDone;
	public int totalTorpsinWater;
	public bool playertorpchecked;
	public bool enemytorpchecked;
	public StarShell[] starshells = new StarShell[0];
	public Vessel[] enemyVessels = new Vessel[0];
	public bool engaged;
	public bool disengage;
	public float globalSpeed;
	public float globalCRudderAngle;
	public float globalERudderAngle;
	public int turnsSinceLastFormationZig;

	/// <summary>
	/// The enemy ship's move or action, ending in exactly one finish.
	/// </summary>
	public IEnumerator EnemyResponse(Vessel vessel, float delay, int index)
	{
		yield return new WaitForSeconds(delay);
		GameDataManager.ActionDone = true;
	}

	public int ClosestPlayerVessel(Vessel from, string mode)
	{
		return 0;
	}
}
