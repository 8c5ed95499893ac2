/*
 * Runs the menus and shipyard screens. It holds inspector references to managers, panels, sliders
 * and text fields, sets up materials and screen state on Start, and removes runtime textures from
 * shared materials on quit. Campaign and chain selection reset the mode flags in GameDataManager
 * and the dynamic campaign's roster arrays before their screens open. In the shipyard,
 * ShipPanelInit prices the ship on display and passes its data to PopulateShipInfoData, which
 * fills the class, armament, armour, ammunition, range and XP readouts and can rebuild the pooled
 * damage roster. NextShip and PrevShip step DynamicCampaign.currentShipToRender with wrap-around
 * and refresh the shipyard.
 */
using UnityEngine;

public partial class UIFunctions : MonoBehaviour {

    /// <summary>
    /// Sized to four slots in the initializer; an array assigned in the inspector replaces it.
    /// </summary>
    public UIStateToggleBtn[] optionButtons = new UIStateToggleBtn[4];
    public GameDataManager gamedatamanager;
    public LevelLoadManager levelloadmanager;
    public OptionsManager optionsmanager;
    public KeyBindManager keybindmanager;
    public UIPanelManager panelManager;
    public AircraftManager aircraftmanager;
    public DynamicCampaign dynamiccampaign;
    public MissionManager missionmanager;
    public Database database;
    public CombatAI combatai;
    public DynamicCampaignShipInfo dynamiccampaignshipinfo;
    public SkyObjectCenterer skyobjectcenterer;

    public int levelID;
    public PackedSprite[] StarsPerLevel;
    public UIButton[] uiinfoButtons;
    public UIPanel messagePanel;
    public GameObject infoPanelObject;
    public UISlider[] damageReportBars;
    /// <summary>
    /// Seven bars are allocated by default; the inspector can replace the array with one of a
    /// different length.
    /// </summary>
    public UISlider[] shipStatBars = new UISlider[7];
    public UIButton shipDisplay;
    public SpriteText contactText;
    public SpriteText armamentText;
    public SpriteText torpedoText;
    public SpriteText protectionText;
    public SpriteText classText;
    public UIButton renownDisplay;
    public UIPanel HUD;
    public UIPanel CompleteActionButton;
    public UIPanel EnemyActionDisplay;
    public UIPanel BombRelease;
    public GameObject levelLoadMessage;
    public UIButton completeActionText;
    public UIButton bombbutton;
    public SpriteText messageDisplay;
    public SpriteText ElevationDisplay;
    public SpriteText TorpedoRangeDisplay;
    public SpriteText enemyactionText;
    public SpriteText[] HeadingDisplay;
    public Transform dialogueBox;
    public Transform endLevelScreen;
    public UIStateToggleBtn firecontrol;
    public UIStateToggleBtn telegraph;
    public UIStateToggleBtn[] finetunesliders;
    public UISlider ElevationSlider;
    public UISlider HeadingSlider;
    public UISlider TorpedoSlider;
    public UISlider TorpedoRangeSlider;
    public UISlider RudderSlider;
    public UISlider ElevationSliderAircraft;
    public UISlider HeadingSliderAircraft;
    public float rotationorigin;
    public float elevationorigin;
    public float torprangeorigin;
    public GameObject alliesProjectile;
    public GameObject axisProjectile;
    public GameObject alliesTorpedo;
    public GameObject axisTorpedo;
    public GameObject allies_DepthChargeArray;
    public GameObject allies_HedgeHogArray;
    public GameObject allies_SquidArray;
    public GameObject axis_DepthChargeArray;
    public int torpedoType = 0;
    public int fireTorpedoes = 0;
    public GameObject torpedoLine;
    /// <summary>
    /// Static, so every UIFunctions instance reads and writes one shared value. The per-instance
    /// SpriteText below is a separate field.
    /// </summary>
    public static string USNactionText;
    public SpriteText USNactionTextlocal;
    public SpriteText sonarReadout;
    public GameObject USNactionTextlocalBackground;
    public GameObject sonarReadoutBackground;
    Vector3 moveVec;
    Vector3 currentPosition;
    GameObject IJN;
    public GameObject GUICamera;
    public GameObject HUDCamera;
    bool rotateShip;
    Quaternion weaponRotation;
    public UIStateToggleBtn shotHistoryButton;
    public UIStateToggleBtn followIJNButton;
    public UIStateToggleBtn splashHistoryButton;
    public GameObject[] shotHistoryHighlights;
    public GameObject[] shotHistoryGradients;
    public GameObject splashHistoryData;
    public SpriteText[] historyReadout;
    public SpriteText[] splashReadout;
    public GameObject pacificmap;
    public bool gameloaded = false;
    public bool enemyactionbaron;
    public GameObject cancelprojectilebutton;
    public GameObject cancelTurnButton;
    public PackedSprite flag;
    public bool dismisscompletebutton;
    public bool bringinHUD;
    public GameObject HUDholder;
    public Material guimaterial;
    public Material hudmaterial;
    public Material skyboxmaterial;
    public GameObject guiback;
    public GameObject hudback;
    public GameObject quityes;
    public Camera GUICameraObject;
    public Camera HUDCameraObject;
    public PackedSprite shippanelicons;
    public UIButton forwardship;
    public UIButton backship;
    public GameObject sonarping;
    public GameObject damagereport;
    public GameObject shipyardRightPanel; 
    public AudioSource music;
    public AudioSource oceansound;
    public AudioSource windsound;
    public AudioClip[] musicScores;
    public int[] actionorder;
    public SpriteText shipname;
    public SpriteText shipguns;
    public SpriteText renownDisplay2;
    public SpriteText startOptionsDesc;
    public SpriteText startOptionsHelp;
    public SpriteText shipyardError;
    public SpriteText buyShipConfirm;
    public SpriteText navData;
    public SpriteText[] ActionDisplayBar;
    public PackedSprite[] upgradeIcons;
    public PackedSprite[] victoryStars;
    public UIButton shipBuyButton;
    public GameObject rankDisplay;
    public int upgradeIndex;
    public GameObject[] actionButtons;
    public GameObject bearingFineTuneDisplay;
    public GameObject elevationFineTuneDisplay;
    public GameObject torpedoFineTuneDisplay;
    public GameObject torpedoRangeFineTuneDisplay;

    public bool ijnFinished;
    public bool warwon;
    public Transform rightButtons;
    public Transform damageReport;
    public Transform quitMessage;
    public Transform actionReport;
    public UIStateToggleBtn autoNext;
    public UIPanel movepanel;
    public UIPanel gunpanel;
    public UIPanel torpedopanel;
    public UIPanel airstrikepanel;
    public UIPanel aircraftpanel;
    public UIPanel specialpanel;
    public UIStateToggleBtn zoomToggle;
    public GameObject binocularMask;
    public GameObject periscopeMask;
    public Transform cameraMount;
    public GameObject[] damageControlIcons = new GameObject[2];
    public Transform[] damageControlPosition = new Transform[2];
    public SpriteText shipSelectName;
    public GameObject tacmapHUDbutton;
    public GameObject playerDataButton;
    public PackedSprite bearingMarker;
    public GameObject tapeBearingGameObject;
    public GameObject tapeBearingSlider;
    public GameObject tapeTorpRangeSlider;
    public Material tapeBearing;
    public Material tapeBearingSolution2;
    public Transform telegraphMarker;
    public UIButton grabBox;
    public UIButton grabBox2;
    public float rangeY = 0;
    public float bearingX = 0;
    public float bearingTX = 0;
    public ActionReportListObject[] actionReportRosterObjects;
    public SpriteText victoryText;
    public SpriteText totalPoints;
    public SpriteText earnedPoints;
    public SpriteText previousTotal;
    public SpriteText totalChain;
    public UIScrollList actionReportList;
    public GameObject tonsbytype;
    public SpriteText playerTonsType;
    public SpriteText enemyTonsType;
    public SpriteText earnedText;
    public SpriteText torpRange;
    public GameObject asw_marker;
    public GameObject sonar_marker;
    public GameObject submerged_marker;
    public GameObject sonarButton;
    public AudioSource sonarPing;
    public Transform weatherholder;
    /// <summary>
    /// Static timer shared by all instances; Start sets it to 1 each time a UIFunctions starts.
    /// </summary>
    public static float autoNextTimer;
    public SpriteText targetInfo;
    public SpriteText highlightdata;
    public Vessel currentTarget;
    public UIStateToggleBtn allMove;
    public UIStateToggleBtn compressMove;
    public UIButton moveActionButton;
    public int moveAction = 0;
    public GameObject damageRosterPrefab;
    public DamageRosterObject[] activeDamageObjects;
    public UIScrollList damageRoster;
    public GameObject[] lightningObjects;
    public float lightningtimer;
    public float lightningcount;
    public SpriteText torpOnTargetDisplay;
    public SpriteText compressText;
    public SpriteText ammoSummary;
    public SpriteText ammoSummary2;
    public GameObject damageReportIcon;
    public GameObject disengageButton;

    public SpriteText currentShipName; 
    public GameObject campaignSelectScreen;
    public GameObject chainSelectScreen;
    /// <summary>
    /// Static, like cameraFollowingTorpedo below, so the torpedo camera state is shared by all
    /// instances rather than held per object.
    /// </summary>
    public static float torpCameraTimer;
    public static Projectile cameraFollowingTorpedo;
    public Material atlanticMap;
    /// <summary>
    /// Nineteen entries. The array lists upgrade indices in a fixed sequence, not in ascending
    /// order.
    /// </summary>
    public int[] upgradeorder = new int[]{1,4,2,12,10,9,16,18,20,22,23,24,14,19,31,21,30,32,25};
    /// <summary>
    /// Ten slots, all zero until other code writes them.
    /// </summary>
    public int[] gunfiringpattern = new int[10];
    public int[] classInstanceStatus;
    public SpriteText scuttleIndividualShip;
    public GameObject withdrawButton;
    public SpriteText withdrawText;
    public bool killAllMerhcants;
    public GameObject loadError;
    public bool submergedTarget;
    public GameObject[] specActions;
    public GameObject zoomButtons;
    public SpriteText fineTuneText;
    /// <summary>
    /// Set in pairs with factorx by FineTuneButton. Both stay 0 until that button is pressed once.
    /// </summary>
    public float factor;
    public float factorx;

    public static bool playerHUDUp = false;
    public GameObject stralya;




    /// <summary>
    /// Sets the runtime-loaded textures on the shared map, info, event, skybox, water and cloud
    /// materials to null, drops the two celestial materials, and returns the HUD material to white.
    /// After a session ends, none of these assets is left holding what the session assigned.
    /// </summary>
    void OnApplicationQuit()
    {
        // Start loads this texture from Resources; here it is set back to null.
        atlanticMap.SetTexture("_MainTex", null);
        dynamiccampaignshipinfo.infoBackgroundMaterial.SetTexture("_MainTex", null);
        dynamiccampaign.randomEventMaterial.SetTexture("_MainTex", null);
        skyboxmaterial.SetTexture("_MainTex", null);
        dynamiccampaign.portbackdrop.waterLayerMaterial.SetTexture("_MainTex", null);
        dynamiccampaign.portbackdrop.cloudLayerMaterial.SetTexture("_MainTex", null);
        levelloadmanager.celestial[0].material = null;
        levelloadmanager.celestial[1].material = null;
        hudmaterial.color = Color.white;
    }

    
    /// <summary>
    /// Order matters: options are started and campaign data is loaded before the map texture, HUD
    /// colour and panels are set up. ActionBarButtonDisplay and FollowIJN therefore run against
    /// loaded settings.
    /// </summary>
    void Start () {
        optionsmanager.OptionsStart();
        levelLoadMessage.SetActive(false);
        database.dynamiccampaigndata.LoadCompleteData();
        // If nothing exists at the Resources path, the 'as' cast gives null and the material gets
        // no texture.
        atlanticMap.SetTexture("_MainTex", Resources.Load("background/atlanticMap") as Texture);
        Screen.orientation = ScreenOrientation.AutoRotation;
        hudmaterial.color = Color.white;
        foreach (GameObject obj in bearinglabels) {
            obj.active = false;
        }
        dismisscompletebutton = false;
        bringinHUD = false;
        ActionBarButtonDisplay();
        pacificmap.SetActive(false);
        levelloadmanager.Background3DRender(false);
        // Replaces any icons assigned in the inspector with a fresh two-slot array of nulls.
        damageControlIcons = new GameObject[2];
        zoomToggle.gameObject.SetActive(false);
        FollowIJN();
        tapeBearingSlider.SetActive(false);
        // Written to the static field, so every instance sees the new value.
        autoNextTimer = 1f;
        
    }
    /// <summary>
    /// Toggles the label between "&lt;  &gt;" and "&lt;&gt;" and switches the factor pair with it.
    /// From "&lt;  &gt;" the pair becomes -1140 and -9600; from any other label text, including an
    /// empty one, it becomes "&lt;  &gt;" with -480 and -3200.
    /// </summary>
    public void FineTuneButton() {
        if (fineTuneText.Text == "<  >") {
            fineTuneText.Text = "<>";
            factor = -1140f;
            factorx = -9600f;
        } else {
            fineTuneText.Text = "<  >";
            factor = -480f;
            factorx = -3200f;
        }
    }
    /// <summary>
    /// Both mode flags set to false select the dynamic campaign. LeaveShipyard tests that same pair
    /// of flags.
    /// </summary>
    void CampaignSelect() {
        stralya.SetActive(false);
        GameDataManager.missionMode = false;
        GameDataManager.chainMode = false;
        campaignSelectScreen.SetActive(true);
        panelManager.DismissImmediate();
        DynamicCampaign.currentShipToRender = 0;
        // The five roster arrays are emptied rather than nulled, so later code can loop over them
        // safely before they are filled again.
        dynamiccampaign.activeRosterObjects = new ShipRosterObject[0];
        dynamiccampaign.activePortRosterObjects = new ShipRosterObject[0];
        dynamiccampaign.activePatrolRosterObjects = new ShipRosterObject[0];
        dynamiccampaign.activeCombatRosterObjects = new ShipRosterObject[0];
        dynamiccampaign.activeShipInstancesObjects = new ShipRosterObject[0];
        // Per-ship status, toggles, moves and last-disturbed values are reset to 40 zeroed slots
        // each.
        dynamiccampaign.playerShipStatus = new int[40];
        dynamiccampaign.playerShipToggles = new int[40];
        dynamiccampaign.playerShipMoves = new int[40];
        dynamiccampaign.enemyLastDisturbed = new int[40];
        // The static no-AI flag and its toggle button are reset together so the button matches the
        // flag.
        MissionManager.noAI = false;
        missionmanager.aidisabledButton.SetToggleState(0);

    }
    /// <summary>
    /// Same entry steps as CampaignSelect, but with chainMode true. The campaign zones are hidden,
    /// and the roster arrays are left as they are.
    /// </summary>
    void ChainSelect() {
        stralya.SetActive(false);
        GameDataManager.missionMode = false;
        GameDataManager.chainMode = true;
        missionmanager.missionHighlightStars.gameObject.SetActive(true);
        chainSelectScreen.SetActive(true);
        panelManager.DismissImmediate();
        DynamicCampaign.currentShipToRender = 0;
        dynamiccampaign.campaignZones.SetActive(false);
        MissionManager.noAI = false;
        missionmanager.aidisabledButton.SetToggleState(0);
    }
    /// <summary>
    /// Turns the wave sound off and tears down the 3D background render before the campaign's Fleet
    /// Manager is shown again.
    /// </summary>
    public void LeaveShipyard() {
        WaveSoundOff();
        ClearStartBackgroundRender();
        // The Fleet Manager that a purchase dialog hid comes back with the campaign's map.
        if (!GameDataManager.missionMode && !GameDataManager.chainMode)
            dynamiccampaign.fleetManager.SetActive(true);
    }
    /// <summary>
    /// Clears any earlier shipyard render, turns the 3D background render back on and prices the
    /// first enemy vessel on the level. The database is chosen by playerNavy: 0 uses the RN table,
    /// any other value uses the KM table.
    /// </summary>
    public void ShipPanelInit(ShipData shipdata) {
        shipyardError.Text = string.Empty; 
        // A render already in progress is cleared first, so switching ships does not stack
        // background renders.
        if (GameDataManager.startRender) {
            ClearStartBackgroundRender();
        }
        GameDataManager.startRender = true;
        levelloadmanager.Background3DRender(true);
        if (GameDataManager.startRender == true) {
            damagereport.SetActive(false);
            shipyardRightPanel.SetActive(true);
            int shipCost = 0;
            if (GameDataManager.playerNavy == 0) {
                shipCost = database.rnDatabaseShipData[GameDataManager.enemyvesselsonlevel[0].shipData.classID].shipCost;
            } else {
                shipCost = database.kmDatabaseShipData[GameDataManager.enemyvesselsonlevel[0].shipData.classID].shipCost;
            }
            if (!GameDataManager.missionMode) {
                if (shipCost != 0) {
                    // The N0-style format adds group separators: a cost of 12500 reads "Buy Ship
                    // 12,500 Renown". A cost of 0 leaves the button blank.
                    shipBuyButton.Text = "Buy Ship " + string.Format("{0:#,0}",shipCost) + " Renown";
                } else {
                    shipBuyButton.Text = string.Empty;
                }
            } else {
                // Mission mode shows "Add Ship" with no price, whatever the cost.
                shipBuyButton.Text = "Add Ship";
            }
            // The caller's shipdata is replaced by the data of enemyvesselsonlevel[0], so the
            // panel describes the ship rendered in the shipyard.
            shipdata = GameDataManager.enemyvesselsonlevel[0].shipData;
        } else {
            damagereport.SetActive(true);
            shipyardRightPanel.SetActive(false);
        }
        PopulateShipInfoData(shipdata);
    }
    /// <summary>
    /// Builds every readout from the class record, chosen by the vessel's whichNavy (0 gives RN,
    /// anything else KM) and its classID. Live values such as ammunition, range, XP and damage are
    /// read only when no start render is active.
    /// </summary>
    public void PopulateShipInfoData(ShipData shipdata) {
        shipname.Text = shipdata.shipname;
        DatabaseShipData shipclassdata;
        if (shipdata.parentVessel.whichNavy == 0) {
            shipclassdata = database.rnDatabaseShipData[shipdata.classID];
        } else {
            shipclassdata = database.kmDatabaseShipData[shipdata.classID];
        }
        shipclass.Text = shipclassdata.shipclass + " Class " + database.GetFullDesignation(shipdata.shipDesignation);
        // The test runs on the combined text, including the designation from GetFullDesignation.
        // Only these two exact strings collapse to the shorter label.
        if (shipclass.Text == "Kormoran Class Auxiliary Cruiser" || shipclass.Text == "Pinguin Class Auxiliary Cruiser") {
            shipclass.Text = "Auxiliary Cruiser";
        }
        shipguns.Text = string.Empty;
        if (shipclassdata.mainGunsNumber > 0) {
            // Example: 8 main guns of calibre 15 give 8 x 15" followed by a double quote;
            // secondary guns and torpedoes are appended after " / ".
            shipguns.Text = shipclassdata.mainGunsNumber + " x " + shipclassdata.mainGunsCalibre + "\"";
        }
        if (shipclassdata.secGunsNumber > 0) {
            shipguns.Text += " / " + shipclassdata.secGunsNumber + " x " + shipclassdata.secGunsCalibre + "\"";
        }
        if (shipclassdata.torpedoNumber > 0) {
            // Every class except "Type XXI" gets the " / " separator. Type XXI appends its torpedo
            // tubes straight after any gun text. The test reads shipdata.shipclass, not the class
            // record.
            if (shipdata.shipclass != "Type XXI") {
                shipguns.Text += " / " + shipclassdata.torpedoNumber + " x " + shipclassdata.torpedoCalibre + "\" TT";
            } else {
                shipguns.Text += shipclassdata.torpedoNumber + " x " + shipclassdata.torpedoCalibre + "\" TT";
            }
        }
        // Entries 11 and 12 of capableactions mark Hedgehog and Squid; a vessel with both shows
        // both.
        if (shipdata.parentVessel.capableactions[11]) {
            shipguns.Text += " / Hedgehog";
        }
        if (shipdata.parentVessel.capableactions[12]) {
            shipguns.Text += " / Squid";
        }
        shipguns.Text += "\n";
        if (shipclassdata.beltArmor != 0) {
            shipguns.Text += shipclassdata.beltArmor.ToString() + "\" Belt   ";
        }
        if (shipclassdata.turretArmor != 0) {
            shipguns.Text += shipclassdata.turretArmor.ToString() + "\" Turret   ";
        }
        if (shipclassdata.deckArmor != 0) {
            shipguns.Text += shipclassdata.deckArmor.ToString() + "\" Deck   ";
        }
        // The armour line ends with a newline only when at least one armour value is non-zero, so
        // an unarmoured ship moves straight on to displacement.
        if (shipclassdata.beltArmor != 0 || shipclassdata.turretArmor != 0 || shipclassdata.deckArmor != 0) {
           shipguns.Text += "\n";
        }
        // Displacement uses group separators: 35000 becomes "35,000t", followed by the class speed
        // in knots.
        shipguns.Text += string.Format("{0:#,0}", shipclassdata.displacement) + "t   " + shipclassdata.speed.ToString() + " kn max   ";
        if (shipclassdata.numberofAircraft > 0) {
            shipguns.Text += shipclassdata.numberofAircraft.ToString() + " x Aircraft";
        }
        // These defaults come from the class record. When no start render is active, the block
        // further down overwrites them with the vessel's live ammunition.
        ammoSummary.Text = string.Empty;
        ammoSummary2.Text = string.Empty;
        if (shipclassdata.mainGunsNumber > 0) {
            ammoSummary.Text += shipclassdata.mainGunsCalibre.ToString() + "\" Shells";
            ammoSummary2.Text += shipclassdata.primaryAmmo;
        }
        if (shipclassdata.secGunsNumber > 0) {
            ammoSummary.Text += "\n" + shipclassdata.secGunsCalibre.ToString() + "\" Shells";
            ammoSummary2.Text += "\n" + shipclassdata.secondaryAmmo;
        }
        if (shipclassdata.torpedoNumber > 0) {
            ammoSummary.Text += "\nTorpedoes";
            ammoSummary2.Text += "\n" + shipclassdata.torpedoAmmo;
        }
        if (!GameDataManager.startRender) {
            if (!GameDataManager.missionMode) {
                // Bar 2 takes the XP bonus for this roster slot. Bar 3 takes the progress computed
                // from that bonus, so this line must run first.
                dynamiccampaign.xpBars[2].Value = GetShipXPBonus(shipdata.rosterIndex, dynamiccampaign.playerXP[shipdata.rosterIndex]);
                dynamiccampaign.xpBars[3].Value = GetShipXPProgress(shipdata.rosterIndex, dynamiccampaign.playerXP[shipdata.rosterIndex], dynamiccampaign.xpBars[2].Value);
            }
            else {
                dynamiccampaign.xpBars[0].gameObject.SetActive(false);
                dynamiccampaign.xpBars[1].gameObject.SetActive(false);
                dynamiccampaign.xpBars[2].Value = 0;
                dynamiccampaign.xpBars[3].Value = 0;
            }
            ammoSummary.Text = string.Empty;
            ammoSummary2.Text = string.Empty;
            if (shipclassdata.mainGunsNumber > 0) {
                ammoSummary.Text += shipclassdata.mainGunsCalibre.ToString() + "\" Shells";
                // Live counts come from the vessel's gun and torpedo sources through GetGunAmmo
                // and GetTorpAmmo, not from the class defaults.
                ammoSummary2.Text += GetGunAmmo(shipdata.parentVessel.gunSource);
            }
            if (shipclassdata.secGunsNumber > 0) {
                ammoSummary.Text += "\n" + shipclassdata.secGunsCalibre.ToString() + "\" Shells";
                ammoSummary2.Text += "\n" + GetGunAmmo(shipdata.parentVessel.secondaryGunSource);
            }
            if (shipclassdata.torpedoNumber > 0) {
                ammoSummary.Text += "\nTorpedoes";
                ammoSummary2.Text += "\n" + GetTorpAmmo(shipdata.parentVessel.torpedoSource);
            }

            dynamiccampaign.shipyardOnly.SetActive(false);
            float range = Vector3.Distance(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position, shipdata.parentVessel.transform.position);
            // A lastRangeGiven of -1 means no range has been shown yet. The first call computes
            // the modified distance, taking smoke and illumination into account, and stores it, so
            // reopening the panel shows the same figure.
            if (shipdata.lastRangeGiven != -1) {
                range = shipdata.lastRangeGiven;
            } else {
                range = GetModifiedDistance(range, 000, shipdata.parentVessel.damagesystem.isSmoking, shipdata.isIlluminated);
                shipdata.lastRangeGiven = range;
            }
            navData.Text = "\n";
            navData.Text += string.Format("{0:0.0}", GetVesselSpeed(shipdata.parentVessel)) + "kn";
            // A range of 0 leaves the figure out. Otherwise it is scaled by the two constants and
            // formatted with at least four digits: a range of 2 gives 601.04, shown as "0,601".
            if (range != 0) {
                navData.Text += "  " + string.Format("{0:0,000}", range*75.13f*4);
            }
            // Smoke replaces the whole nav readout only for vessels of the other navy; the
            // player's own ships keep speed and range.
            if (targetInfo.Text == "Smoke" && shipdata.parentVessel.whichNavy != GameDataManager.playerNavy) {
                navData.Text = "Smoke";
            }
            if (shipdata.parentVessel.whichNavy != GameDataManager.playerNavy) {
                dynamiccampaign.xpBars[0].gameObject.SetActive(false);
                dynamiccampaign.xpBars[1].gameObject.SetActive(false);
                // With options setting 3 on, enemy ships show no ammunition or damage icon. The
                // method returns before the damage roster is cleared or rebuilt.
                if (gamedatamanager.optionsSettings[3]) {
                    ammoSummary.Text = string.Empty;
                    ammoSummary2.Text = string.Empty;
                    damageReportIcon.SetActive(false);
                    return;
                }
            } else {
                dynamiccampaign.xpBars[0].gameObject.SetActive(true);
                dynamiccampaign.xpBars[1].gameObject.SetActive(true);
                // Chain and campaign modes both show this ship's rank and its progress toward the
                // next rank. In mission mode neither branch runs, and bars 0 and 1 keep the values
                // they already had.
                if (GameDataManager.chainMode) {
                    dynamiccampaign.xpBars[0].Value = shipdata.shipXPRank;
                    dynamiccampaign.xpBars[1].Value = dynamiccampaign.uifunctions.GetShipXPProgress(shipdata.rosterIndex, dynamiccampaign.playerXP[shipdata.rosterIndex], dynamiccampaign.xpBars[0].Value);
                } else if (!GameDataManager.missionMode) {
                    dynamiccampaign.xpBars[0].Value = shipdata.shipXPRank;
                    dynamiccampaign.xpBars[1].Value = dynamiccampaign.uifunctions.GetShipXPProgress(shipdata.rosterIndex, dynamiccampaign.playerXP[shipdata.rosterIndex], dynamiccampaign.xpBars[0].Value);
                }
            }

            damageReportIcon.SetActive(true);
            int damagequeue = 0; 
            // Removes the previous ship's entries before the new roster is built, so entries from
            // different ships never mix.
            damageRoster.ClearList(true);
            // The number of true flags in damageArray sets the size of activeDamageObjects, so the
            // array holds exactly one slot per listed system.
            foreach (bool b in shipclassdata.damageArray) {
                if (b == true) {
                    damagequeue++;
                }
            }
            activeDamageObjects = new DamageRosterObject[damagequeue]; 
            int which = 0;
            Color color = new Color(0.05f,0.05f,0.05f,0.87f);
            // Walks the systems from the highest index down, so the roster lists them in reverse
            // index order. The which counter fills activeDamageObjects in that same order.
            for (int i = shipclassdata.damageArray.Length-1; i > -1; i--) {
                if (shipclassdata.damageArray[i]) {
                    // Entries come from the object pool instead of being instantiated, and are
                    // placed at this object's position before the scroll list takes them.
                    DamageRosterObject rosterobj = ObjectPoolManager.CreatePooled(damageRosterPrefab.gameObject, transform.position, Quaternion.identity).GetComponent<DamageRosterObject>();
                    rosterobj.systemName.Text = database.damageArrayNames[i];
                    // Indices 22-23 take torpedo names from the class record (an empty name gives
                    // plain "Torpedo"). Indices 12-19 become turrets, or "Deck Gun" on submarines.
                    // Indices 3-5 and 6-8 get fixed spotting and RADAR labels. Every other index
                    // keeps its database name.
                    if (i > 21 && i < 24) {
                        if (shipclassdata.torpedoNames[i-22] == string.Empty)
                            rosterobj.systemName.Text = "Torpedo";
                        else
                            rosterobj.systemName.Text = shipclassdata.torpedoNames[i-22] + " Torpedo"; 
                    } else if (i > 11 && i < 20) {
                        rosterobj.systemName.Text = shipclassdata.mainGunsNames[i-12] + " Turret";
                        if (shipclassdata.isSubmarine) {
                            rosterobj.systemName.Text = "Deck Gun";
                        }
                    }
                    else if (i > 2 && i < 6) {
                        if (i == 3) {
                            rosterobj.systemName.Text = "Main Spot";
                        }   else if (i == 4) {
                            rosterobj.systemName.Text = "Fore Spot";
                        }   else if (i == 5) {
                            rosterobj.systemName.Text = "Aft Spot";
                        }
                    } else if (i > 5 && i < 9) {
                        if (i == 6) {
                            rosterobj.systemName.Text = "Main RADAR";
                        }   else if (i == 7) {
                            rosterobj.systemName.Text = "Fore RADAR";
                        }   else if (i == 8) {
                            rosterobj.systemName.Text = "Aft RADAR";
                        }
                    }
                    // Per-system damage value 0 shows near-black at 87% alpha, 1 yellow, 2 or more
                    // orange, and any negative value red.
                    if (shipdata.parentVessel.damagesystem.damageArrayValues[i] == 0) {
                        rosterobj.damageToggle.SetColor(color);
                    }   else if (shipdata.parentVessel.damagesystem.damageArrayValues[i] == 1) {
                        rosterobj.damageToggle.SetColor(dynamiccampaign.colorYellow);
                    }   else if (shipdata.parentVessel.damagesystem.damageArrayValues[i] > 1) {
                        rosterobj.damageToggle.SetColor(dynamiccampaign.colorOrange);
                    }   else {
                        rosterobj.damageToggle.SetColor(dynamiccampaign.colorRed);
                    }
                    // On submarines, index 26 is renamed and recoloured from total hull damage:
                    // below 0.05 dark, below 0.3 yellow, below 0.6 orange, otherwise red. Total
                    // damage of 0.4 therefore shows orange.
                    if (i == 26 && shipclassdata.isSubmarine) {
                        rosterobj.systemName.Text = "Pressure Hull";
                        if (shipdata.parentVessel.vesselTotalDamage < 0.05f ) {
                            rosterobj.damageToggle.SetColor(color);
                        }    else if (shipdata.parentVessel.vesselTotalDamage < 0.3f ) {
                            rosterobj.damageToggle.SetColor(dynamiccampaign.colorYellow);
                        }    else if (shipdata.parentVessel.vesselTotalDamage < 0.6f ) {
                            rosterobj.damageToggle.SetColor(dynamiccampaign.colorOrange);
                        }    else {
                            rosterobj.damageToggle.SetColor(dynamiccampaign.colorRed);
                        }
                    } else if (i == 27) {
                        float temp = 1-shipdata.parentVessel.vesselTotalSuperstructureDamage;
                        if (temp > 0.85f ) {
                            rosterobj.damageToggle.SetColor(color);
                        }   else if (temp > 0.5f ) {
                            rosterobj.damageToggle.SetColor(dynamiccampaign.colorYellow);
                        }   else if (temp > 0.25f ) {
                            rosterobj.damageToggle.SetColor(dynamiccampaign.colorOrange);
                        }   else {
                            rosterobj.damageToggle.SetColor(dynamiccampaign.colorRed);
                        }
                    }
                    activeDamageObjects[which] = rosterobj;
                    damageRoster.AddItem(rosterobj.gameObject);
                    which++;
                }
            }
        }
    }
    /// <summary>
    /// Steps to the next class index and refreshes the shipyard model, class instances and
    /// availability date. The wrap point depends on options setting 15.
    /// </summary>
    void NextShip() {
        int integer = DynamicCampaign.currentShipToRender;
        int amount = 0;
        int startnum = 0;
        if (GameDataManager.playerNavy == 0) {
            amount = database.rnDatabaseShipData.Length-1;
        }   else {
            amount = database.kmDatabaseShipData.Length-1;
        }
        // With setting 15 off, amount equals the table length, so indices run from 0 to Length-1.
        // With it on, the cycle wraps one step earlier. For example, with 10 classes the index
        // goes 8 → 0 instead of 8 → 9.
        if (gamedatamanager.optionsSettings[15] == false) {
            amount++;
        }
        integer++;
        // Only exact equality wraps, so the index returns to startnum (0) the moment it reaches
        // amount.
        if (integer == amount) {
            integer = startnum;
        }
        DynamicCampaign.currentShipToRender = integer;
        GameDataManager.startRender = true;
        // The next-fifty counter goes back to 0 before the new class's instances are listed.
        dynamiccampaign.nextFifty = 0;
        NewShipyardShip();
        dynamiccampaign.PopulateShipClassInstances();
        dynamiccampaign.availableDate.Text = string.Empty;
        CheckShipDate();
    }
    /// <summary>
    /// Steps back one class index; stepping back from 0 wraps to the last index of the navy's
    /// render-order table. The same refresh sequence as NextShip follows.
    /// </summary>
    void PrevShip() {
        int integer = DynamicCampaign.currentShipToRender;
        int amount = 0;
        int startnum = 0;
        if (GameDataManager.playerNavy == 0) {
            amount = database.rnRenderOrder.Length-1;
        }   else {
            amount = database.kmRenderOrder.Length-1;
        }
        integer--;
        // Stepping back from 0 gives -1, which wraps to amount. With a render order of 10 entries,
        // that is index 9.
        if (integer < 0) {
            integer = amount;
        }
        DynamicCampaign.currentShipToRender = integer;
        GameDataManager.startRender = true;
        dynamiccampaign.nextFifty = 0;
        NewShipyardShip();
        dynamiccampaign.PopulateShipClassInstances();
        dynamiccampaign.availableDate.Text = string.Empty;
        CheckShipDate();
    }
}
