using UnityEngine;

/// <summary>
/// A vessel's torpedo tubes: launchers, loaded and reloading tubes, the torpedoes marked for the
/// next spread and those already running.
/// </summary>
public class TorpedoSource : MonoBehaviour
{
	public Transform[] torpedoLaunchers = new Transform[0];
	public int[] numberOfTubes = new int[0];
	public int[] numberOfLoadedTubes = new int[0];
	public int[] torpedoReloadStatus = new int[0];
	public int[] turnsToReload = new int[0];
	public bool flipTubes;
	public int currentTorpsOnBoard;
	public float torpedoSpeed;
	public float torpedoRange;
	public float currentHeading;
	public float currentElevation;
	public bool alreadychecked;

	// The spread being marked, one slot per torpedo
	public int torpedoNumber;
	public int[] torpedoSourcePattern = new int[20];
	public int[] torpedoTypePattern = new int[20];
	public float[] torpedoBearings = new float[20];
	public Vector3[] torpedoTargetLocations = new Vector3[20];
	public bool[] torpedoSubTarget = new bool[20];
	public GameObject[] torpedoLines = new GameObject[20];

	// Torpedoes fired this battle
	public int torpedoNumberActive;
	public int totalTorpedoesFired;
	public Projectile[] torpedoesInWater = new Projectile[200];
	public bool[] torpedoSlotsUsed = new bool[200];

	/// <summary>
	/// Fills each launcher's tubes from the torpedoes on board.
	/// </summary>
	public void InitialLoadTubes()
	{
		for (int i = 0; i < numberOfTubes.Length; i++)
		{
			numberOfLoadedTubes[i] = Mathf.Min(numberOfTubes[i], currentTorpsOnBoard);
			currentTorpsOnBoard -= numberOfLoadedTubes[i];
			torpedoReloadStatus[i] = 0;
		}
	}

	/// <summary>
	/// Clears the marked spread, ready for the next one.
	/// </summary>
	public void ResetTorpedoTubes()
	{
		torpedoNumber = 0;
		System.Array.Clear(torpedoSubTarget, 0, torpedoSubTarget.Length);
		alreadychecked = false;
	}
}
