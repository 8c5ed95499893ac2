using UnityEngine;

public class ShipData : MonoBehaviour
{
	//used by the component
	public Vessel parentVessel;
	//data directly from listing file
	public string shipname;
	public int classID;
	public int instanceOfClass;
	public int rosterIndex;
	public int vesselListIndex;
	public int allVesselListIndex;
	public int instanceOfFlag;
	public Vector3 flagLocation;
	public Vector3 altFlagLocation;
	public Vector2[] fireLocations;
	public bool flagFlying;
	public PackedSprite flag;

	//data from export function
	//these come from the exported parameters
	public string shipclass;
	public string shipDesignation;
	public float shipXPRank;
	public float length;
	public float beam;
	public float speed;
	public int primaryAmmo;
	public int secondaryAmmo;
	public int torpedoAmmo;
	public bool isCarrier;
	public bool isAircraftCarrier;
	public bool isEscortCarrier;
	public bool isMerchant;
	public bool isSubmarine;
	public bool isEscort;
	public bool hasGuns;
	public bool hasSonar;
	public bool hasDepthCharges;
	public bool hasHedgeHog;
	public bool hasSquid;
	public Transform depthChargeMount;
	public float cameraDistance;
	public bool hasAAA;
	public Vector3 antiAircraftValues;

	//taken from the ship class file
	public string shipType; // "DD" or "CA", etc. Broad categories.

	//these are runtime parameters
	public float lastRangeGiven;
	public bool willRam;
	public Vessel collidedVessel;
	public bool disengage;
	public bool disengaged;
	public int turnsSinceLastZig;
	public int lastZig;
	public int isIlluminated;
	//From visuals.
	public float visualRange;

	// Two ships' handles meeting: each ship records the other, which blocks its way ahead.
	void OnTriggerEnter(Collider other)
	{
		if (other.name == "Select Handle" && other.transform.parent != transform)
			collidedVessel = other.transform.parent.GetComponent<Vessel>();
	}

	//check for whether the flag is flying or not
	void Start()
	{
		aswAttacker = -1;
		isIlluminated = 0;
		aswHunt = false;
		lastRangeGiven = -1.0f;
		willRam = false;
		disengage = false;
		disengaged = false;
		// Camera distance grows with hull length, e.g. a length of 120 gives 1.2 + 1 = 2.2.
		cameraDistance = (length / 100.0f) + 1.0f;
		if (flagFlying)
		{
			flag.SetColor(Environment.whiteLevel);
		}
		
		//set visual range
		visualRange = LevelLoadManager.visualRange;
		// Submarines see an eighth of the level range after both divisions, e.g. 8000 becomes
		// 1000.
		if (shipDesignation == "SS")
		{
			visualRange /= 4.0f;
			visualRange /= 2.0f;
		}
	}
	
	public void CreateFlag(PackedSprite flagSprite)
	{
		// A negative instanceOfFlag means no flag, so flagFlying stays false and Start never tints
		// one.
		if (instanceOfFlag >= 0)
		{
			// The flag comes from the pool and is parented to the mesh holder so it follows the
			// hull; it is turned 180 degrees to face the right way.
			flag = ObjectPoolManager.CreatePooled(flagSprite.gameObject, transform.position, Quaternion.identity).GetComponent<PackedSprite>();
			flag.transform.parent = parentVessel.meshHolder;
			flag.transform.localPosition = flagLocation;
			flag.transform.localRotation = Quaternion.Euler(0, 180.0f, 0);
			flag.gameObject.SetActive(true);
			flagFlying = true;
		}
		else
		{
			flagFlying = false;
		}
	}

	//ASW Parameters, value is the IFF controlling the parent vessel
	//Attacker will store the ship that attacked it so that other ships
	//in its TF know it's ok to join in on the fun.
	//If attacker == -1 it has not been attacked.

	public bool aswHunt;
	public int aswAttacker;
	public bool scuttled;
}
