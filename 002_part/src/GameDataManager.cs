/*
 * Holds the battle state that every script shares: static fields that any script reads and writes
 * directly, and instance fields on the single GameDataManager component that Scene.Build adds to
 * the UIFunctionsObject. Before each new scene, Build puts every static here back to the value it
 * had when the first scene was built, cloning arrays, so counters, turn, mode and camera values do
 * not carry over from the last scene.
 */
using UnityEngine;

/// <summary>
/// Game-wide state: the battle's vessels and counters, whose turn it is, the chosen action, the
/// options and the camera and wind values that the other scripts share.
/// </summary>
public class GameDataManager : MonoBehaviour
{
	// Action codes named by the HUD and camera code; the numbers are the DoAction cases.
	public enum ActionGunsCommands { Beam = 2, StarShell = 4 }
	public enum ActionMoveCommands { lowspeedTurnLeft = 10, combatAirPatrol = 13, airStrike = 14, aircraftRecon = 15, launchAircraft = 16, aircraftRetask = 17 }
	public enum ActionSmokeCommands { spotterAircraftRecon = 18 }
	public enum ActionMiscCommands { spotterAircraftRecon = 18 }
	public enum dsubsystems { rudder = 1 }
	public enum dequipment { trainablelauncher = 0, fulldetonators = 1 }
	public enum navy { alliednavy = 0 }
	public enum toggles { OFF = 1 }
	public enum torpedotypes { portside = 1 }
	public enum nameindex { AkagiJP, NagatoJP, NachiJP, MutsuJP, TaiyoJP, YamatoJP, BossoJP, WarspiteUK, GalatiaUK, AlecUK, FuriousUK, HoodUK, NorthCarolinaUS, BagleyUS }

	// Battle
	public static Vessel[] playervesselsonlevel = new Vessel[0];
	public static Vessel[] enemyvesselsonlevel = new Vessel[0];
	/// <summary>
	/// Unlike the two Vessel arrays, this starts with one null slot rather than none, and each
	/// scene built by Scene.Build starts again from a fresh copy of that one-slot array.
	/// </summary>
	public static GameObject[] enemyshipsonlevel = new GameObject[1];
	public static int playerNumberofShips;
	public static int enemyNumberofShips;
	public static int playersunk;
	public static int enemysunk;
	public static int playerinair;
	public static int enemyinair;
	public static int activePlayerSlot;
	public static int ActiveShip;
	public static int playerNavy;
	public static int turnNumber;
	public static bool PlayersTurn;
	public static bool ActionDone;
	public static int CurrentAction;
	public static bool HUDActive;
	public static bool updateactions;
	public static bool isNight;
	public static float gunsontargetmodifier;
	public static float globalcooldown;
	public static bool cooldownonce;
	public static bool dropbomb;
	/// <summary>
	/// Starts as an empty string rather than null, and goes back to empty whenever a new scene is
	/// built.
	/// </summary>
	public static string playermessage = string.Empty;
	public static GameObject currentProjectile;
	public static int currentProjectileType;

	// Modes
	public static bool missionMode;
	public static bool chainMode;
	public static bool trainingMode;
	public static bool startRender;
	public static bool rnChainComplete;
	public static bool kmChainComplete;

	// Camera
	public static bool followIJN;
	public static bool followIJNAutoRotate;
	public static int freeLookMode;
	public static float lastcamerazoom;
	/// <summary>
	/// This is static, and Scene.Fill only sets public instance fields, so the scene never assigns
	/// it; it stays null until game code sets it.
	/// </summary>
	public static ManualCameraZoom manualcamerazoom;

	// Environment
	public static float smokeAngle;
	public static float windX;
	public static float windY;
	public static float xclock;
	public static float yclock;

	// Options
	public static float currentvolume;
	public static float currentmusicvolume;
	public static float camerasensitivity;
	public static bool windOnShells;
	public static bool combatmusic;
	/// <summary>
	/// Scene.Fill keeps these 20 false values unless scene.txt has a
	/// GameDataManager.optionsSettings line, whose ;-separated list then replaces the whole array.
	/// </summary>
	public bool[] optionsSettings = new bool[20];
	public float gameVersion;

	/// <summary>
	/// These start as 24 null strings. Fill leaves a non-empty string array alone because its
	/// elements are not engine objects, so the names stay null unless scene.txt gives
	/// GameDataManager.ActionNames.
	/// </summary>
	public string[] ActionNames = new string[24];
	/// <summary>
	/// Fill leaves value fields such as these ints at 0 unless scene.txt gives a value.
	/// </summary>
	public int CurrentCost;
	public int tonnageTally;
	public int totalplayertonnagesunk;
	public int totalplayermerchanttonnagesunk;
	public int totalenemytonnagesunk;
	public int totalenemymerchanttonnagesunk;
}
