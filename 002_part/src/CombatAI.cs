using System.Collections;
using UnityEngine;

/// <summary>
/// The enemy's side of the battle. Each enemy ship gets two responses a round: first a move
/// (convoys keep their course and speed and zig-zag together until the battle is joined;
/// warships close to the range their weapons want or open from it; escorts hunt submarines they
/// hear and ram one they find on the surface; a badly damaged ship turns away and leaves; a hurt
/// boat comes up), then an action (torpedoes, guns, depth charges, smoke or none). Each response
/// ends in exactly one finish: the move itself, the munition fired, or ActionDone.
/// </summary>
public class CombatAI : MonoBehaviour
{
	public UIFunctions uifunctions;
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
	public float disengageDamage = 1.5f;
	public float leaveDistance = 60f;
	public float torpedoReach = 24f;

	public IEnumerator EnemyResponse(Vessel vessel, float delay, int index)
	{
		yield return new WaitForSeconds(delay);
		Vessel target = GameDataManager.playervesselsonlevel[ClosestPlayerVessel(vessel, "A")];
		if (MissionManager.noAI || vessel.isSinking || target.isSinking || target.shipData.disengaged)
		{
			Banner(vessel, "No Action");
			GameDataManager.ActionDone = true;
		}
		else if (vessel.takenaction == 1)
			Move(vessel, target);
		else
			Act(vessel, target);
	}

	/// <summary>
	/// The nearest player ship still afloat and in the battle; mode "S" counts only submerged
	/// ones, and with none of them the nearest of all is given.
	/// </summary>
	public int ClosestPlayerVessel(Vessel from, string mode)
	{
		int nearest = -1;
		float distance = float.MaxValue;
		for (int i = 0; i < GameDataManager.playervesselsonlevel.Length; i++)
		{
			Vessel vessel = GameDataManager.playervesselsonlevel[i];
			if (vessel.isSinking || vessel.shipData.disengaged || mode == "S" && !vessel.submerged)
				continue;
			float d = Vector3.Distance(vessel.transform.position, from.transform.position);
			if (d < distance)
			{
				distance = d;
				nearest = i;
			}
		}
		if (nearest == -1)
			return mode == "S" ? ClosestPlayerVessel(from, "A") : 0;
		return nearest;
	}

	void Banner(Vessel vessel, string action)
	{
		uifunctions.enemyactionText.Text = vessel.shipData.shipname + " : " + action;
	}

	// The bearing of a point from the ship's bow, -180 to 180.
	static float Bearing(Vessel vessel, Vector3 point)
	{
		Vector3 to = point - vessel.transform.position;
		return Mathf.Repeat(Quaternion.LookRotation(new Vector3(to.x, 0f, to.z)).eulerAngles.y - vessel.transform.eulerAngles.y + 180f, 360f) - 180f;
	}

	// target is the nearest player ship still in the battle.
	void Move(Vessel vessel, Vessel target)
	{
		ShipData data = vessel.shipData;
		float distance = Vector3.Distance(vessel.transform.position, target.transform.position);
		float rudder;
		float speed = 1f;
		string action = "Movement";
		if (vessel.vesselTotalDamage > disengageDamage && !data.isMerchant)
			data.disengage = true;
		if (data.disengage)
		{
			if (distance > leaveDistance)
			{
				// Out of sight of every player ship: it has left the battle.
				data.disengaged = true;
				vessel.takenaction = 2;
				vessel.gameObject.SetActive(false);
				GameDataManager.enemysunk++;
				Banner(vessel, "Leaving Combat");
				GameDataManager.ActionDone = true;
				return;
			}
			rudder = -Mathf.Sign(Bearing(vessel, target.transform.position)) * 30f;
			action = "Leaving Combat";
		}
		else if (data.isMerchant || !engaged && !vessel.isSubmarine)
		{
			// The convoy keeps together: the first ship of the round sets the turn for the
			// merchants and their escorts alike.
			if (globalCRudderAngle == -100f || globalERudderAngle == -100f)
			{
				float turn = 0f;
				if (turnsSinceLastFormationZig >= 3)
				{
					turn = data.lastZig >= 0 ? -20f : 20f;
					turnsSinceLastFormationZig = 0;
				}
				globalCRudderAngle = globalERudderAngle = turn;
			}
			rudder = data.isMerchant ? globalCRudderAngle : globalERudderAngle;
			if (rudder != 0f)
			{
				data.lastZig = (int)Mathf.Sign(rudder);
				data.turnsSinceLastZig = 0;
			}
		}
		else
		{
			Vessel hunted = data.hasSonar && !vessel.isSubmarine ? GameDataManager.playervesselsonlevel[ClosestPlayerVessel(vessel, "S")] : null;
			if (hunted != null && hunted.submerged && hunted.detected && Vector3.Distance(hunted.transform.position, vessel.transform.position) < 30f)
			{
				data.aswHunt = true;
				data.aswAttacker = System.Array.IndexOf(GameDataManager.playervesselsonlevel, hunted);
				target = hunted;
			}
			else
			{
				data.aswHunt = false;
			}
			data.willRam = !vessel.isSubmarine && target.isSubmarine && !target.submerged && Vector3.Distance(target.transform.position, vessel.transform.position) < 3f;
			float want = PreferredRange(vessel);
			float bearing = Bearing(vessel, target.transform.position);
			if (data.willRam || data.aswHunt || distance > want)
				rudder = RudderFor(vessel, bearing);
			else
			{
				// Close enough: turn to bring the broadside to bear.
				rudder = RudderFor(vessel, bearing - Mathf.Sign(bearing) * 90f);
			}
			if (data.willRam)
				action = "Ramming";
		}
		// A boat that has been hurt keeps coming up, a depth each move (Blastzone).
		if (vessel.submerged && vessel.vesselTotalDamage > 0f)
			uifunctions.SurfaceSub(vessel);
		vessel.RudderAngle = rudder;
		vessel.currentTurnModifier = vessel.turnModifier;
		vessel.navdata = new Vector3(rudder, speed, 0f);
		Banner(vessel, action);
		shipsMoving = 0;
		uifunctions.MoveShip(vessel);
	}

	// The rudder that turns the ship through `turn` degrees in its move, which turns it about
	// 2.6 x rudder x speed / turnModifier degrees at the speed the move will have (Vessel.Update):
	// a third of the way to full ahead, or to a quarter astern, where the rudder acts the other
	// way, while the ship it met is ahead.
	static float RudderFor(Vessel vessel, float turn)
	{
		Vessel met = vessel.shipData.collidedVessel;
		float order = met != null && Mathf.Abs(Bearing(vessel, met.transform.position)) < 90f ? -0.25f : 1f;
		float speed = (order * vessel.shipSpeed.y * vessel.aheadModifier + 2f * vessel.shipSpeed.z) / 3f;
		return Mathf.Clamp(turn * vessel.turnModifier / (2.6f * (speed < 0f ? Mathf.Min(speed, -0.1f) : Mathf.Max(speed, 0.1f))), -30f, 30f);
	}

	// Torpedo boats and submarines close to torpedo range, gunships to most of their guns' reach.
	float PreferredRange(Vessel vessel)
	{
		if (vessel.hasTorpedoes && (vessel.isSubmarine || !vessel.hasGuns || vessel.gunSource.gunCalibre < 6f))
			return torpedoReach * 0.8f;
		return vessel.hasGuns ? vessel.gunSource.maxRange * 0.6f : torpedoReach;
	}

	void Act(Vessel vessel, Vessel target)
	{
		float distance = Vector3.Distance(vessel.transform.position, target.transform.position);
		if (vessel.shipData.aswHunt && vessel.shipData.hasDepthCharges && Vector3.Distance(GameDataManager.playervesselsonlevel[vessel.shipData.aswAttacker].transform.position, vessel.transform.position) < 2f)
		{
			DepthCharges(vessel, GameDataManager.playervesselsonlevel[vessel.shipData.aswAttacker]);
			return;
		}
		if (vessel.hasTorpedoes && !target.submerged && distance < torpedoReach && Torpedoes(vessel, target))
			return;
		if (vessel.hasGuns && !vessel.submerged && !target.submerged && distance < vessel.gunSource.maxRange && Guns(vessel, target, distance))
			return;
		if (vessel.shipData.disengage && vessel.damagesystem.canSmoke && !vessel.damagesystem.isSmoking)
		{
			uifunctions.VesselSetSmoke(vessel, true);
			Banner(vessel, "Smoke");
		}
		else
			Banner(vessel, "No Action");
		GameDataManager.ActionDone = true;
	}

	bool Guns(Vessel vessel, Vessel target, float distance)
	{
		GunSource guns = vessel.gunSource;
		// The enemy's range errs as the player's does: more at night unlit, behind smoke, out of sight.
		float bearing = Bearing(vessel, target.transform.position);
		float range = distance * (1f + uifunctions.CalculateSolutionModifier(vessel, target, bearing));
		float elevation = uifunctions.GetGunElevationToDistance(guns, range);
		Transform marker = uifunctions.distanceMarker.transform;
		Vector3 toTarget = (target.transform.position - vessel.transform.position).normalized;
		marker.position = vessel.transform.position + toTarget * range;
		vessel.CurrentHeading = guns.currentHeading = bearing;
		vessel.CurrentElevation = guns.currentElevation = elevation;
		if (uifunctions.CheckWeaponOnTarget(vessel, bearing, elevation, true, 0, true) <= 0f)
			return false;
		GameObject shell = vessel.whichNavy == 0 ? uifunctions.alliesProjectile : uifunctions.axisProjectile;
		uifunctions.FireGuns(vessel, shell, -elevation, Quaternion.Euler(-elevation, vessel.transform.eulerAngles.y + bearing, 0f), guns, false);
		vessel.detected = true;
		engaged = true;
		Banner(vessel, "Firing");
		return true;
	}

	bool Torpedoes(Vessel vessel, Vessel target)
	{
		TorpedoSource tubes = vessel.torpedoSource;
		float bearing = Bearing(vessel, target.transform.position);
		uifunctions.fireTorpedoes = 100;
		tubes.torpedoNumber = 0;
		if (uifunctions.CheckWeaponOnTarget(vessel, bearing, 0f, false, 2, true) <= 0f)
			return false;
		int launcher = tubes.torpedoSourcePattern[0];
		int spread = Mathf.Min(2, tubes.numberOfLoadedTubes[launcher]);
		// Aimed at where the target will be when the torpedoes arrive, its speed held.
		float run = Vector3.Distance(vessel.transform.position, target.transform.position) / 1.5f;
		Vector3 lead = target.transform.position + target.transform.forward * target.shipSpeed.z * run / 4f;
		GameObject torpedo = vessel.whichNavy == 0 ? uifunctions.alliesTorpedo : uifunctions.axisTorpedo;
		for (int i = 0; i < spread; i++)
		{
			tubes.numberOfLoadedTubes[launcher]--;
			tubes.torpedoSourcePattern[i] = launcher;
			tubes.torpedoTargetLocations[i] = lead + target.transform.right * (i - (spread - 1) / 2f) * 0.5f;
			tubes.torpedoBearings[i] = Quaternion.LookRotation(tubes.torpedoTargetLocations[i] - vessel.transform.position).eulerAngles.y;
		}
		tubes.torpedoNumber = spread;
		for (int i = 0; i < spread; i++)
			uifunctions.StartCoroutine(uifunctions.SpawnTorpedo(vessel, torpedo, i, vessel.submerged ? vessel.transform.position.y : 999.98f));
		engaged = true;
		Banner(vessel, "Torpedo");
		return true;
	}

	void DepthCharges(Vessel vessel, Vessel boat)
	{
		GameObject pattern = vessel.whichNavy == 0 ? uifunctions.allies_DepthChargeArray : uifunctions.axis_DepthChargeArray;
		Vector3 drop = vessel.shipData.depthChargeMount.position;
		pattern = ObjectPoolManager.CreatePooled(pattern, new Vector3(drop.x, Mathf.Min(1000f, boat.transform.position.y + 0.5f), drop.z), Quaternion.Euler(0f, vessel.transform.eulerAngles.y, 0f));
		pattern.GetComponent<Projectile_DepthCharge>().dcExplodeDepth = boat.transform.position.y;
		Banner(vessel, "Depth Charges");
	}
}
