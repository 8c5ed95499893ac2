using UnityEngine;

/// <summary>
/// Loads the battle of the current mission or campaign encounter and the 3D backdrop behind the
/// menus and the shipyard: ships, environment, ocean, sky and wind.
/// </summary>
public class LevelLoadManager : MonoBehaviour
{
	public static bool isStorm;
	public static float visualRange;

	public TacticalMap tacticalmap;
	public int[] enemy0OnLevel = new int[40];
	public int environmenttype;
	public float cetoOceanDetailLevel;
	public Renderer[] celestial = new Renderer[2];
	public GameObject environmentObject;
	public GameObject oceanObjectInstance;
	public OceanBlending oceanblending;
	public WaveClock waveclockx;
	public WaveClock waveclocky;
	public WindMeter windmeterobject;
	public Transform panCam;
	public Transform scopeTransformPosition;
	public Transform directorTapePosition;
	public GameObject[] enemyactionbackground = new GameObject[2];
	public Color tapeColor = Color.white;

	public void Background3DRender(bool shipyard)
	{
	}

	public void EnvironmentSwitch(bool on)
	{
	}

	public void SetupPanCamera()
	{
	}

	public void SetCetoOceanDetail(int level)
	{
		cetoOceanDetailLevel = level;
	}
}
