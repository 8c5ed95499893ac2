using UnityEngine;

/// <summary>
/// Keeps the sky centred on what the camera looks at: forcing it onto a transform also makes
/// that transform the camera's target.
/// </summary>
public class SkyObjectCenterer : MonoBehaviour
{
	public void ForceSkyboxPosition(Transform target)
	{
		ManualCameraZoom.target = target;
		transform.position = target.position;
	}
}
