using UnityEngine;

/// <summary>
/// One battery of guns on a vessel (main or secondary): its mounts and barrels with their arcs,
/// calibre, reload and ammunition, and the shot and position history of its last salvoes.
/// </summary>
public class GunSource : MonoBehaviour
{
	public bool isSecondary;
	public float gunCalibre;
	public float fireForce;
	public float maxRange;
	public Vector2 elevationRange;
	public float currentHeading;
	public float currentElevation;
	public int ammoShells;
	public bool usesGunCrews;

	// Per mount
	public Transform[] gunMounts = new Transform[0];
	public Transform[] gunBarrels = new Transform[0];
	public Vector3[] trainAngles = new Vector3[0];
	public int[] numberOfBarrels = new int[0];
	public int[] numberOfLoadedBarrels = new int[0];
	public int[] gunsReloadStatus = new int[0];
	public int[] turnsToReload = new int[0];
	public float[] barrelDistance = new float[0];
	public Transform[] muzzleFlashes = new Transform[0];
	public int muzzleFlashIndex;
	public Transform[] rangeFinders = new Transform[0];

	// Salvo
	public int totalGunsOnTarget;
	public int totalShellsFired;
	public int totalshotsfired;

	// History of the last salvoes, newest at shotsfired
	public int shotsfired;
	public Vector4[] shotHistory = new Vector4[7];
	public Vector4[] positionHistory = new Vector4[7];
	public string[] targetFiredAt = new string[7];
	public Vector2 lastShotXY;
	public Vector3 lastShotSolution;
}
