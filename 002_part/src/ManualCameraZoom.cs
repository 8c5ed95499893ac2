using UnityEngine;

/// <summary>
/// The orbit camera on the main camera: it circles target at distance (never nearer than
/// minDistance), x degrees round and y degrees up; with binoculars it looks out from cameraMount.
/// The view's rotation follows drags scaled by sensitivity.
/// </summary>
public class ManualCameraZoom : MonoBehaviour
{
	public static Transform target;
	public static Transform maincameratransform;
	public static Transform cameraMount;
	public static float x;
	public static float y;
	// It starts as far out as the game's own close views (UIFunctions.DoAction), within its limits.
	public static float distance = 6f;
	public static float minDistance;
	public static float minAircraftDistance;
	public static float sensitivity;
	public static bool binoculars;
	public static bool underwater;
	public static bool followingAircraft;

	void Awake()
	{
		GameDataManager.manualcamerazoom = this;
		maincameratransform = transform;
	}

	public void LateUpdate()
	{
		// A drag turns the view round and up, the wheel brings it nearer, as far as sensitivity says
		// and no nearer than minDistance.
		x += Input.GetAxis("Mouse X") * sensitivity * 10f;
		y -= Input.GetAxis("Mouse Y") * sensitivity * 10f;
		distance = Mathf.Max(distance - Input.GetAxis("Mouse ScrollWheel") * sensitivity * 10f, minDistance);
		Quaternion view = Quaternion.Euler(y, x, 0f);
		if (binoculars && cameraMount != null)
		{
			transform.position = cameraMount.position;
			transform.rotation = view;
		}
		else if (target != null)
		{
			transform.rotation = view;
			transform.position = target.position - view * Vector3.forward * Mathf.Max(distance, minDistance);
		}
		underwater = transform.position.y < 1000f;
	}
}
