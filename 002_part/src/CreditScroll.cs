/*
 * Moves creditObject upward at scrollSpeed units per second, and each time scrolltimer passes
 * resetTime seconds, snaps its local y back to 0 so the scroll starts over.
 */
using UnityEngine;
public class CreditScroll : MonoBehaviour {
	public Transform creditObject;
	public float scrollSpeed;
	public float scrolltimer;
	public float resetTime;
	void Update () {
		creditObject.transform.Translate(Vector3.up * scrollSpeed * Time.deltaTime);
		scrolltimer += Time.deltaTime;
		if (scrolltimer > resetTime) {
			scrolltimer = 0;
			creditObject.transform.localPosition = new Vector3 (creditObject.transform.localPosition.x, 0, creditObject.transform.localPosition.z);
		}
	}
}
