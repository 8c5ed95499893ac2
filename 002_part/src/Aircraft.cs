using UnityEngine;

/// <summary>
/// A flying strike: it carries one piece of ordnance to its target and drops it.
/// </summary>
public class Aircraft : MonoBehaviour
{
	public Projectile projectile;
	public Vessel takeoffVessel;
	public int whichNavy;
	public float startcameradist;
	public bool bombsAway;
	public bool forcedrop;
	public bool goingDown;
	public ParticleSystem[] smoke = new ParticleSystem[0];
	public float timerLong;

	public void DropOrdnance()
	{
	}

	public void KillAircraft()
	{
	}
}
