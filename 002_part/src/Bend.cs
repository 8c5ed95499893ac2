using UnityEngine;

/// <summary>
/// Bends a wake behind a turning ship: while bendme is set its bone turns to rotate degrees.
/// </summary>
public class Bend : MonoBehaviour
{
	public bool bendme;
	public float rotate;

	void Update()
	{
		if (bendme)
		{
			transform.localRotation = Quaternion.Euler(0f, rotate, 0f);
			bendme = false;
		}
	}
}
