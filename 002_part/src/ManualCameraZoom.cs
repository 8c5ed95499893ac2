using UnityEngine;

/// <summary>
/// The orbit camera: it circles target at distance, x degrees round and y degrees up.
/// </summary>
public class ManualCameraZoom : MonoBehaviour
{
	public static Transform target;
	public static Transform maincameratransform;
	public static Transform cameraMount;
	public static float x;
	public static float y;
	public static float distance;
	public static float minDistance;
	public static float minAircraftDistance;
	public static float sensitivity;
	public static bool binoculars;
	public static bool underwater;
	public static bool followingAircraft;

	public void LateUpdate()
	{
	}
}
