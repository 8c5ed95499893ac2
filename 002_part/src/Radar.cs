using UnityEngine;

/// <summary>
/// Spins its object around its local z axis at speed degrees per second.
/// </summary>
public class Radar : MonoBehaviour {

	public float speed;

	// Update is called once per frame
	void Update () {
		transform.Rotate (Vector3.forward * Time.deltaTime * speed);
	}
}
