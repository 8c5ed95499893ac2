/*
 * Spawns one pooled PlumeVerticle at this object's x and z, at fixed height 999.45 with 45° yaw,
 * after pausetime seconds, or after a random 0.3–1.3 seconds when randomtimer is set.
 */
using UnityEngine;
using System.Collections;
public class CreateOnDelay : MonoBehaviour {
	public GameObject PlumeVerticle;
	public float pausetime;
	public bool randomtimer;
	void Start () {
		if (randomtimer == true)
			pausetime = Random.value + 0.3f;
		StartCoroutine(WaitAndPrint(pausetime));
	}
	IEnumerator WaitAndPrint(float waitTime) {
        yield return new WaitForSeconds(waitTime);
		ObjectPoolManager.CreatePooled(PlumeVerticle, new Vector3(transform.position.x, 999.45f, transform.position.z), Quaternion.Euler(0,45,0));
	}
}
