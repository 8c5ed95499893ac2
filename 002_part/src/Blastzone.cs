using UnityEngine;

/// <summary>
/// The blast of a munition. Touching a ship other than the firer's sets the munition off; once
/// expand is set the collision volume grows to the blast's reach and the blast damages, once
/// (damagedealt), the ship it hit or, for a charge, every ship within reach; then a shell or bomb
/// is done. Damage grows with
/// the square of the calibre, shrinks with the target's size, and floods the compartment it
/// strikes, or, once that one is flooded, the nearest that is not.
/// </summary>
public class Blastzone : MonoBehaviour
{
	public SphereCollider collisionvolume;
	public Projectile projectile;
	public Projectile_DepthCharge depthCharge;
	public Vessel hitVessel;
	public Vessel hurtBoat;
	public bool expand;
	public bool damagedealt;
	public bool bouyancyhit;
	public bool superstructurehit;
	public bool decalApplied;
	public int explodeSprite;
	public float projectileCalibre;
	public float projectileDamageModifier = 1f;

	// Starting again is safe: a munition's Start calls this, and so does the engine.
	public void Start()
	{
		expand = false;
		damagedealt = false;
		bouyancyhit = false;
		superstructurehit = false;
		decalApplied = false;
		hitVessel = null;
		hurtBoat = null;
		collisionvolume.radius = 0.01f;
	}

	// A blast out of the pool starts fresh, as its object is enabled again.
	void OnEnable()
	{
		Start();
	}

	// Once its pattern is spent, the enemy brings up a boat it hurt, a depth at a time, as the
	// player brings up his.
	void OnDisable()
	{
		if (hurtBoat != null && hurtBoat.submerged && !hurtBoat.surfacing && !hurtBoat.playercontrolled)
		{
			// Its rise ends in a move (Vessel.Update), steered as its last one was.
			hurtBoat.currentTurnModifier = hurtBoat.turnModifier;
			hurtBoat.uifunctions.SurfaceSub(hurtBoat);
		}
	}

	static Vessel VesselOf(Collider other)
	{
		for (Transform t = other.transform; t != null; t = t.parent)
		{
			Vessel vessel = t.GetComponent<Vessel>();
			if (vessel != null)
				return vessel;
		}
		return null;
	}

	void OnTriggerEnter(Collider other)
	{
		Vessel vessel = VesselOf(other);
		if (vessel == null || expand || hitVessel != null)
			return;
		if (projectile != null && projectile.alreadyHit == 0 && vessel != projectile.firingVessel && !projectile.isaircraft)
		{
			hitVessel = vessel;
			explodeSprite++;
			projectile.alreadyHit++;
			projectile.explodeSprite++;
		}
		else if (depthCharge != null && vessel.submerged && depthCharge.explodeSprite == 0)
		{
			hitVessel = vessel;
			explodeSprite++;
			depthCharge.explodeSprite = 1;
			depthCharge.isContactExploded = true;
			// Its pattern counts it as gone off, as it counts those that reach their depth.
			if (depthCharge.transform.parent != null)
				depthCharge.transform.parent.GetComponent<Projectile_DepthCharge>().explodeCount++;
		}
	}

	void Update()
	{
		if (!expand)
			return;
		float calibre = projectile != null ? projectile.projectileCalibre : projectileCalibre;
		float modifier = projectile != null ? projectile.projectileDamageModifier : projectileDamageModifier;
		float reach = calibre * 0.01f;
		if (collisionvolume.radius < reach)
			collisionvolume.radius = Mathf.Min(reach, collisionvolume.radius + reach * 4f * Time.deltaTime);
		else if (damagedealt && projectile != null && projectile.weaponType != 0)
		{
			// The blast has spent itself; a shell or bomb is done (a torpedo keeps its own timer).
			projectile.DestroyProjectile();
			return;
		}
		if (damagedealt)
			return;
		damagedealt = true;
		if (hitVessel != null)
		{
			Damage(hitVessel, calibre, calibre * calibre * modifier);
			return;
		}
		// A charge that went off at depth hurts every ship within its reach, less with distance.
		foreach (Vessel vessel in GameDataManager.playervesselsonlevel)
			NearMiss(vessel, calibre, modifier, reach);
		foreach (Vessel vessel in GameDataManager.enemyvesselsonlevel)
			NearMiss(vessel, calibre, modifier, reach);
	}

	void NearMiss(Vessel vessel, float calibre, float modifier, float reach)
	{
		float distance = Vector3.Distance(Nearest(vessel, false).transform.position, transform.position);
		if (vessel.gameObject.activeSelf && !vessel.isSinking && distance < reach)
			Damage(vessel, calibre, calibre * calibre * modifier * (1f - distance / reach));
	}

	// The compartment nearest the blast; with room, the nearest not yet flooded.
	Compartment Nearest(Vessel vessel, bool withRoom)
	{
		Compartment nearest = null;
		foreach (Compartment compartment in vessel.bouyancyCompartments)
		{
			if (withRoom && compartment.compartmentCurrentDamage >= 1f)
				continue;
			if (nearest == null || Vector3.Distance(compartment.transform.position, transform.position) < Vector3.Distance(nearest.transform.position, transform.position))
				nearest = compartment;
		}
		return nearest ?? Nearest(vessel, false);
	}

	void Damage(Vessel vessel, float calibre, float weight)
	{
		DatabaseShipData[] table = vessel.uifunctions.database.ShipTable(vessel.whichNavy);
		float damage = 0.002f * weight * Mathf.Pow(2000f / table[vessel.shipData.classID].displacement, 0.6f);
		Compartment compartment = Nearest(vessel, true);
		bouyancyhit = transform.position.y < 1000.01f;
		superstructurehit = !bouyancyhit;
		compartment.compartmentCurrentDamage += damage / compartment.compartmentMaximumDamage;
		vessel.vesselTotalDamage += damage / compartment.compartmentMaximumDamage;
		vessel.damageTakenThisCombat = true;
		if (superstructurehit)
			vessel.vesselTotalSuperstructureDamage = Mathf.Min(1f, vessel.vesselTotalSuperstructureDamage + damage);
		if (!vessel.submerged)
			vessel.WakeVessel(20f);
		else
			hurtBoat = vessel;
		compartment.CreateHitEffect(transform.position, damage > 0.05f);
		DamageSystem damagesystem = vessel.damagesystem;
		// A hit knocks out one of the ship's systems for a few turns, or for good when it is heavy.
		int system = Random.Range(0, damagesystem.damageArray.Length);
		if (damagesystem.damageArray[system] && damagesystem.damageArrayValues[system] >= 0)
		{
			if (damage > 0.08f && system >= 12 && system < 20 && system - 12 < vessel.gunSource.gunMounts.Length)
				damagesystem.DestroyGun(system - 12);
			else
				damagesystem.damageArrayValues[system] = damage > 0.08f ? -10 : Mathf.Max(damagesystem.damageArrayValues[system], 2);
		}
		if (superstructurehit && !vessel.isSubmarine && Random.value < calibre / 40f)
		{
			int fire = Random.Range(0, damagesystem.fires.Length);
			damagesystem.SetFire(fire, true);
		}
		if (!decalApplied && damagesystem.damageSprites.Length > 0)
		{
			RaycastHit hit = new RaycastHit();
			hit.point = transform.position;
			hit.normal = Vector3.up;
			damagesystem.DrawDamageDecal(hit);
			decalApplied = true;
		}
	}
}
