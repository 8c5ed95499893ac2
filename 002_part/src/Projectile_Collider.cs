/*
 * Tags a collider as a shell, torpedo or depth charge and links its blast zone.
 */
using UnityEngine;

public class Projectile_Collider : MonoBehaviour {

	public Blastzone blastzone;
	public bool isShell;
	public bool isTorpedo;
	public bool isDepthCharge;
}
