using UnityEngine;

/// <summary>
/// The HUD's wind arrow: Start turns it to where the wind blows the smoke.
/// </summary>
public class WindMeter : MonoBehaviour
{
	public void Start()
	{
		transform.localRotation = Quaternion.Euler(0f, 0f, -GameDataManager.smokeAngle);
	}
}
