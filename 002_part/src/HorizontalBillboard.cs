/*
 * After each frame's updates, keeps only the yaw, and pins the height to billboardheight when it
 * is positive.
 */
using UnityEngine;

public class HorizontalBillboard : MonoBehaviour {
	public float billboardheight;
	
	void LateUpdate () {
		transform.rotation = Quaternion.Euler(0f,transform.eulerAngles.y,0f);
		Vector3 position = transform.position;
		if (billboardheight > 0f) {
			transform.position = new Vector3(position.x,billboardheight,position.z);
		}
	}
}
