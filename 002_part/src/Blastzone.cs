using UnityEngine;

/// <summary>
/// The blast of a munition: while expand is set its collision volume grows and it damages what it
/// reaches once.
/// </summary>
public class Blastzone : MonoBehaviour
{
	public SphereCollider collisionvolume;
	public bool expand;
	public bool damagedealt;
	public bool bouyancyhit;
	public bool superstructurehit;
	public bool decalApplied;
	public int explodeSprite;
	public float projectileCalibre;
	public float projectileDamageModifier = 1f;

	public void Start()
	{
	}
}
