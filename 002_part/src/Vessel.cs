/*
 * Drives one ship in a turn-based naval battle. Start builds its speed triple, action flags,
 * ammunition, carried-over damage and per-ship wake materials from mission, chain or campaign
 * data, and the other methods read those materials, so Start must run first. FixedUpdate rocks the
 * hull and pushes each buoyancy compartment up against a water plane at height 1000, weighted by
 * flooding. It also watches the deck markers to start sinking or capsizing, and puts the rigidbody
 * to sleep when its timer runs out. Update carries out a move while moveAhead is set: it derives
 * the turn's speed on the first frame, then translates and turns the ship until aheadtimer reaches
 * the move duration. It then decrements combatai.shipsMoving, and the ship that brings it to zero
 * outside a depth change sets GameDataManager.ActionDone and the turn flags, while submarines also
 * step between depthTiers with physics asleep.
 */
using UnityEngine;

public class Vessel : MonoBehaviour
{
	public UIFunctions uifunctions;

	public int shipID;

	public int[] equipmentlist = new int[40];

	public DamageSystem damagesystem;

	public bool hasGuns;

	public GunSource gunSource;

	public bool hasSecondaryGuns;

	public GunSource secondaryGunSource;

	public bool hasTorpedoes;

	public TorpedoSource torpedoSource;

	public bool isSubmarine;

	public SubmarineFunctions submarineFunctions;

	public bool hasAirWings;

	public AirwingSource airwingsource;

	public ShipData shipData;

	/// <summary>
	/// Selects the telegraph and RudderAngle path in Update; when false, the AI path reads navdata
	/// instead.
	/// </summary>
	public bool playercontrolled;

	/// <summary>
	/// x is the rated speed from shipData, y is x / 10 (full speed for one move) and z is the
	/// current per-move speed. A rated 30 gives y 3 and a starting z of 2.25.
	/// </summary>
	public Vector3 shipSpeed;

	/// <summary>
	/// For AI ships, x is the rudder input that Update divides by currentTurnModifier. y scales
	/// shipSpeed.z on frames after the first of a move whenever it differs from 1.
	/// </summary>
	public Vector3 navdata;

	/// <summary>
	/// Reference surface height for buoyancy. Start sets it to 1000, the same height the deck
	/// markers and the sink checks are measured against.
	/// </summary>
	public float waterLevel;

	/// <summary>
	/// Scales the summed compartment flooding into a rise of the buoyancy reference plane; Start
	/// sets 0.08.
	/// </summary>
	public float damageBouyancy;

	public Vector2 sinkingparameters;

	/// <summary>
	/// Depth below the reference plane at which a compartment counts as fully submerged in the
	/// force calculation.
	/// </summary>
	private float floatHeight = 1f;

	private float bounceDamp = 0.05f;

	/// <summary>
	/// Derived in Start from length and beam; smaller values give a larger idle roll in
	/// FixedUpdate.
	/// </summary>
	public float compartmentvolume;

	public Vector3 centerOfMassOffset;

	public bool gunsaimed;

	public float gunmodifier;

	public Compartment[] bouyancyCompartments;

	public bool isCapsizing;

	public bool isSinking;

	public float sinkModifier;

	public bool moveAhead;

	public float aheadModifier;

	public float rudderModifier;

	public bool detected;

	public bool submerged;

	public bool surfacing;

	public bool diving;

	/// <summary>
	/// Action availability by index, filled in Start: 0 and 1 with hasGuns, 4 for guns at night, 2
	/// and 3 with secondary guns, 5 with torpedoes, 10 with depth charges, 11 and 12 for escort
	/// launchers, 15 with air wings, and 23 for every ship.
	/// </summary>
	public bool[] capableactions = new bool[24];

	public float newXLocation;

	public float lookDistance;

	public float vesselTotalDamage;

	public float vesselTotalFlooding;

	public float vesselPropulsionDamage;

	public float vesselTotalSuperstructureDamage;

	public bool tracersFiring;

	public ParticleEmitter tracerEmitter;

	public Transform tracertarget;

	public int turnNumber;

	public int whichNavy;

	public bool lastShotHit;

	public int lastActionTaken;

	public bool isSleeping;

	/// <summary>
	/// Seconds of physics left before FixedUpdate puts the ship to sleep; WakeVessel sets it.
	/// </summary>
	public float sleepTimer;

	public bool doonce;

	public Rigidbody vesselRigidbody;

	public float capsizevalue;

	public int atomichits;

	public GameObject ijnDepthCharge;

	public float bouyancymodifier;

	public bool maglasthit;

	public bool closinggunrange;

	public int takenaction;

	public int torpsfired;

	/// <summary>
	/// Seconds elapsed in the current move. A value of zero marks the first frame, where the speed
	/// is recomputed.
	/// </summary>
	public float aheadtimer;

	public Transform meshHolder;

	public bool sinknotice;

	public bool flightdecknotice;

	public GameObject wakeObject;

	public SkinnedMeshRenderer wakeRenderer;

	public MeshRenderer[] wakePlanesRenderer;

	public Material[] wakeplaneMaterials;

	public Bend[] wakeBends;

	public Transform[] wakebones;

	public ParticleSystem bowwave;

	public bool wakeMoving;

	public int wakedirection;

	public float wakeSpeed;

	public bool hasProps;

	public GameObject propsCav;

	public ParticleSystem cavBubbles;

	public Transform[] props;

	public AudioSource engineSound;

	public Vector3 propParameters;

	public Vector4 lastSliderValues;

	public float CurrentElevation;

	public float CurrentHeading;

	public float CurrentAircraftElevation;

	public float CurrentAircraftHeading;

	public float RudderAngle;

	/// <summary>
	/// Engine order for player ships. Update maps it to (value - 1) / 4 of full speed, so 4 gives
	/// 0.75, 1 gives 0 and 0 gives -0.25. Start sets 4.
	/// </summary>
	public int Telegraphvalue;

	public int lastPlayerSlotAttacked;

	public bool forcedmove;

	public int vesselNumberofMoves;

	/// <summary>
	/// x/z position history written by SaveShipPosition at indices up to 39, so it needs at least
	/// 40 entries.
	/// </summary>
	public Vector2[] vesselPositionHistory;

	public bool inConvoy;

	public Vessel[] convoy;

	public float wakeRotationMod;

	/// <summary>
	/// Deck-edge markers named BF, BA, BP or BS, checked against the waterline in each physics
	/// step.
	/// </summary>
	public Transform[] bMarkers;

	/// <summary>
	/// Count of position snapshots taken inside a move while movement is compressed or the ship is
	/// smoking.
	/// </summary>
	public int numberOfMoves;

	public Vessel lastTarget;

	public int lastTargetVesselIndex;

	public int lastTargetVesselTrackedPreviousTurnIndex;

	public int turnsOnTarget;

	/// <summary>
	/// Sign of this move's speed change against the previous shipSpeed.z: 1 faster, -1 slower, 0
	/// unchanged.
	/// </summary>
	public int speedDirection;

	public float bowwaveHeight;

	/// <summary>
	/// Target wake opacity for the current move, (0.1 + bowwaveHeight) * 10. It is 1 at full speed
	/// and falls as speed drops.
	/// </summary>
	public float wakeMultiplier;

	public int bowwavedirection;

	public Transform[] tracerpos;

	public bool damageTakenThisCombat;

	public Vector2 shotHistoryData;

	/// <summary>
	/// Set from shipData.shipDesignation by CalculateTurnModifier. Update divides rudder input by
	/// currentTurnModifier, so a larger divisor turns more slowly.
	/// </summary>
	public float turnModifier;

	public float currentTurnModifier;

    public void Start()
    {
        // Renderer.material returns a per-renderer instance, so later opacity changes affect only
        // this ship's wake. Update, FixedUpdate and FadeWake all read these two entries.
        wakeplaneMaterials = new Material[2];
        wakeplaneMaterials[0] = wakePlanesRenderer[0].material;
        wakeplaneMaterials[1] = wakePlanesRenderer[1].material;
        shotHistoryData = Vector2.zero;
        lastTargetVesselIndex = -1;
        lastTargetVesselTrackedPreviousTurnIndex = -1;
        wakePlanesRenderer[0].material.SetColor("_Color", Environment.whiteLevel);
        wakePlanesRenderer[1].material.SetColor("_Color", Environment.whiteLevel);
        bowwave.startColor = Environment.whiteLevel;
        for (int i = 0; i < damagesystem.funnelSmokeParticles.Length; i++)
        {
            damagesystem.funnelSmokeParticles[i].startColor = Environment.whiteLevel;
            damagesystem.funnelSmokeParticles[i].Play();
        }
        // Preview branch: sets three-quarter speed and places the bow wave, then skips all battle
        // setup. For a rated 30 this gives x 30, y 3, z 2.25 and bowwaveHeight (-1 + 2.25 / 3) *
        // 0.1 = -0.025, so wake opacity is 0.75.
        if (GameDataManager.startRender)
        {
            shipSpeed.x = shipData.speed;
            shipSpeed.y = shipSpeed.x / 10f;
            shipSpeed.z = shipSpeed.y * 0.75f;
            bowwaveHeight = (-1f + shipSpeed.z / (shipSpeed.x / 10f)) * 0.1f;
            if (bowwaveHeight > 0f)
            {
                bowwaveHeight = 0f;
            }
            wakeplaneMaterials[0].SetFloat("_Opacity", (0.1f + bowwaveHeight) * 10f);
            wakeplaneMaterials[1].SetFloat("_Opacity", (0.1f + bowwaveHeight) * 10f);
            bowwave.transform.localPosition = new Vector3(0f, bowwaveHeight, bowwave.transform.localPosition.z);
        }
        else
        {
            // The same -0.025 that the three-quarter-speed case produces, giving a wake opacity of
            // 0.75.
            bowwaveHeight = -0.025f;
            if (bowwaveHeight > 0f)
            {
                bowwaveHeight = 0f;
            }
            wakeplaneMaterials[0].SetFloat("_Opacity", (0.1f + bowwaveHeight) * 10f);
            wakeplaneMaterials[1].SetFloat("_Opacity", (0.1f + bowwaveHeight) * 10f);
            bowwave.transform.localPosition = new Vector3(0f, bowwaveHeight, bowwave.transform.localPosition.z);
            Telegraphvalue = 4;
            // Surface ships are lifted to y 1000 to match waterLevel; submarines are placed at a
            // depth tier further down.
            waterLevel = 1000f;
            turnsOnTarget = 0;
            centerOfMassOffset = new Vector3(0f, -0.01f, 0f);
            forcedmove = false;
            // Wake bend scales with hull length: a length of 100 gives 0.27 + 0.6875 = 0.9575.
            wakeRotationMod = 0.0027f * shipData.length + 0.6875f;
            if (!isSubmarine)
            {
                base.transform.position = new Vector3(base.transform.position.x, 1000f, base.transform.position.z);
            }
            uifunctions = GameObject.FindWithTag("UIFunctionsObject").GetComponent<UIFunctions>();
            // Enemy surface ships start at the AI's shared globalSpeed; every other ship starts at
            // three quarters of full speed.
            if (whichNavy != GameDataManager.playerNavy)
            {
                if (!isSubmarine)
                {
                    shipSpeed.x = shipData.speed;
                    shipSpeed.y = shipSpeed.x / 10f;
                    shipSpeed.z = uifunctions.combatai.globalSpeed / 10f;
                }
                else
                {
                    shipSpeed.x = shipData.speed;
                    shipSpeed.y = shipSpeed.x / 10f;
                    shipSpeed.z = shipSpeed.y * 0.75f;
                }
            }
            else
            {
                shipSpeed.x = shipData.speed;
                shipSpeed.y = shipSpeed.x / 10f;
                shipSpeed.z = shipSpeed.y * 0.75f;
            }
            // XP rank is recomputed in chain mode and in campaign mode. In mission mode the value
            // already in shipData stays.
            if (GameDataManager.chainMode)
            {
                shipData.shipXPRank = uifunctions.GetShipXPBonus(shipData.rosterIndex, uifunctions.dynamiccampaign.playerXP[shipData.rosterIndex]);
            }
            else if (!GameDataManager.missionMode)
            {
                shipData.shipXPRank = uifunctions.GetShipXPBonus(shipData.rosterIndex, uifunctions.dynamiccampaign.playerXP[shipData.rosterIndex]);
            }
            shipData.collidedVessel = null;
            // Length 100 and beam 15 give 100 * 15 / 15 + 300 = 400, so FixedUpdate rolls with an
            // amplitude of 200 / 400 + 0.4 = 0.9.
            compartmentvolume = shipData.length * shipData.beam / 15f + 300f;
            if (hasGuns)
            {
                capableactions[0] = true;
                capableactions[1] = true;
                capableactions[4] = false;
                // At night, gun action 4 needs either a calibre under 9 or secondary guns.
                if (GameDataManager.isNight)
                {
                    if (gunSource.gunCalibre < 9f)
                    {
                        capableactions[4] = true;
                    }
                    else if (hasSecondaryGuns)
                    {
                        capableactions[4] = true;
                    }
                }
            }
            if (hasSecondaryGuns)
            {
                capableactions[2] = true;
                capableactions[3] = true;
            }
            if (hasTorpedoes)
            {
                capableactions[5] = true;
            }
            if (hasAirWings)
            {
                capableactions[15] = true;
                airwingsource.HideAirwing();
            }
            if (shipData.hasDepthCharges)
            {
                capableactions[10] = true;
            }
            capableactions[23] = true;
            flightdecknotice = false;
            CurrentAircraftElevation = 0.5f;
            CurrentAircraftHeading = 0.5f;
            lastActionTaken = 0;
            // The default first action is 0. Ships without guns start on 23, and Type XXI boats
            // start on 5.
            if (!hasGuns)
            {
                lastActionTaken = 23;
            }
            else if (shipData.shipclass == "Type XXI")
            {
                lastActionTaken = 5;
            }
            sinknotice = false;
            aheadtimer = 0f;
            torpsfired = 0;
            GetComponent<AudioSource>().volume = GameDataManager.currentvolume;
            bouyancymodifier = UnityEngine.Random.value * 0.08f;
            closinggunrange = false;
            gunsaimed = false;
            atomichits = 0;
            detected = true;
            AdjustProps(shipData.speed / 10f);
            sinkModifier = 0f;
            capsizevalue = 0f;
            int childCount = base.transform.childCount;
            // Reactivates every direct child object of the ship.
            foreach (Transform child in base.transform)
            {
                child.gameObject.SetActive(true);
            }
            isCapsizing = false;
            capsizevalue = 0f;
            isSinking = false;
            vesselTotalDamage = 0f;
            vesselTotalFlooding = 0f;
            vesselPropulsionDamage = 0f;
            vesselTotalSuperstructureDamage = 0f;
            damageBouyancy = 0.08f;
            turnNumber = 0;
            lastShotHit = false;
            navdata = new Vector3(0f, 0f, 0f);
            RudderAngle = 0f;
            moveAhead = false;
            // Each compartment is reset to clear flags and zero flooding. Compartments named 11,
            // 12, 51 and 52 get a damage cap of 0.09; 21, 22, 41 and 42 get 0.315; 31 and 32 get
            // 0.9. Any other name keeps its existing cap.
            for (int i = 0; i < bouyancyCompartments.Length; i++)
            {
                Compartment compartment = bouyancyCompartments[i];
                compartment.lowestYValue = compartment.compartmentHeight;
                compartment.isSinking = false;
                compartment.isCapsizing = false;
                compartment.isBurning = false;
                compartment.floodingAmount = 0f;
                if (compartment.name == "11" || compartment.name == "12" || compartment.name == "51" || compartment.name == "52")
                {
                    compartment.compartmentMaximumDamage = 0.09f;
                }
                else if (compartment.name == "21" || compartment.name == "22" || compartment.name == "41" || compartment.name == "42")
                {
                    compartment.compartmentMaximumDamage = 0.315f;
                }
                else if (compartment.name == "31" || compartment.name == "32")
                {
                    compartment.compartmentMaximumDamage = 0.9f;
                }
            }
            cavBubbles.startColor = Environment.whiteLevel;
            cavBubbles.Play();
            damagesystem.SetMeshes(0);
            // Submarines begin submerged and undetected at tier 1, with a random yaw of up to 30
            // degrees either way. Their wake is hidden, the bow wave is stopped and the periscope
            // wave runs.
            if (shipData.isSubmarine)
            {
                submerged = true;
                detected = false;
                submarineFunctions.currentDepth = 1;
                base.transform.position = new Vector3(base.transform.position.x, submarineFunctions.depthTiers[submarineFunctions.currentDepth], base.transform.position.z);
                base.transform.Rotate(new Vector3(0f, UnityEngine.Random.Range(-30f, 30f), 0f));
                wakeObject.SetActive(false);
                wakeplaneMaterials[0].SetFloat("_Opacity", 0f);
                wakeplaneMaterials[1].SetFloat("_Opacity", 0f);
                damagesystem.RemoveCrew();
                bowwave.Stop();
                submarineFunctions.periWave.Play();
                submarineFunctions.periscope.transform.localPosition = new Vector3(submarineFunctions.periscope.transform.localPosition.x, submarineFunctions.periscopeHeight, submarineFunctions.periscope.transform.localPosition.z);
            }
            if (shipData.shipDesignation == "HK")
            {
                detected = false;
            }
            for (int i = 0; i < damagesystem.funnelSmokeParticles.Length; i++)
            {
                damagesystem.funnelSmokeParticles[i].transform.rotation = Quaternion.Slerp(Quaternion.identity, Quaternion.Euler(0f, GameDataManager.smokeAngle - 90f, 0f), 1f);
            }
            if (GameDataManager.startRender)
            {
                return;
            }
            // Merchant deck markers are placed at a local height of 0.04.
            if (shipData.isMerchant)
            {
                Transform[] array = bMarkers;
                foreach (Transform transform in array)
                {
                    transform.localPosition = new Vector3(transform.localPosition.x, 0.04f, transform.localPosition.z);
                }
            }
            // Mission and chain ammunition comes from shipData. Non-merchant campaign ships load
            // per-roster values from the campaign arrays further down.
            if (GameDataManager.missionMode || GameDataManager.chainMode)
            {
                if (hasGuns)
                {
                    gunSource.ammoShells = shipData.primaryAmmo;
                    if (hasSecondaryGuns)
                    {
                        secondaryGunSource.ammoShells = shipData.secondaryAmmo;
                    }
                }
                if (hasTorpedoes)
                {
                    torpedoSource.currentTorpsOnBoard = shipData.torpedoAmmo;
                    torpedoSource.InitialLoadTubes();
                }
            }
            shipData.antiAircraftValues.z = shipData.antiAircraftValues.x + shipData.antiAircraftValues.z / 10f * shipData.shipXPRank;
            // Damage flags start as 28 zeros; a value of -10 in an entry marks that system as
            // destroyed.
            damagesystem.damageArrayValues = new int[28];
            if (!GameDataManager.missionMode && !GameDataManager.chainMode && !shipData.isMerchant)
            {
                string side = "player";
                if (whichNavy != GameDataManager.playerNavy)
                {
                    side = "enemy";
                }
                if (side == "player")
                {
                    if (hasGuns)
                    {
                        gunSource.ammoShells = uifunctions.dynamiccampaign.playerPrimaryAmmo[shipData.rosterIndex];
                    }
                    if (hasSecondaryGuns)
                    {
                        secondaryGunSource.ammoShells = uifunctions.dynamiccampaign.playerSecondaryAmmo[shipData.rosterIndex];
                    }
                    if (hasTorpedoes)
                    {
                        torpedoSource.currentTorpsOnBoard = uifunctions.dynamiccampaign.playerTorpedoAmmo[shipData.rosterIndex];
                        torpedoSource.InitialLoadTubes();
                    }
                }
                else
                {
                    if (hasGuns)
                    {
                        gunSource.ammoShells = uifunctions.dynamiccampaign.enemyPrimaryAmmo[shipData.rosterIndex];
                    }
                    if (hasSecondaryGuns)
                    {
                        secondaryGunSource.ammoShells = uifunctions.dynamiccampaign.enemySecondaryAmmo[shipData.rosterIndex];
                    }
                    if (hasTorpedoes)
                    {
                        torpedoSource.currentTorpsOnBoard = uifunctions.dynamiccampaign.enemyTorpedoAmmo[shipData.rosterIndex];
                        torpedoSource.InitialLoadTubes();
                    }
                }
                // The roster damage array holds percentages: entries 0 to 9 per compartment, 27
                // for superstructure and 29 for the total. Entries 10 to 28 that equal -10 mark
                // destroyed systems, so the array needs at least 30 entries.
                int[] rosterShipDamage = uifunctions.database.GetRosterShipDamage(shipData.rosterIndex, side);
                for (int j = 0; j < 10; j++)
                {
                    bouyancyCompartments[j].compartmentCurrentDamage = rosterShipDamage[j] / 100f;
                }
                vesselTotalDamage = rosterShipDamage[29] / 100f;
                // A damaged surface ship gets 20 seconds of awake physics at the start.
                if (vesselTotalDamage > 0f)
                {
                    if (!isSubmarine)
                    {
                        WakeVessel(20f);
                    }
                }
                // Entries 12 to 19 map to guns 0 to 7. A gun is destroyed only when damageArray at
                // that entry is true.
                for (int k = 10; k < 27; k++)
                {
                    if (rosterShipDamage[k] == -10)
                    {
                        damagesystem.damageArrayValues[k] = -10;
                        if (k > 11 && k < 20 && damagesystem.damageArray[k])
                        {
                            damagesystem.DestroyGun(k - 12);
                        }
                    }
                }
                vesselTotalSuperstructureDamage = rosterShipDamage[27] / 100f;
                // Example: base 10, rank 2 and superstructure damage 0.25 give (10 + 1 * 2) * 0.75
                // = 9. Negative results are clamped to 0.
                shipData.antiAircraftValues.z = (shipData.antiAircraftValues.x + shipData.antiAircraftValues.x / 10f * shipData.shipXPRank) * (1f - vesselTotalSuperstructureDamage);
                if (shipData.antiAircraftValues.z < 0f)
                {
                    shipData.antiAircraftValues.z = 0f;
                }
                // Sensor entries 10, 24 and 25 each destroy one sensor and set two damage flags: 3
                // and 6, 4 and 7, or 5 and 8.
                if (rosterShipDamage[10] == -10)
                {
                    damagesystem.DestroySensor(0);
                    damagesystem.damageArrayValues[3] = -10;
                    damagesystem.damageArrayValues[6] = -10;
                }
                if (rosterShipDamage[24] == -10)
                {
                    damagesystem.DestroySensor(1);
                    damagesystem.damageArrayValues[4] = -10;
                    damagesystem.damageArrayValues[7] = -10;
                }
                if (rosterShipDamage[25] == -10)
                {
                    damagesystem.DestroySensor(2);
                    damagesystem.damageArrayValues[5] = -10;
                    damagesystem.damageArrayValues[8] = -10;
                }
                if (rosterShipDamage[28] == -10)
                {
                    damagesystem.damageArrayValues[9] = -10;
                }
            }
            else
            {
                damagesystem.damageArrayValues = new int[28];
            }
            // Scripted start for one mission and class. The ship arrives with compartment 5 half
            // damaged, a fixed speed triple of 8, 0.8 and 0.8, and several systems already
            // destroyed.
            if (GameDataManager.missionMode && uifunctions.missionmanager.missionrosterobjects[uifunctions.missionmanager.currentMission].missionID == 10 && shipData.classID == 10)
            {
                bouyancyCompartments[5].compartmentCurrentDamage = 0.5f;
                vesselTotalDamage = 1f;
                vesselTotalFlooding = 0.5f;
                WakeVessel(20f);
                shipSpeed = new Vector3(8f, 0.8f, 0.8f);
                damagesystem.damageArrayValues[12] = -10;
                damagesystem.damageArrayValues[14] = -10;
                damagesystem.damageArrayValues[15] = -10;
                damagesystem.damageArrayValues[22] = -10;
                damagesystem.damageArrayValues[23] = -10;
                damagesystem.damageArrayValues[0] = 5;
            }
            CalculateTurnModifier();
            // equipmentTurn is a negative campaign turn used to gate equipment. Chain mode counts as
            // -500, and so does mission 0. Other missions use their equivalent turn negated.
            // Campaigns use the repair-time value. Lower values unlock more.
            int equipmentTurn = (GameDataManager.chainMode ? (-500) : ((!GameDataManager.missionMode) ? (uifunctions.dynamiccampaign.playerShipRepairTime[shipData.rosterIndex]) : ((uifunctions.missionmanager.currentMission == 0) ? (-500) : (-uifunctions.missionmanager.missionrosterobjects[uifunctions.missionmanager.currentMission].equivalentTurn))));
            if (shipData.isCarrier)
            {
                // Chain missions before number 29 force equipmentTurn to 0, which is above -321
                // and so removes dive bombers.
                if (GameDataManager.chainMode && MissionManager.chainPlaying < 29)
                {
                    equipmentTurn = 0;
                }
                if (shipData.shipDesignation != "CVE")
                {
                    // Fleet carriers get dive bombers only when equipmentTurn is below -321. That
                    // reuses the slot-2 wing objects in slot 1.
                    if (equipmentTurn < -321)
                    {
                        airwingsource.hasDiveBombers = true;
                        airwingsource.airWingObjects[1] = airwingsource.airWingObjects[2];
                        airwingsource.airWingShadows[1] = airwingsource.airWingShadows[2];
                        airwingsource.airWingLaunchObjects[1] = airwingsource.airWingLaunchObjects[2];
                        // Loadout 4 of wing 1 is turned off whenever dive bombers take that slot.
                        airwingsource.wing1Loadouts[4] = false;
                    }
                    else
                    {
                        airwingsource.hasDiveBombers = false;
                    }
                }
            }
            if (shipData.shipclass == "Type XXI")
            {
                capableactions[0] = false;
                capableactions[1] = false;
                capableactions[4] = false;
            }
            if (shipData.isEscort)
            {
                // Only navy 0 escorts receive launchers here. DD and DC get the hedgehog at index
                // 11, and class 28 swaps it for the squid at 12.
                if (whichNavy == 0)
                {
                    if (shipData.shipDesignation == "DD")
                    {
                        capableactions[11] = true;
                        shipData.hasHedgeHog = true;
                    }
                    else if (shipData.shipDesignation == "DC")
                    {
                        capableactions[11] = true;
                        shipData.hasHedgeHog = true;
                    }
                    if (shipData.classID == 28)
                    {
                        capableactions[11] = false;
                        shipData.hasHedgeHog = false;
                        capableactions[12] = true;
                        shipData.hasSquid = true;
                    }
                }
                // Hedgehog needs equipmentTurn at or below -303 outside training. Squid needs -353
                // or lower.
                if (capableactions[11] && !GameDataManager.trainingMode && equipmentTurn > -303)
                {
                    capableactions[11] = false;
                    shipData.hasHedgeHog = false;
                }
                // Squid gating has no training exemption.
                if (capableactions[12] && equipmentTurn > -353)
                {
                    capableactions[12] = false;
                    shipData.hasSquid = false;
                }
            }
            // Navy 0 merchants pick flag animation 1 with a 10% chance while equipmentTurn is
            // above -217, and a 50% chance from -217 down; otherwise they play animation 0.
            if (shipData.isMerchant && whichNavy == 0)
            {
                float value = UnityEngine.Random.value;
                if (equipmentTurn > -217)
                {
                    if (value < 0.1f)
                    {
                        shipData.flag.PlayAnim(1);
                    }
                    else
                    {
                        shipData.flag.PlayAnim(0);
                    }
                }
                else if (value < 0.5f)
                {
                    shipData.flag.PlayAnim(1);
                }
                else
                {
                    shipData.flag.PlayAnim(0);
                }
            }
        }
    }

	/// <summary>
	/// Maps the designation to a turn divisor. BB, BC and CV get 6; CVE, CA, CL, HK and MS get 4.5;
	/// DD, TB, DC, SS and any other value get 3. A rudder of 30 gives 5 on a divisor of 6 and 10 on
	/// a divisor of 3.
	/// </summary>
	private void CalculateTurnModifier()
	{
		switch (shipData.shipDesignation)
		{
		case "BB":
			turnModifier = 6f;
			break;
		case "BC":
			turnModifier = 6f;
			break;
		case "CV":
			turnModifier = 6f;
			break;
		case "CVE":
			turnModifier = 4.5f;
			break;
		case "CA":
			turnModifier = 4.5f;
			break;
		case "CL":
			turnModifier = 4.5f;
			break;
		case "HK":
			turnModifier = 4.5f;
			break;
		case "DD":
			turnModifier = 3f;
			break;
		case "TB":
			turnModifier = 3f;
			break;
		case "DC":
			turnModifier = 3f;
			break;
		case "SS":
			turnModifier = 3f;
			break;
		case "MS":
			turnModifier = 4.5f;
			break;
		default:
			turnModifier = 3f;
			break;
		}
	}

	/// <summary>
	/// Takes a per-move speed and multiplies it back by 10 to drive the cavitation bubbles. An
	/// input of 2.25 becomes 22.5, giving a bubble speed of -0.15 and an emission rate of 22.5 /
	/// 5.2, about 4.33.
	/// </summary>
	public void AdjustProps(float speed)
	{
		speed *= 10f;
		propParameters = new Vector3(speed / 7.5f, speed / 150f, speed / 5.2f);
		cavBubbles.startSpeed = -propParameters.y;
		cavBubbles.emissionRate = propParameters.z;
		// Engine volume follows shipSpeed.z against full speed, not the argument. With a master
		// volume of 1 and z 2.25 of y 3, it is 0.75, halved to 0.375, and halved again to 0.1875
		// when submerged.
		float volume = GameDataManager.currentvolume * (shipSpeed.z / (shipSpeed.x / 10f));
		if (volume > 0f)
		{
			engineSound.volume = volume / 2f;
			if (submerged)
			{
				engineSound.volume /= 2f;
			}
			if (!engineSound.isPlaying)
			{
				engineSound.Play();
			}
		}
		else
		{
			// A speed ratio of zero or below, including astern, stops the engine sound.
			engineSound.Stop();
		}
	}

	private void FixedUpdate()
	{
		if (!isSinking && !isCapsizing)
		{
			// Idle roll follows the shared clocks, and a Slerp factor of 1 sets the rotation
			// outright. With compartmentvolume 400 the roll is 0.9 * xclock and the pitch is 0.9 *
			// yclock / 15 degrees.
			float rollAmplitude = 200f / compartmentvolume * 1f + 0.4f;
			float xclock = GameDataManager.xclock;
			meshHolder.transform.localRotation = Quaternion.Slerp(meshHolder.transform.localRotation, Quaternion.Euler(rollAmplitude * GameDataManager.yclock / 15f, 0f, rollAmplitude * xclock / 1f), 1f);
		}
		if (wakeMoving)
		{
			FadeWake();
		}
		if (tracersFiring && !submerged)
		{
			Tracers();
		}
		// The bow wave plays only while full speed is positive and the ship is on the surface.
		if (bowwave.isPlaying && shipSpeed.y <= 0f)
		{
			bowwave.Stop();
		}
		else if (!bowwave.isPlaying && shipSpeed.y > 0f && !submerged)
		{
			bowwave.Play();
		}
		// Physics sleeps once the timer has run out, unless the ship is sinking or capsizing.
		if (sleepTimer > 0f)
		{
			sleepTimer -= Time.deltaTime;
		}
		else if (!isSinking && !isCapsizing)
		{
			SleepVessel();
		}
		// A damaged submarine that is on the surface is woken once, and doonce blocks repeats.
		if (shipData.isSubmarine && isSleeping && vesselTotalDamage > 0f && !submerged && !doonce)
		{
			WakeVessel(20f);
			doonce = true;
		}
		sleepTimer++;
		if (damagesystem.isBurning && !isSubmarine)
		{
			damagesystem.CheckFireHeight();
		}
		if (damagesystem.isSmoking)
		{
			damagesystem.CheckSmokeScreenHeight();
		}
		Vector3 position = base.transform.position;
		if (isSinking)
		{
			// Six units under the waterline a sinking ship is deactivated, which also stops its
			// Update and FixedUpdate calls.
			if (position.y < 994f)
			{
				damagesystem.screechSound.Stop();
				base.gameObject.SetActive(false);
			}
			// The wake of a sinking ship loses opacity at 0.03 per second and far fade distance at
			// 1 per second, and is hidden once that distance reaches 0.
			if (wakeObject.activeSelf)
			{
				float wakeFade = wakeplaneMaterials[0].GetFloat("_Opacity");
				if (wakeFade > 0f)
				{
					wakeFade -= 0.03f * Time.deltaTime;
					wakeplaneMaterials[0].SetFloat("_Opacity", wakeFade);
					wakeplaneMaterials[1].SetFloat("_Opacity", wakeFade);
				}
				wakeFade = wakeplaneMaterials[0].GetFloat("_FadeOutDistFar");
				if (wakeFade > 0f)
				{
					wakeFade -= Time.deltaTime;
					wakeplaneMaterials[0].SetFloat("_FadeOutDistFar", wakeFade);
					wakeplaneMaterials[1].SetFloat("_FadeOutDistFar", wakeFade);
				}
				else
				{
					wakeObject.SetActive(false);
				}
			}
		}
		// Buoyancy runs only while the ship is awake. vesselTotalFlooding is rebuilt from
		// compartment damage each step, while the summed floodingAmount drives the rise of the
		// water plane.
		if (!isSleeping)
		{
			vesselTotalFlooding = 0f;
			float flooding = 0f;
			float totalFlooding = 0f;
			for (int i = 0; i < bouyancyCompartments.Length; i++)
			{
				Compartment compartment = bouyancyCompartments[i];
				float floodingAmount = compartment.floodingAmount;
				totalFlooding += floodingAmount;
				vesselTotalFlooding += compartment.compartmentCurrentDamage;
				if (isCapsizing)
				{
					compartment.isCapsizing = true;
				}
			}
			float floodedWaterLevel = 0f;
			// A total below 1 is squared: 0.5 becomes 0.25, and times damageBouyancy 0.08 that is
			// 0.02, so the reference plane becomes 1000.02.
			if (totalFlooding < 1f)
			{
				totalFlooding *= totalFlooding;
			}
			floodedWaterLevel = totalFlooding * damageBouyancy;
			// The second condition holds only when floodedWaterLevel is positive. Otherwise
			// buoyancy uses the plain water level.
			if (totalFlooding > 0f && waterLevel < waterLevel + floodedWaterLevel)
			{
				floodedWaterLevel += waterLevel;
			}
			else
			{
				floodedWaterLevel = waterLevel;
			}
			if (shipSpeed.y < 0f)
			{
				shipSpeed.y = 0f;
			}
			// Each compartment gets an upward share of gravity set by its depth. At y 1000.5 with
			// the plane at 1000 and 10 compartments, that is (1 - 0.5) / 10 = 0.05 of gravity,
			// less a vertical velocity damping. Its vertical part is then scaled by 1 -
			// floodingAmount, so a fully flooded compartment adds no lift.
			for (int j = 0; j < bouyancyCompartments.Length; j++)
			{
				Vector3 compartmentPosition = bouyancyCompartments[j].transform.position;
				float submersion = (1f - (compartmentPosition.y - floodedWaterLevel) / floatHeight) / bouyancyCompartments.Length;
				if (submersion > 0f)
				{
					Vector3 force = -Physics.gravity * (submersion - GetComponent<Rigidbody>().velocity.y * (bounceDamp / bouyancyCompartments.Length * Time.deltaTime));
					Compartment compartment = bouyancyCompartments[j];
					flooding = compartment.floodingAmount;
					force.y *= 1f - flooding;
					GetComponent<Rigidbody>().AddForceAtPosition(force, compartmentPosition);
				}
			}
			if (!isCapsizing && !isSinking && !submerged)
			{
				Transform[] array = bMarkers;
				foreach (Transform transform in array)
				{
					// These markers sit at the deck edge, above the waterline height of 1000. If any dips below
					// 999.98 the ship sinks. Bow and stern markers (BF, BA) capsize with a 20%
					// chance; side markers (BP, BS) with 40%. The roll happens every step while a
					// marker stays under water.
					if (transform.transform.position.y < 999.98f)
					{
						switch (transform.name)
						{
						case "BF":
							bouyancyCompartments[0].SinkShip(bouyancyCompartments[0].activeVessel, hasSplash: false);
							if (UnityEngine.Random.value < 0.2f)
							{
								isCapsizing = true;
							}
							break;
						case "BA":
							bouyancyCompartments[0].SinkShip(bouyancyCompartments[0].activeVessel, hasSplash: false);
							if (UnityEngine.Random.value < 0.2f)
							{
								isCapsizing = true;
							}
							break;
						case "BP":
							bouyancyCompartments[0].SinkShip(bouyancyCompartments[0].activeVessel, hasSplash: false);
							if (UnityEngine.Random.value < 0.4f)
							{
								isCapsizing = true;
							}
							break;
						case "BS":
							bouyancyCompartments[0].SinkShip(bouyancyCompartments[0].activeVessel, hasSplash: false);
							if (UnityEngine.Random.value < 0.4f)
							{
								isCapsizing = true;
							}
							break;
						}
					}
				}
			}
			// Capsizing raises the centre of mass by 0.001 per second, up to 0.4 above
			// centerOfMassOffset. Otherwise the centre of mass is pinned to the offset on every
			// awake step.
			if (isCapsizing)
			{
				if (capsizevalue < 0.4f)
				{
					capsizevalue += 0.001f * Time.deltaTime;
					GetComponent<Rigidbody>().centerOfMass = new Vector3(0f, centerOfMassOffset.y + capsizevalue, 0f);
				}
			}
			else
			{
				GetComponent<Rigidbody>().centerOfMass = centerOfMassOffset;
			}
		}
		if (!isCapsizing && !isSinking)
		{
			return;
		}
		// A sinking or capsizing ship has full speed zeroed on every step. One of nine screech
		// clips, indices 0 to 8, plays while the hull is below 1001, so screeches needs at least
		// nine entries.
		shipSpeed.y = 0f;
		if (!damagesystem.screechSound.isPlaying && position.y < 1001f)
		{
			int screech = UnityEngine.Random.Range(0, 9);
			damagesystem.screechSound.clip = damagesystem.screeches[screech];
			damagesystem.screechSound.volume = GameDataManager.currentvolume;
			if (base.enabled)
			{
				damagesystem.screechSound.Play();
			}
		}
	}

	/// <summary>
	/// Points the tactical map from the active player ship to this ship using their
	/// allVesselListIndex values, then aims.
	/// </summary>
	public void SetSelectedShipTacMapData()
	{
		uifunctions.levelloadmanager.tacticalmap.tacPlayerShip = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.allVesselListIndex;
		uifunctions.levelloadmanager.tacticalmap.tacActiveShip = shipData.allVesselListIndex;
		uifunctions.levelloadmanager.tacticalmap.AimAt();
	}

	/// <summary>
	/// Handles selection of this ship as the camera target. In binocular view, selecting the active
	/// ship's current target again refreshes its stats, and any other ship aims the tactical map at
	/// it. Free-look modes 1 and 10 stop after setting currentTarget.
	/// </summary>
	public void CameraShipSelection()
	{
		if (GameDataManager.startRender)
		{
			return;
		}
		if (submerged)
		{
			uifunctions.submergedTarget = true;
		}
		if (ManualCameraZoom.followingAircraft)
		{
			ManualCameraZoom.followingAircraft = false;
			ManualCameraZoom.distance = GameDataManager.lastcamerazoom;
		}
		uifunctions.currentTarget = damagesystem.parentVessel;
		int freeLookMode = GameDataManager.freeLookMode;
		Transform transform = base.transform;
		if (ManualCameraZoom.binoculars)
		{
			if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget == damagesystem.parentVessel)
			{
				// Sinking or capsizing ships show flooding 2 in the info panel. FixedUpdate
				// rebuilds the value on its next awake step.
				if (isCapsizing || isSinking)
				{
					vesselTotalFlooding = 2f;
				}
				uifunctions.ManualGetShipStats();
				uifunctions.PopulateShipInfoData(shipData);
			}
			else
			{
				SetSelectedShipTacMapData();
			}
		}
		else if (freeLookMode != 1 && freeLookMode != 10)
		{
			// When the camera already follows this ship, stats are refreshed if it is the player's
			// target or there is none, and the map aims otherwise. When the player's target is
			// this ship, the skybox and minimum zoom follow it.
			if (ManualCameraZoom.target == transform.transform && !TacticalMap.tacMapEnabled)
			{
				if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget != null)
				{
					if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.shipData.allVesselListIndex == shipData.allVesselListIndex)
					{
						uifunctions.ManualGetShipStats();
					}
					else
					{
						SetSelectedShipTacMapData();
					}
				}
				else
				{
					uifunctions.ManualGetShipStats();
				}
			}
			else if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget != null)
			{
				if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.transform == base.transform)
				{
					uifunctions.skyobjectcenterer.ForceSkyboxPosition(transform.transform);
					ManualCameraZoom.minDistance = shipData.cameraDistance;
					if (ManualCameraZoom.distance < shipData.cameraDistance)
					{
						ManualCameraZoom.distance = shipData.cameraDistance;
					}
				}
				else
				{
					SetSelectedShipTacMapData();
				}
			}
			else
			{
				SetSelectedShipTacMapData();
			}
			uifunctions.SolutionUpdate();
			if (isCapsizing || isSinking)
			{
				vesselTotalFlooding = 2f;
			}
			uifunctions.PopulateShipInfoData(shipData);
		}
	}

	/// <summary>
	/// Aims the tracer emitter at a point ahead of the target along the target's forward axis, 0.15
	/// of the range plus 1; at range 20 that is 4 units ahead. Emission is off while the emitter
	/// jumps to a random tracerpos point, then it is switched on again.
	/// </summary>
	private void Tracers()
	{
		if (tracertarget)
		{
			float distance = Vector3.Distance(base.transform.position, tracertarget.position);
			if (distance > 1f)
			{
				tracerEmitter.transform.LookAt(tracertarget.TransformPoint(Vector3.forward * (distance * 0.15f + 1f)));
			}
			tracerEmitter.emit = false;
			if (tracerpos.Length > 0)
			{
				tracerEmitter.transform.position = tracerpos[UnityEngine.Random.Range(0, tracerpos.Length)].position;
			}
			tracerEmitter.emit = true;
		}
	}

	/// <summary>
	/// On a sleeping ship this turns compartment physics and gravity back on and sets the timer. On
	/// an awake ship it only overwrites the timer with the given value, which can shorten it.
	/// </summary>
	public void WakeVessel(float time)
	{
		if (isSleeping)
		{
			Compartment[] array = bouyancyCompartments;
			foreach (Compartment compartment in array)
			{
				compartment.isSleeping = false;
			}
			isSleeping = false;
			sleepTimer = time;
			vesselRigidbody.useGravity = true;
		}
		else
		{
			sleepTimer = time;
		}
	}

	/// <summary>
	/// Stops gravity and flags each compartment as asleep; FixedUpdate then skips buoyancy until
	/// WakeVessel is called.
	/// </summary>
	public void SleepVessel()
	{
		Compartment[] array = bouyancyCompartments;
		foreach (Compartment compartment in array)
		{
			compartment.isSleeping = true;
		}
		isSleeping = true;
		vesselRigidbody.useGravity = false;
	}

	private void Update()
	{
		if (!isSleeping && damagesystem.canSmoke && damagesystem.isSmoking)
		{
			damagesystem.smoke.transform.rotation = Quaternion.Slerp(Quaternion.identity, Quaternion.Euler(0f, GameDataManager.smokeAngle - 90f, 0f), 1f);
		}
		// Depth changes drive the transform directly, so physics is put to sleep on every frame of
		// the change. The rate is 0.2 units per second below tier 1 and 0.1 above it.
		if (surfacing || diving)
		{
			Vector3 position = base.transform.position;
			SleepVessel();
			float tierDepth = submarineFunctions.depthTiers[submarineFunctions.currentDepth];
			float depthSpeed = 0.2f;
			if (position.y > submarineFunctions.depthTiers[1])
			{
				depthSpeed = 0.1f;
			}
			if (diving)
			{
				if (position.y > tierDepth)
				{
					base.transform.position = new Vector3(position.x, position.y - depthSpeed * Time.deltaTime, position.z);
					wakedirection = -1;
					ApplyDiveRotation();
				}
				else
				{
					base.transform.position = new Vector3(position.x, tierDepth, position.z);
					diving = false;
					submerged = true;
					// At tier 1 the periscope wave runs and visual range becomes a quarter of the
					// level range halved again, one eighth in all. Deeper tiers stop the wave.
					if (submarineFunctions.currentDepth == 1)
					{
						submarineFunctions.periWave.Play();
						shipData.visualRange = LevelLoadManager.visualRange / 4f;
						shipData.visualRange /= 2f;
					}
					else
					{
						submarineFunctions.periWave.Stop();
					}
					// A finished dive starts a move, unless it was a forced move, in which case
					// the flag is cleared instead.
					if (!forcedmove)
					{
						moveAhead = true;
					}
					else
					{
						forcedmove = false;
					}
				}
			}
			else if (position.y < tierDepth)
			{
				base.transform.position = new Vector3(position.x, position.y + depthSpeed * Time.deltaTime, position.z);
				wakedirection = 1;
				ApplyDiveRotation();
			}
			else
			{
				base.transform.position = new Vector3(position.x, tierDepth, position.z);
				surfacing = false;
				// Only reaching tier 0 surfaces the boat: it wakes, becomes detected, regains its
				// crew and gets a quarter of the level visual range.
				if (submarineFunctions.currentDepth == 0)
				{
					submerged = false;
					WakeVessel(20f);
					detected = true;
					damagesystem.AddSubCrew();
					shipData.visualRange = LevelLoadManager.visualRange / 4f;
				}
				moveAhead = true;
			}
		}
		if (!moveAhead)
		{
			return;
		}
		for (int i = 0; i < damagesystem.funnelSmokeParticles.Length; i++)
		{
			damagesystem.funnelSmokeParticles[i].transform.rotation = Quaternion.Slerp(Quaternion.identity, Quaternion.Euler(0f, GameDataManager.smokeAngle - 90f, 0f), 1f);
		}
		// The binocular mount sits at height 1000.2 over the active player ship, or at 1000.048
		// when that ship is submerged.
		if (ManualCameraZoom.binoculars && playercontrolled)
		{
			Vessel vessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
			float y = 1000.2f;
			if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submerged)
			{
				y = 1000.048f;
			}
			ManualCameraZoom.cameraMount.transform.position = new Vector3(vessel.transform.position.x, y, vessel.transform.position.z);
		}
		float startHeight = base.transform.position.y;
		if (aheadtimer < 0f)
		{
			aheadtimer = 0f;
		}
		float moveSpeed = 0f;
		// Player rudder input; AI ships replace it with navdata.x below.
		float turnRate = RudderAngle / currentTurnModifier;
		float direction = 1f;
		if (playercontrolled)
		{
			// Speed is recomputed only on the first frame of a move; later frames reuse
			// shipSpeed.z.
			if (aheadtimer == 0f)
			{
				// The target is (Telegraphvalue - 1) / 4 of full speed, and the new speed moves a
				// third of the way from the current speed toward it. With telegraph 5, full speed
				// 3, modifier 1 and current 2.25, the target is 3 and the new speed is (3 + 4.5) /
				// 3 = 2.5.
				moveSpeed = (-1 + Telegraphvalue) / 4f * shipSpeed.y;
				moveSpeed *= aheadModifier;
				moveSpeed = (moveSpeed + shipSpeed.z + shipSpeed.z) / 3f;
				int collision = CheckCollision();
				// Another ship ahead within 4 units cancels forward motion, while astern stays
				// possible.
				if (collision == -1 && moveSpeed > 0f)
				{
					moveSpeed = 0f;
				}
				if (moveSpeed > shipSpeed.z)
				{
					speedDirection = 1;
				}
				else if (moveSpeed < shipSpeed.z)
				{
					speedDirection = -1;
				}
				else
				{
					speedDirection = 0;
				}
				shipSpeed.z = moveSpeed;
				// The bow wave drops as speed falls below full. A speed of 2.5 out of 3 gives (-1
				// + 2.5 / 3) * 0.1, about -0.0167, and a wake opacity target of 0.833.
				bowwaveHeight = (-1f + moveSpeed / (shipSpeed.x / 10f)) * 0.1f;
				if (bowwaveHeight > 0f)
				{
					bowwaveHeight = 0f;
				}
				if (bowwave.transform.localPosition.y > bowwaveHeight)
				{
					bowwavedirection = -1;
				}
				else if (bowwave.transform.localPosition.y < bowwaveHeight)
				{
					bowwavedirection = 1;
				}
				else
				{
					bowwavedirection = 0;
				}
				wakeMultiplier = (0.1f + bowwaveHeight) * 10f;
				if (diving)
				{
					detected = false;
				}
				AdjustProps(moveSpeed);
			}
			else
			{
				moveSpeed = shipSpeed.z;
			}
		}
		else
		{
			turnRate = navdata.x / currentTurnModifier;
			if (aheadtimer == 0f)
			{
				// AI ships aim for full speed, blended the same way. When blocked ahead, they aim
				// for a quarter of full speed astern instead.
				moveSpeed = 1f * shipSpeed.y;
				moveSpeed *= aheadModifier;
				moveSpeed = (moveSpeed + shipSpeed.z + shipSpeed.z) / 3f;
				int collision = CheckCollision();
				if (collision == -1)
				{
					moveSpeed = -0.25f * shipSpeed.y;
					moveSpeed *= aheadModifier;
					moveSpeed = (moveSpeed + shipSpeed.z + shipSpeed.z) / 3f;
				}
				if (moveSpeed > shipSpeed.z)
				{
					speedDirection = 1;
				}
				else if (moveSpeed < shipSpeed.z)
				{
					speedDirection = -1;
				}
				else
				{
					speedDirection = 0;
				}
				shipSpeed.z = moveSpeed;
				// Before engagement, surface AI ships store the shared globalSpeed, but this move
				// still uses the blended speed.
				if (!uifunctions.combatai.engaged && !isSubmarine)
				{
					shipSpeed.z = uifunctions.combatai.globalSpeed / 10f;
				}
				bowwaveHeight = (-1f + moveSpeed / (shipSpeed.x / 10f)) * 0.1f;
				if (bowwaveHeight > 0f)
				{
					bowwaveHeight = 0f;
				}
				if (bowwave.transform.localPosition.y > bowwaveHeight)
				{
					bowwavedirection = -1;
				}
				else if (bowwave.transform.localPosition.y < bowwaveHeight)
				{
					bowwavedirection = 1;
				}
				else
				{
					bowwavedirection = 0;
				}
				wakeMultiplier = (0.1f + bowwaveHeight) * 10f;
				if (diving)
				{
					detected = false;
				}
				AdjustProps(moveSpeed);
			}
			else if (navdata.y != 1f)
			{
				moveSpeed = navdata.y * shipSpeed.z;
			}
			else
			{
				moveSpeed = shipSpeed.z;
			}
		}
		// Submerged boats other than the Type XXI run at 40%, and a surfaced Type XXI runs at 90%.
		if (shipData.shipclass != "Type XXI" && submerged)
		{
			moveSpeed *= 0.4f;
		}
		else if (shipData.shipclass == "Type XXI" && !submerged)
		{
			moveSpeed *= 0.9f;
		}
		// Reverse is carried as a positive duration with direction set to -1. That flips both
		// translation direction and rudder effect.
		if (moveSpeed < 0f)
		{
			moveSpeed *= -1f;
			direction *= -1f;
		}
		// Bow wave height eases at 0.2 units per second and wake opacity at 1 per second toward
		// the targets chosen on the first frame.
		if (bowwavedirection == -1)
		{
			if (bowwave.transform.localPosition.y > bowwaveHeight)
			{
				bowwave.transform.localPosition = new Vector3(0f, bowwave.transform.localPosition.y - Time.deltaTime * 0.2f, bowwave.transform.localPosition.z);
			}
			float wakeOpacity = wakeplaneMaterials[0].GetFloat("_Opacity");
			if (wakeOpacity > wakeMultiplier)
			{
				wakeplaneMaterials[0].SetFloat("_Opacity", wakeOpacity - Time.deltaTime * 1f);
				wakeplaneMaterials[1].SetFloat("_Opacity", wakeOpacity - Time.deltaTime * 1f);
			}
		}
		else if (bowwavedirection == 1)
		{
			if (bowwave.transform.localPosition.y < bowwaveHeight)
			{
				bowwave.transform.localPosition = new Vector3(0f, bowwave.transform.localPosition.y + Time.deltaTime * 0.2f, bowwave.transform.localPosition.z);
			}
			float wakeOpacity = wakeplaneMaterials[0].GetFloat("_Opacity");
			if (wakeOpacity < wakeMultiplier)
			{
				wakeplaneMaterials[0].SetFloat("_Opacity", wakeOpacity + Time.deltaTime * 1f);
				wakeplaneMaterials[1].SetFloat("_Opacity", wakeOpacity + Time.deltaTime * 1f);
			}
		}
		aheadtimer += 1f * Time.deltaTime;
		// Turn rate is boosted by 1.5, scaled by rudderModifier, reversed when going astern and
		// doubled underwater.
		turnRate *= 1.5f;
		turnRate *= rudderModifier;
		turnRate *= direction;
		if (submerged)
		{
			turnRate *= 2f;
		}
		// Turning rate grows as speed falls: rate scale ranges from 2.5 times at standstill down
		// to 1.5 times at rated speed. Rated 30 at speed 3 gives lowSpeedFactor = 0.5.
		float lowSpeedFactor = 1f - shipSpeed.z / (shipSpeed.x / 10f) * 0.5f;
		turnRate *= 1f + lowSpeedFactor;
		float wakeBendTarget = -turnRate * 2.55f * wakeRotationMod;
		// Fast-forward multiplies both the duration and the distance of the move: StateNum 2 gives
		// a compression of 3, so a speed of 2 runs for 6 seconds.
		float compression = 1f;
		if (uifunctions.compressMove.StateNum != 0)
		{
			compression = uifunctions.compressMove.StateNum + 1;
		}
		float moveTime = moveSpeed * compression;
		// The ship moves 1 unit per second for moveTime seconds, so distance per turn equals the
		// computed speed. Height is restored after rotation so turning cannot change the ship's
		// draught.
		if (aheadtimer < moveTime)
		{
			base.transform.Translate(0f, 0f, direction * Time.deltaTime, Space.Self);
			base.transform.Rotate(new Vector3(0f, turnRate, 0f) * Time.deltaTime, Space.World);
			base.transform.position = new Vector3(base.transform.position.x, startHeight, base.transform.position.z);
			// The far wake bone moves half the remaining gap toward wakeBendTarget per second, and
			// the near bone follows at a third of its angle.
			float wakeBend = wakeBends[1].rotate;
			float wakeBendStep = (wakeBendTarget - wakeBend) / 2f;
			if (wakeBendTarget < wakeBend)
			{
				wakeBends[1].rotate += wakeBendStep * Time.deltaTime;
				wakeBends[0].rotate = wakeBends[1].rotate / 3f;
				wakeBends[1].bendme = true;
				wakeBends[0].bendme = true;
			}
			else if (wakeBendTarget > wakeBend)
			{
				wakeBends[1].rotate += wakeBendStep * Time.deltaTime;
				wakeBends[0].rotate = wakeBends[1].rotate / 3f;
				wakeBends[1].bendme = true;
				wakeBends[0].bendme = true;
			}
			// While compressed or smoking, a snapshot is saved each time aheadtimer passes
			// moveTime / compression times numberOfMoves, which then increments. With speed 2 and
			// compression 2 the thresholds are 2 seconds apart.
			if (uifunctions.compressMove.StateNum != 0 || damagesystem.isSmoking)
			{
				if (aheadtimer > moveTime / compression * numberOfMoves)
				{
					SaveShipPosition();
					numberOfMoves++;
				}
			}
			return;
		}
		// The move is finished: record the final position, run the fire check and release this
		// ship's count in shipsMoving.
		SaveShipPosition();
		damagesystem.CheckFireStatus();
		uifunctions.combatai.shipsMoving--;
		aheadtimer = 0f;
		moveAhead = false;
		if (!surfacing && !diving)
		{
			// Only the last ship to finish, outside a depth change, decides the turn state.
			if (uifunctions.combatai.shipsMoving != 0)
			{
				return;
			}
			// An AI ship whose action was 1 hands on through CompleteAction unless the active
			// player ship is sinking; in every other case the action is just marked done.
			if (!playercontrolled)
			{
				GameDataManager.ActionDone = false;
				if (takenaction == 1)
				{
					if (!GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].isSinking)
					{
						uifunctions.CompleteAction();
					}
					else
					{
						GameDataManager.ActionDone = true;
					}
				}
				else
				{
					GameDataManager.ActionDone = true;
				}
			}
			else
			{
				// Player ships mark the action done and clear PlayersTurn when CheckIfPlayersTurn
				// reports that the turn is over.
				GameDataManager.ActionDone = true;
				if (!uifunctions.CheckIfPlayersTurn())
				{
					GameDataManager.PlayersTurn = false;
				}
			}
		}
	}

	/// <summary>
	/// Returns -1 when the recorded collided vessel is within 4 units at a bearing between -90 and
	/// 90 degrees, 1 when it is within 4 units at any other bearing, and 0 when there is no
	/// contact.
	/// </summary>
	private int CheckCollision()
	{
		float bearing = 0f;
		if (shipData.collidedVessel != null)
		{
			float value = Vector3.Distance(base.transform.position, shipData.collidedVessel.transform.position);
			// Past 4 units the contact is cleared on both ships, so neither keeps blocking the
			// other, and nothing is recorded any more.
			if (value < 4f)
			{
				bearing = uifunctions.GetBearingToVessel(damagesystem.parentVessel, shipData.collidedVessel);
			}
			else
			{
				shipData.collidedVessel.shipData.collidedVessel = null;
				shipData.collidedVessel = null;
				return 0;
			}
			if (bearing > -90f && bearing < 90f)
			{
				return -1;
			}
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// The counter increments before the write, so starting from 0 the first save fills index 1 and
	/// index 0 is filled only by shifting. From the 40th save on, each entry moves down one place
	/// and the newest goes at 39, storing x and world z.
	/// </summary>
	public void SaveShipPosition()
	{
		vesselNumberofMoves++;
		if (vesselNumberofMoves > 39)
		{
			vesselNumberofMoves = 39;
			vesselPositionHistory[0] = vesselPositionHistory[1];
			vesselPositionHistory[1] = vesselPositionHistory[2];
			vesselPositionHistory[2] = vesselPositionHistory[3];
			vesselPositionHistory[3] = vesselPositionHistory[4];
			vesselPositionHistory[4] = vesselPositionHistory[5];
			vesselPositionHistory[5] = vesselPositionHistory[6];
			vesselPositionHistory[6] = vesselPositionHistory[7];
			vesselPositionHistory[7] = vesselPositionHistory[8];
			vesselPositionHistory[8] = vesselPositionHistory[9];
			vesselPositionHistory[9] = vesselPositionHistory[10];
			vesselPositionHistory[10] = vesselPositionHistory[11];
			vesselPositionHistory[11] = vesselPositionHistory[12];
			vesselPositionHistory[12] = vesselPositionHistory[13];
			vesselPositionHistory[13] = vesselPositionHistory[14];
			vesselPositionHistory[14] = vesselPositionHistory[15];
			vesselPositionHistory[15] = vesselPositionHistory[16];
			vesselPositionHistory[16] = vesselPositionHistory[17];
			vesselPositionHistory[17] = vesselPositionHistory[18];
			vesselPositionHistory[18] = vesselPositionHistory[19];
			vesselPositionHistory[19] = vesselPositionHistory[20];
			vesselPositionHistory[20] = vesselPositionHistory[21];
			vesselPositionHistory[21] = vesselPositionHistory[22];
			vesselPositionHistory[22] = vesselPositionHistory[23];
			vesselPositionHistory[23] = vesselPositionHistory[24];
			vesselPositionHistory[24] = vesselPositionHistory[25];
			vesselPositionHistory[25] = vesselPositionHistory[26];
			vesselPositionHistory[26] = vesselPositionHistory[27];
			vesselPositionHistory[27] = vesselPositionHistory[28];
			vesselPositionHistory[28] = vesselPositionHistory[29];
			vesselPositionHistory[29] = vesselPositionHistory[30];
			vesselPositionHistory[30] = vesselPositionHistory[31];
			vesselPositionHistory[31] = vesselPositionHistory[32];
			vesselPositionHistory[32] = vesselPositionHistory[33];
			vesselPositionHistory[33] = vesselPositionHistory[34];
			vesselPositionHistory[34] = vesselPositionHistory[35];
			vesselPositionHistory[35] = vesselPositionHistory[36];
			vesselPositionHistory[36] = vesselPositionHistory[37];
			vesselPositionHistory[37] = vesselPositionHistory[38];
			vesselPositionHistory[38] = vesselPositionHistory[39];
		}
		vesselPositionHistory[vesselNumberofMoves].x = base.transform.position.x;
		vesselPositionHistory[vesselNumberofMoves].y = base.transform.position.z;
	}

	/// <summary>
	/// Runs from FixedUpdate while wakeMoving is set. With wakedirection -1 and some opacity left,
	/// opacity falls by 0.3 per second. Otherwise it rises at that rate up to the speed ratio z /
	/// y, for example 0.75 at three-quarter speed, and wakeMoving clears once neither change
	/// applies.
	/// </summary>
	private void FadeWake()
	{
		float opacity = wakeplaneMaterials[0].GetFloat("_Opacity");
		float speedRatio = shipSpeed.z / (shipSpeed.x / 10f);
		if (wakedirection == -1 && opacity > 0f)
		{
			opacity -= 0.3f * Time.fixedDeltaTime;
			wakeplaneMaterials[0].SetFloat("_Opacity", opacity);
			wakeplaneMaterials[1].SetFloat("_Opacity", opacity);
		}
		else if (opacity < speedRatio)
		{
			opacity += 0.3f * Time.fixedDeltaTime;
			wakeplaneMaterials[0].SetFloat("_Opacity", opacity);
			wakeplaneMaterials[1].SetFloat("_Opacity", opacity);
		}
		else
		{
			wakeMoving = false;
		}
	}

	/// <summary>
	/// Pitches the hull while changing depth, only at or below depthTiers[1]. progress runs
	/// through the current tier gap from 0 to 1. The parabola -20.979*t^2 + 20.979*t - 0.0559 peaks
	/// at about 5.19 degrees at t = 0.5. At t = 0 it is slightly negative and is clamped to 0.
	/// </summary>
	private void ApplyDiveRotation()
	{
		if (!(base.transform.position.y > submarineFunctions.depthTiers[1]))
		{
			float tierGap = 0f;
			float progress = 0f;
			if (diving)
			{
				// When diving, the gap is the target tier minus the previous one and comes out
				// negative here. The ratio runs from -1 at the previous tier to 0 at the target,
				// and the sign flip turns that into 1 down to 0.
				tierGap = submarineFunctions.depthTiers[submarineFunctions.currentDepth] - submarineFunctions.depthTiers[submarineFunctions.currentDepth - 1];
				progress = (base.transform.position.y - submarineFunctions.depthTiers[submarineFunctions.currentDepth]) / tierGap;
				progress *= -1f;
			}
			else
			{
				// When surfacing, progress runs from 0 at the deeper tier to 1 at the target tier.
				tierGap = submarineFunctions.depthTiers[submarineFunctions.currentDepth] - submarineFunctions.depthTiers[submarineFunctions.currentDepth + 1];
				progress = (base.transform.position.y - submarineFunctions.depthTiers[submarineFunctions.currentDepth + 1]) / tierGap;
			}
			float pitch = -20.979f * (progress * progress) + 20.979f * progress - 0.0559f;
			if (pitch < 0f)
			{
				pitch = 0f;
			}
			// Diving flips the pitch, and navy 1 doubles it, reaching about 10.4 degrees at the
			// midpoint.
			if (diving)
			{
				pitch *= -1f;
			}
			if (whichNavy == 1)
			{
				pitch *= 2f;
			}
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(-pitch, base.transform.eulerAngles.y, base.transform.eulerAngles.z), 1f);
		}
	}
}
