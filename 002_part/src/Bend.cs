using UnityEngine;

/// <summary>
/// Bends a wake behind a turning ship by rotate degrees while bendme is set.
/// </summary>
public class Bend : MonoBehaviour
{
	public bool bendme;
	public float rotate;
}
