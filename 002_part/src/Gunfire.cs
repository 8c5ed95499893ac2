/*
 * Plays a gunfire sprite animation with a randomly rolled smoke transform, drifts it slowly, and
 * returns it to the object pool when its countdown expires.
 */
using UnityEngine;

public class Gunfire : MonoBehaviour {
	public float mastertimer;
	public float timer;
	public PackedSprite sprite;
	public SpriteComplex smokesprite;
	public string animname;
	public Transform somkelocation;
	
	void Start () {
		timer = mastertimer;
		smokesprite.a = 0f;
		smokesprite.b = 0f;
		sprite.SetColor(new Color(1f,1f,1f,1f));
		sprite.SetSize(smokesprite.startwidth, smokesprite.startheight);
		sprite.DoAnim(animname);
		// Slerp with t of 1 returns the target, so x and y are kept and z gets a random roll from
		// 0 to 360 degrees.
		somkelocation.rotation = Quaternion.Slerp(transform.rotation,Quaternion.Euler(somkelocation.transform.eulerAngles.x,somkelocation.transform.eulerAngles.y,Random.value*360f), 1f);
	}
	
	void FixedUpdate () {
		Vector3 oldpos = transform.position;
		transform.Translate(Vector3.right*0.02f*Time.deltaTime);
		if (timer < 0) {
			ObjectPoolManager.DestroyPooled(gameObject);
		}
		else {
			timer -= Time.deltaTime;
		}
	}
}
