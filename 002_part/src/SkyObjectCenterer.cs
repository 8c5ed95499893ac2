using UnityEngine;

/// <summary>
/// Keeps the sky centred on what the camera looks at.
/// </summary>
public class SkyObjectCenterer : MonoBehaviour
{
	public void ForceSkyboxPosition(Transform target)
	{
	}
}
