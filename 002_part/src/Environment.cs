using UnityEngine;

/// <summary>
/// The light of the current battle: whiteLevel is the colour white things take (full white by
/// day, darker at night).
/// </summary>
public class Environment : MonoBehaviour
{
	public static Color whiteLevel = Color.white;
}
