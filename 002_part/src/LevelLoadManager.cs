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
	public UIFunctions uifunctions;
	public GameObject environmentPrefab;
	public GameObject oceanPrefab;

	/// <summary>
	/// The 3D backdrop behind the menus and the shipyard: environment, ocean, main camera, and a
	/// preview ship of the player's navy in slot 0 (in the shipyard, the class being browsed).
	/// </summary>
	public void Background3DRender(bool shipyard)
	{
		GameDataManager.startRender = true;
		RenderSettings.fog = true;
		if (environmentObject == null)
			environmentObject = (GameObject)Instantiate(environmentPrefab);
		if (oceanObjectInstance == null)
			oceanObjectInstance = (GameObject)Instantiate(oceanPrefab);
		uifunctions.MainCamera.SetActive(true);
		uifunctions.MainCamera.GetComponent<AudioListener>().enabled = true;
		if (!shipyard && GameDataManager.enemyshipsonlevel[0] != null)
			return;
		int[] renderOrder = GameDataManager.playerNavy == 0 ? uifunctions.database.rnRenderOrder : uifunctions.database.kmRenderOrder;
		DatabaseShipData[] table = GameDataManager.playerNavy == 0 ? uifunctions.database.rnDatabaseShipData : uifunctions.database.kmDatabaseShipData;
		enemy0OnLevel[0] = renderOrder[shipyard ? DynamicCampaign.currentShipToRender % renderOrder.Length : 0];
		GameDataManager.ActiveShip = enemy0OnLevel[0];
		GameObject ship = (GameObject)Instantiate(Resources.Load("ships/" + table[enemy0OnLevel[0]].name), new Vector3(1f, 1000f, 2f), Quaternion.identity);
		GameDataManager.enemyshipsonlevel = new GameObject[] { ship };
		GameDataManager.enemyvesselsonlevel = new Vessel[] { ship.GetComponent<Vessel>() };
		GameDataManager.enemyNumberofShips = 1;
		GameDataManager.playerNumberofShips = 0;
		uifunctions.database.InitialiseClassInstance(GameDataManager.enemyvesselsonlevel[0].shipData, GameDataManager.enemyvesselsonlevel[0].whichNavy, table[enemy0OnLevel[0]].shipclass, 0);
		SetupPanCamera();
	}

	public void EnvironmentSwitch(bool on)
	{
	}

	/// <summary>
	/// The pan camera circles the preview ship.
	/// </summary>
	public void SetupPanCamera()
	{
		panCam.position = GameDataManager.enemyvesselsonlevel[0].transform.position;
		ManualCameraZoom.target = panCam;
	}

	public void SetCetoOceanDetail(int level)
	{
		cetoOceanDetailLevel = level;
	}
}
