// The engine's part of the game's one scene: it makes the objects the scene held, as Unity would after
// loading it. One object tagged UIFunctionsObject carries UIFunctions and the managers; every scene reference
// a public field names gets a blank placeholder named after the field (art is not rebuilt); scene.txt holds
// the inspector values, the array lengths, the menu panels and the Resources assets. Ship prefabs are made
// from the class table, StreamingAssets/database.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scene
{
    /// <summary>
    /// Each type here becomes a component of the single UIFunctionsObject. Fill points any empty
    /// field of one of these types at that component. A game type left out of this list stays null
    /// in other scripts' fields unless scene.txt names it.
    /// </summary>
    static readonly Type[] managers =
    {
        typeof(UIFunctions), typeof(GameDataManager), typeof(LevelLoadManager), typeof(OptionsManager), typeof(KeyBindManager),
        typeof(UIPanelManager), typeof(AircraftManager), typeof(DynamicCampaign), typeof(DynamicCampaignData), typeof(MissionManager),
        typeof(Database), typeof(CombatAI), typeof(DynamicCampaignShipInfo), typeof(SkyObjectCenterer), typeof(TacticalMap),
    };

    /// <summary>
    /// The UIFunctionsObject of the current build. Button and the widget lines make it the receiver
    /// of button methods.
    /// </summary>
    static GameObject main;
    /// <summary>
    /// Taken once, at the first Build: every static field of the game's assembly that is neither
    /// const nor readonly, with arrays cloned so that later writes into them don't change the
    /// snapshot.
    /// </summary>
    static Dictionary<FieldInfo, object> firstStatics;
    /// <summary>
    /// Keyed by "Type.field", and holds the raw text to the right of " = " on that scene.txt line.
    /// </summary>
    static Dictionary<string, string> values;
    /// <summary>
    /// Objects of the scene by name, so that one name always gives one object. While panel, screen
    /// and button lines are read, the extra key "panel" holds the panel that the next buttons sit
    /// on.
    /// </summary>
    static readonly Dictionary<string, object> made = new Dictionary<string, object>();
    /// <summary>
    /// Components waiting for Fill, each with the transform that new objects for its fields hang
    /// under. A null transform makes those objects top-level and registers them in made by name.
    /// </summary>
    static readonly Queue<(Component, Transform)> toFill = new Queue<(Component, Transform)>();

    /// <summary>
    /// Public, so a host can point Build at another data file before calling it.
    /// </summary>
    public static string DataFile = Path.Combine(AppContext.BaseDirectory, "scene.txt");

    // Builds the scene afresh and returns the UIFunctions object; its scripts wake now and start on the first frame.
    public static GameObject Build()
    {
        // Drops the last scene's objects, resources, coroutines, input, clock and physics
        // contacts, so nothing of the old scene gets messages.
        EngineLoop.Clear();
        // A new scene starts as a new run does: the game's statics take their first values again.
        if (firstStatics == null)
            firstStatics = typeof(UIFunctions).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => Copy(f.GetValue(null)));
        // Restored values are copied again, so an array that the last run filled in place comes
        // back as it was first: GameDataManager.playervesselsonlevel is an empty Vessel array
        // again. Other references come back as the same instance.
        foreach (var first in firstStatics) first.Key.SetValue(null, Copy(first.Value));
        made.Clear();
        values = new Dictionary<string, string>();
        // Lines are trimmed, and blank and # lines are dropped. The same list is then scanned
        // several times, once per line kind, and each pass depends on the objects made by the
        // passes before it.
        var lines = File.ReadAllLines(DataFile).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToList();
        // The line is split at the first " = ", and a later line with the same key wins. For
        // example "A.b = x y" gives the key "A.b" and the value "x y".
        foreach (string l in lines.Where(l => l.Contains(" = ")))
            values[l.Substring(0, l.IndexOf(" = "))] = l.Substring(l.IndexOf(" = ") + 3);

        main = new GameObject("UIFunctionsObject") { tag = "UIFunctionsObject" };
        // Kept inactive while it is built, and activated only at the end of Build, after every
        // reference has been set.
        main.SetActive(false);
        // The managers are queued with no parent, so the objects made for their fields are
        // top-level and can be found by name.
        foreach (Type t in managers) toFill.Enqueue((main.AddComponent(t), null));
        UIPanel firstPanel = null;
        // Handles the panel, screen, button, toggle, resource and add lines. Widget, brings and
        // hides lines match none of these branches and are read in later passes.
        foreach (string l in lines.Where(l => !l.Contains(" = ") && !l.StartsWith("in ")))
        {
            // Splitting into at most three parts keeps the rest of the line in w[2]. "button Quit
            // Leave the game" gives an object named Quit, the method Quit and the text "Leave the
            // game".
            string[] w = l.Split(' ', 3);
            if (w[0] == "panel")
            {
                var panel = new GameObject(l.Substring(6)).AddComponent<UIPanel>();
                // Only the first panel line's panel starts active.
                panel.gameObject.SetActive(firstPanel == null);
                firstPanel = firstPanel ?? panel;
                // Registered both under its own name and as the current panel, so the button lines
                // that follow are parented to it.
                made["panel"] = made[panel.name] = panel.transform;
            }
            else if (w[0] == "screen")
            {
                // A screen reuses an object already made under that name, or makes one. It starts
                // hidden and becomes the parent of the buttons that follow.
                var screen = (GameObject)Shared(l.Substring(7), typeof(GameObject));
                screen.SetActive(false);
                made["panel"] = screen.transform;
            }
            else if (w[0] == "button" || w[0] == "toggle")
            {
                var button = Button(w[0] == "button" ? new GameObject(w[1]).AddComponent<UIButton>() : new GameObject(w[1]).AddComponent<UIStateToggleBtn>(), w[2], w[1], (Transform)made["panel"]);
                // Only toggles are registered by name, so an "@name" reference can reach a toggle
                // but not a plain button.
                if (w[0] == "toggle") made[w[1]] = button;
            }
            else if (w[0] == "resource")
            {
                // The first word after the path picks the kind. For Texture, only a named Texture
                // is made. For anything else, a GameObject named after the last path segment is
                // made, and every listed type except GameObject is added to it and queued for
                // Fill. "resource ui/flag X" gives an object named "flag".
                Type t = FindType(w[2].Split(' ')[0]);
                Texture texture = t == typeof(Texture) ? new Texture { name = w[1] } : null;
                GameObject asset = texture == null ? new GameObject(w[1].Substring(w[1].LastIndexOf('/') + 1)) : null;
                foreach (string c in w[2].Split(' ').Where(c => texture == null && c != "GameObject"))
                    toFill.Enqueue((asset.AddComponent(FindType(c)), asset.transform));
                // MakeAsset takes the object out of the scene, so Resources.Load with the full
                // path is the only way to reach it.
                EngineLoop.AddResource(w[1], (UnityEngine.Object)texture ?? asset);
            }
            else if (w[0] == "add")
            {
                // "add NAME TYPE" puts a script on the top-level object of that name, reusing it
                // if it already exists.
                GameObject on = Placeholder(typeof(GameObject), w[1], null) as GameObject;
                toFill.Enqueue((on.AddComponent(FindType(w[2])), on.transform));
            }
        }
        ShipPrefabs();
        // Munitions register their names in made before the fill loop, so "@usn_projectile" in
        // scene.txt resolves to that asset and not to a new empty object.
        Munitions();
        // Fill can queue more components (scripts on new objects, prefabs), and the loop runs
        // until none are left.
        while (toFill.Count > 0)
        {
            var (c, parent) = toFill.Dequeue();
            Fill(c, parent);
        }
        // "in NAME: a b c" reparents the named objects under NAME. This pass runs after filling,
        // so it can name objects that were made while fields were filled.
        foreach (string l in lines.Where(l => l.StartsWith("in ")))
        {
            Transform panel = ((GameObject)Shared(l.Substring(3, l.IndexOf(':') - 3), typeof(GameObject))).transform;
            foreach (string n in l.Substring(l.IndexOf(':') + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries))
                ((GameObject)Shared(n, typeof(GameObject))).transform.parent = panel;
        }
        // "brings METHOD: rest" sets bringsIn, and "hides METHOD: a b" sets hides, on every scene
        // button whose method is METHOD. The zone buttons are made after this pass, so these lines
        // never reach them.
        foreach (string l in lines.Where(l => l.StartsWith("brings ") || l.StartsWith("hides ")))
        {
            string[] w = l.Split(' ', 3);
            foreach (UIButton button in EngineLoop.Scene.Select(g => g.GetComponent<UIButton>()).Where(b => b != null && b.method == w[1].TrimEnd(':')))
                if (w[0] == "brings") button.bringsIn = w[2];
                else button.hides = w[2].Split(' ').Select(n => (GameObject)Shared(n, typeof(GameObject))).ToArray();
        }
        // The campaign map's zones are buttons that pick the zone.
        DynamicCampaign campaign = main.GetComponent<DynamicCampaign>();
        // campaignZones and zoneNames were set during filling. With no zoneNames value, Fill
        // leaves an empty array and no zone buttons are made. Each zone button carries its zone
        // index in Data.
        for (int i = 0; i < campaign.zoneNames.Length; i++)
            Button(new GameObject(campaign.zoneNames[i]).AddComponent<UIButton>(), campaign.zoneNames[i], "SelectZone", campaign.campaignZones.transform).Data = i;
        // "widget NAME field=value …" sets fields after everything else exists. A value can hold
        // no spaces, because the line is split on them.
        foreach (string l in lines.Where(l => l.StartsWith("widget ")))
        {
            // NAME, or PREFAB/PART for a part of a prefab.
            string[] path = l.Split(' ')[1].Split('/');
            GameObject widget = (GameObject)Shared(path[0], typeof(GameObject));
            // The part is searched for among all descendants, inactive ones included, and First
            // throws if none has that name.
            if (path.Length > 1) widget = widget.GetComponentsInChildren<Transform>(true).First(t => t.name == path[1]).gameObject;
            foreach (string[] p in l.Split(' ').Skip(2).Select(p => p.Split('=')))
            {
                // The field goes to the first component of the widget that declares a public field
                // with that name, and First throws when there is none.
                Component c = widget.GetComponents<Component>().First(c => c.GetType().GetField(p[0]) != null);
                FieldInfo f = c.GetType().GetField(p[0]);
                f.SetValue(c, Parse(p[1], f.FieldType, p[0], null));
                // Setting a method also aims the component's receiver field at the
                // UIFunctionsObject, so that component must have one.
                if (p[0] == "method") c.GetType().GetField("receiver").SetValue(c, main);
            }
        }
        // The panel manager starts on the first panel line's panel, or on null if scene.txt has
        // none.
        main.GetComponent<UIPanelManager>().CurrentPanel = firstPanel;
        EngineLoop.Loaded();
        main.SetActive(true);
        return main;
    }

    // A button of the scene: its text, the method it sends to the UIFunctions object, the panel it sits on.
    static UIButton Button(UIButton button, string text, string method, Transform panel)
    {
        button.Text = text;
        // Every scene button sends its method to the UIFunctionsObject.
        button.receiver = main;
        button.method = method;
        button.transform.parent = panel;
        return button;
    }

    // A ship prefab is art: a placeholder per class of database.txt, with the scripts and parts that the
    // ship scripts reach, its values from the class's row.
    static void ShipPrefabs()
    {
        // A header is expected as the first data line after each [rn] or [km] marker. [rn] gives
        // navy 0 and [km] gives navy 1, and lines before the first marker are skipped.
        string[] header = null;
        int navy = -1;
        foreach (string line in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "database.txt")).Select(l => l.Trim()))
        {
            if (line == "[rn]" || line == "[km]") { navy = line == "[rn]" ? 0 : 1; header = null; }
            else if (navy < 0 || line.Length == 0 || line.StartsWith("#")) continue;
            else if (header == null) header = line.Split('|');
            else
            {
                // Cells are paired with header names by position, and Zip stops at the shorter
                // list, so a short row simply lacks the trailing keys.
                var row = header.Zip(line.Split('|')).ToDictionary(p => p.First, p => p.Second);
                // Each class is reachable only through Resources.Load("ships/" + name).
                EngineLoop.AddResource("ships/" + row["name"], Ship(row, navy));
            }
        }
    }

    static GameObject Ship(Dictionary<string, string> row, int navy)
    {
        var ship = new GameObject(row["name"]) { layer = 13 };
        Transform t = ship.transform;
        var vessel = ship.AddComponent<Vessel>();
        var data = ship.AddComponent<ShipData>();
        var damage = ship.AddComponent<DamageSystem>();
        ship.AddComponent<AudioSource>();
        ship.AddComponent<SetCameraTarget>();
        var box = ship.AddComponent<BoxCollider>();
        // Database lengths are divided by 300.52 to get scene units: a length of 200 gives 0.6655,
        // so the height is max(0.045, 0.0898) = 0.0898, and a length of 100 gives 0.3328, whose
        // 0.0449 is lifted to 0.045.
        float length = float.Parse(row["length"], CultureInfo.InvariantCulture) / 300.52f, beam = float.Parse(row["beam"], CultureInfo.InvariantCulture) / 300.52f;
        // The hull about the waterline, standing above it by 0.135 of its length and no less than 0.045 (a boat to its
        // raised periscope): a sight line at the waterline meets it afloat, flooded to its deck or at periscope depth.
        bool boat = row["isSubmarine"] == "true";
        const float leastHull = 0.045f;
        float height = boat ? 0.11f : Math.Max(leastHull, length * 0.135f);
        box.size = new Vector3(beam, 2 * height, length);
        // Every column that names a ShipData field (other than a string[] field) is converted with
        // invariant culture. Other columns are ignored, and a value that can't be converted
        // throws.
        foreach (var cell in row)
        {
            FieldInfo f = typeof(ShipData).GetField(cell.Key);
            if (f != null && f.FieldType != typeof(string[])) f.SetValue(data, Convert.ChangeType(cell.Value, f.FieldType, CultureInfo.InvariantCulture));
        }
        data.parentVessel = damage.parentVessel = vessel;
        // These are set after the column loop, so they override any column of the same name.
        data.hasGuns = int.Parse(row["mainGunsNumber"]) > 0;
        data.isAircraftCarrier = row["shipDesignation"] == "CV";
        data.isEscortCarrier = row["shipDesignation"] == "CVE";
        data.instanceOfFlag = -1;
        vessel.whichNavy = navy;
        vessel.shipData = data;
        vessel.damagesystem = damage;
        vessel.vesselRigidbody = ship.AddComponent<Rigidbody>();
        vessel.hasGuns = data.hasGuns;
        vessel.hasSecondaryGuns = int.Parse(row["secGunsNumber"]) > 0;
        vessel.hasTorpedoes = int.Parse(row["torpedoNumber"]) > 0;
        vessel.isSubmarine = data.isSubmarine;
        vessel.hasAirWings = data.isCarrier;
        string[] compartments = { "11", "12", "21", "22", "31", "32", "41", "42", "51", "52" };
        // There are ten compartments in five pairs, at x = ±beam/4 and z from 2/5 of the length
        // forward to 2/5 aft in steps of length/5. For i = 0..9, i / 2 gives 0,0,1,1,…,4,4, so z =
        // 2L/5, 2L/5, L/5, …, −2L/5.
        vessel.bouyancyCompartments = compartments.Select((name, i) =>
        {
            var c = Part<Compartment>(name, t, new Vector3((i % 2 - 0.5f) * beam / 2, 0, (2 - i / 2) * length / 5));
            c.activeVessel = vessel;
            return c;
        }).ToArray();
        // The hull markers sit at the deck edge, under its top (a boat's under its periscope, at the least hull's): the ship
        // sinks once flooding takes them under (Vessel.FixedUpdate).
        float deck = (boat ? leastHull : height) - 0.02f;
        vessel.bMarkers = new[] { Part<Transform>("BF", t, new Vector3(0, deck, length / 2)), Part<Transform>("BA", t, new Vector3(0, deck, -length / 2)),
            Part<Transform>("BP", t, new Vector3(-beam / 2, deck, 0)), Part<Transform>("BS", t, new Vector3(beam / 2, deck, 0)) };
        vessel.vesselRigidbody.drag = 2f;
        // The three fires sit at z = L/3, 0 and −L/3.
        damage.fires = Enumerable.Range(0, 3).Select(i => Part<ParticleSystem>("fire" + i, t, new Vector3(0, 0.02f, (1 - i) * length / 3))).ToArray();
        damage.hullDimensions = new Vector4(0.05f, -0.02f, length / 2, -length / 2);
        // A trigger of the same size as the hull box, at the ship's centre.
        BoxCollider handle = Part<BoxCollider>("Select Handle", t, Vector3.zero);
        handle.size = box.size;
        handle.isTrigger = true;
        // The mast keeps upright and its radar turns.
        Part<Radar>("radar", Part<HorizontalBillboard>("mast", t, Vector3.up * 0.03f).transform, Vector3.up * 0.01f);
        vessel.wakeBends = new[] { Part<Bend>("wakeBend0", t, Vector3.zero), Part<Bend>("wakeBend1", t, Vector3.zero) };
        if (vessel.hasGuns) vessel.gunSource = Guns(row["mainGunsNames"].Split(';'), int.Parse(row["mainGunsNumber"]), row["mainGunsCalibre"], false, t);
        // Secondaries always have two mounts, P and S, whatever the row lists.
        if (vessel.hasSecondaryGuns) vessel.secondaryGunSource = Guns(new[] { "P", "S" }, int.Parse(row["secGunsNumber"]), row["secGunsCalibre"], true, t);
        // A ship with no main battery holds its secondary battery as its guns, which name the gun actions.
        if (!vessel.hasGuns) vessel.gunSource = vessel.secondaryGunSource;
        // Every ship gets a TorpedoSource, but its launcher data is only set when the row has
        // torpedoes.
        var torpedoes = Part<TorpedoSource>("torpedoes", t, Vector3.zero);
        vessel.torpedoSource = torpedoes;
        if (vessel.hasTorpedoes)
        {
            string[] launchers = row["torpedoNames"].Split(';');
            // Submarines fire from bow ("torpf") and stern ("torpr") tubes, surface ships from mounts that train to either beam ("torpd").
            torpedoes.torpedoLaunchers = launchers.Select((name, i) => Part<Transform>(vessel.isSubmarine ? (i == 0 ? "torpf" : "torpr") : "torpd", torpedoes.transform, new Vector3((i % 2 - 0.5f) * beam / 2, 0.01f, 0))).ToArray();
            // Tubes are split evenly by integer division: 10 torpedoes over 4 launchers gives 2
            // each, so 8 in all.
            torpedoes.numberOfTubes = launchers.Select(_ => int.Parse(row["torpedoNumber"]) / launchers.Length).ToArray();
            torpedoes.numberOfLoadedTubes = new int[launchers.Length];
            torpedoes.torpedoReloadStatus = new int[launchers.Length];
            torpedoes.turnsToReload = launchers.Select(_ => 3).ToArray();
            torpedoes.torpedoSpeed = 40f;
            torpedoes.torpedoRange = 9000f;
        }
        if (vessel.isSubmarine)
        {
            vessel.submarineFunctions = Part<SubmarineFunctions>("submarine", t, Vector3.zero);
            vessel.submarineFunctions.parentVessel = vessel;
        }
        if (vessel.hasAirWings)
        {
            vessel.airwingsource = Part<AirwingSource>("airwing", t, Vector3.zero);
            // One aircraft in the wing per 12 aircraft in the row, and never fewer than one: 30
            // gives 2 and 8 gives 1.
            vessel.airwingsource.wingSize = Math.Max(1, int.Parse(row["numberofAircraft"]) / 12);
            Array.Fill(vessel.airwingsource.wing1Loadouts, true);
        }
        data.hasAAA = true;
        // For example, 8 secondary and 9 main barrels give 2 + 4 + 2.25 = 8.25.
        data.antiAircraftValues.x = 2 + int.Parse(row["secGunsNumber"]) / 2f + int.Parse(row["mainGunsNumber"]) / 4f;
        // Every game script on the ship and on its parts is filled with its own transform as
        // parent. Values set above survive Fill, because Fill keeps non-null fields, unless
        // scene.txt gives Type.field, which always wins.
        foreach (MonoBehaviour c in ship.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.GetType().Assembly == typeof(UIFunctions).Assembly))
            toFill.Enqueue((c, c.transform));
        return ship;
    }

    // Munitions are art too: shells, torpedoes and depth-charge patterns of both navies, each with its blast.
    // The scene data hands them to the scripts by name (@usn_projectile, …).
    static void Munitions()
    {
        foreach (var (name, navy) in new[] { ("usn_projectile", 0), ("ijn_projectile", 1) })
        {
            // Shells use weaponType 1 and mass 0.1. Each is taken out of the scene but stays
            // reachable by name through made.
            Projectile shell = Munition(name, navy, 1, 0.1f);
            made[name] = EngineLoop.MakeAsset(shell.gameObject);
        }
        foreach (var (name, navy) in new[] { ("usn_torpedo", 0), ("ijn_torpedo", 1) })
        {
            // Torpedoes use weaponType 0 and mass 1, so their collider tag marks them as
            // torpedoes.
            Projectile torpedo = Munition(name, navy, 0, 1f);
            torpedo.projectileCalibre = 21f;
            made[name] = EngineLoop.MakeAsset(torpedo.gameObject);
        }
        foreach (var (name, navy, kind, count) in new[] { ("usn_depthcharges", 0, "DC", 6), ("usn_hedgehog", 0, "HH", 24), ("usn_squid", 0, "SQ", 6), ("ijn_depthcharges", 1, "DC", 6) })
        {
            var pattern = new GameObject(name).AddComponent<Projectile_DepthCharge>();
            pattern.isArray = true;
            pattern.whichNavy = navy;
            pattern.isDC = kind == "DC";
            pattern.isHH = kind == "HH";
            pattern.isSQ = kind == "SQ";
            pattern.sinkSpeed = 0.1f;
            pattern.chargeObjects = Enumerable.Range(0, count).Select(i =>
            {
                // A hedgehog's charges fall in a ring about its aiming point, the others together.
                float ring = kind == "HH" ? 0.07f : 0f;
                // Charge names alternate between depthcharge1 and depthcharge2. The angle steps by
                // 0.2618 radians, and 24 × 0.2618 ≈ 6.28, so the 24 hedgehog charges go once round
                // the ring; with ring 0, all other charges sit at the centre.
                var charge = Part<Projectile_DepthCharge>("depthcharge" + (i % 2 + 1), pattern.transform, new Vector3(Mathf.Sin(i * 0.2618f) * ring, 0, Mathf.Cos(i * 0.2618f) * ring));
                charge.whichNavy = navy;
                charge.blastzone = Blast(charge.transform);
                charge.blastzone.depthCharge = charge;
                // The charges are queued before their pattern, so they are filled first.
                toFill.Enqueue((charge, charge.transform));
                return charge;
            }).ToArray();
            toFill.Enqueue((pattern, pattern.transform));
            made[name] = EngineLoop.MakeAsset(pattern.gameObject);
        }
        // Aircraft ordnance: bombs burst where they fall, an aerial torpedo turns into a torpedo in the water.
        var aerialWater = Munition("usn_aerial_water_torpedo", 0, 0, 1f);
        aerialWater.projectileCalibre = 21f;
        aerialWater.isLandBased = true;
        aerialWater.torpedoSpeed = 40f;
        // It dives to a ship's torpedo depth, and runs once there (Projectile.Update).
        aerialWater.runDepth = 999.98f;
        aerialWater.torpdepthdirection = -1;
        made[aerialWater.name] = EngineLoop.MakeAsset(aerialWater.gameObject);
        // All five are US-navy weapons with mass 0.1. Bombs and rockets use weaponType 4 and the
        // aerial torpedo uses 3, so their tags mark them as neither shell nor torpedo. Each holds
        // the water torpedo in its Torpedo field.
        foreach (var (name, weaponType, calibre) in new[] { ("usn_bomb", 4, 10f), ("usn_aerial_torpedo", 3, 21f), ("usn_heavy_bomb", 4, 16f), ("usn_ap_bomb", 4, 14f), ("usn_rockets", 4, 5f) })
        {
            Projectile ordnance = Munition(name, 0, weaponType, 0.1f);
            ordnance.projectileCalibre = calibre;
            ordnance.Torpedo = aerialWater.gameObject;
            made[name] = EngineLoop.MakeAsset(ordnance.gameObject);
        }
        foreach (var (name, navy) in new[] { ("usn_aircraft bomb", 0), ("ijn_aircraft bomb", 1) })
        {
            var aircraft = new GameObject(name).AddComponent<Aircraft>();
            aircraft.whichNavy = navy;
            aircraft.startcameradist = 3f;
            // Aircraft fly without gravity, in a 0.03 box.
            aircraft.gameObject.AddComponent<Rigidbody>().useGravity = false;
            aircraft.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.03f;
            toFill.Enqueue((aircraft, aircraft.transform));
            made[name] = EngineLoop.MakeAsset(aircraft.gameObject);
        }
        var launched = new GameObject("launched_aircraft").AddComponent<LaunchAircraft>();
        launched.gameObject.AddComponent<Rigidbody>();
        launched.catapultHeight = 0.02f;
        made[launched.name] = EngineLoop.MakeAsset(launched.gameObject);

        // A smoke screen: the smoke, and a wall on layer 19 that sight lines stop at.
        var smoke = new GameObject("smokescreen").AddComponent<ParticleSystem>();
        // The wall is a child of the smoke, so MakeAsset takes both out of the scene together.
        var wall = Part<BoxCollider>("smokewall", smoke.transform, Vector3.zero);
        wall.gameObject.layer = 19;
        wall.size = new Vector3(0.3f, 0.2f, 1.5f);
        made["smokescreen"] = EngineLoop.MakeAsset(smoke.gameObject);
    }

    /// <summary>
    /// Shared setup for every Projectile-based munition. The projectile and its collider tag point
    /// at the same blast zone, and the blast zone points back at the projectile.
    /// </summary>
    static Projectile Munition(string name, int navy, int weaponType, float mass)
    {
        var munition = new GameObject(name).AddComponent<Projectile>();
        munition.weaponType = weaponType;
        munition.whichNavy = navy;
        munition.projectileDamageModifier = 1f;
        var body = munition.gameObject.AddComponent<Rigidbody>();
        body.mass = mass;
        body.useGravity = false;
        munition.projectilebody = body;
        munition.projectileaudio = munition.gameObject.AddComponent<AudioSource>();
        munition.shellbox = munition.gameObject.AddComponent<BoxCollider>();
        munition.shellbox.size = Vector3.one * 0.01f;
        munition.shellbox.isTrigger = true;
        var tag = munition.gameObject.AddComponent<Projectile_Collider>();
        tag.isShell = weaponType == 1;
        tag.isTorpedo = weaponType == 0;
        munition.blastzone = tag.blastzone = Blast(munition.transform);
        munition.blastzone.projectile = munition;
        toFill.Enqueue((munition, munition.transform));
        return munition;
    }

    static Blastzone Blast(Transform munition)
    {
        // A child named blastzone, holding a trigger sphere of radius 0.01.
        var blast = Part<Blastzone>("blastzone", munition, Vector3.zero);
        blast.collisionvolume = blast.gameObject.AddComponent<SphereCollider>();
        blast.collisionvolume.isTrigger = true;
        blast.collisionvolume.radius = 0.01f;
        return blast;
    }

    static T Part<T>(string name, Transform parent, Vector3 position) where T : Component
    {
        var part = new GameObject(name);
        part.transform.parent = parent;
        part.transform.localPosition = position;
        // When a Transform is asked for, the new object's own transform is returned rather than a
        // second one added.
        return typeof(T) == typeof(Transform) ? (T)(Component)part.transform : part.AddComponent<T>();
    }

    static GunSource Guns(string[] mounts, int barrels, string calibre, bool secondary, Transform ship)
    {
        var guns = Part<GunSource>(secondary ? "secondaryGuns" : "mainGuns", ship, Vector3.zero);
        guns.isSecondary = secondary;
        guns.gunCalibre = float.Parse(calibre, CultureInfo.InvariantCulture);
        // Mounts are spread along z from +0.15 to −0.15 whatever the hull's length. With 4 mounts
        // the offsets are 0.1125, 0.0375, −0.0375 and −0.1125.
        guns.gunMounts = mounts.Select((name, i) => Part<Transform>(name, guns.transform, new Vector3(0, 0.01f, (0.5f - (i + 0.5f) / mounts.Length) * 0.3f))).ToArray();
        guns.gunBarrels = guns.gunMounts.Select(m => Part<Transform>("barrel", m, Vector3.zero)).ToArray();
        guns.muzzleFlashes = guns.gunBarrels.Select(b => Part<Transform>("muzzle", b, Vector3.forward * 0.01f)).ToArray();
        // Only a main battery gets a range finder.
        guns.rangeFinders = secondary ? new Transform[0] : new[] { Part<Transform>("rf0", guns.transform, Vector3.up * 0.02f) };
        // Barrels per mount = max(1, barrels / mounts): 9 over 3 gives 3 each, while 2 over 4
        // gives 1 each, 4 in all. The clone below starts every mount fully loaded, in an array of
        // its own.
        guns.numberOfBarrels = mounts.Select(_ => Math.Max(1, barrels / mounts.Length)).ToArray();
        guns.numberOfLoadedBarrels = (int[])guns.numberOfBarrels.Clone();
        guns.gunsReloadStatus = new int[mounts.Length];
        guns.turnsToReload = mounts.Select(_ => 1).ToArray();
        guns.barrelDistance = mounts.Select(_ => 0.002f).ToArray();
        // Mounts forward of amidships bear anywhere but astern, those aft anywhere but ahead.
        guns.trainAngles = mounts.Select((_, i) => mounts.Length > 1 && i >= mounts.Length / 2 ? new Vector3(-30, 30, 180) : new Vector3(-150, 150, 0)).ToArray();
        // Muzzle velocity and reach grow with calibre; the shells fall at 1.6 units a second squared.
        guns.fireForce = 6f + guns.gunCalibre * 0.4f;
        // Calibre 14 gives fireForce 11.6 and maxRange 11.6² / 1.6 = 84.1.
        guns.maxRange = guns.fireForce * guns.fireForce / 1.6f;
        guns.elevationRange = new Vector2(-5f, 40f);
        return guns;
    }

    /// <summary>
    /// Only arrays are copied, and only one level deep. Their elements and all other values come
    /// back as the same instance.
    /// </summary>
    static object Copy(object o) { return o is Array a ? a.Clone() : o; }

    static Type FindType(string name)
    {
        // The game's assembly is searched first, then UnityEngine.NAME, then UIPanel's assembly.
        // An unknown name throws, and Build stops.
        return typeof(UIFunctions).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name)
               ?? typeof(UIPanel).Assembly.GetType(name) ?? throw new ArgumentException("no type " + name);
    }

    // What Unity's loading gives a script's public fields: the inspector's values, its references, empty arrays and strings.
    static void Fill(Component c, Transform parent)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // The key uses the declaring class, so an inherited field is set by the base class's
            // line, and that line applies to every subclass.
            string key = f.DeclaringType.Name + "." + f.Name;
            // Fields declared by engine classes are skipped unless scene.txt names them.
            if (f.DeclaringType.Assembly != typeof(UIFunctions).Assembly && !values.ContainsKey(key)) continue;
            Type t = f.FieldType;
            if (values.TryGetValue(key, out string v))
                f.SetValue(c, v == "none" ? null : v == "self" ? c.gameObject.GetComponent(t) : v.StartsWith("@") && !t.IsArray ? Shared(v.Substring(1), t) : v == "new" ? Placeholder(t, f.Name, parent) : v.StartsWith("prefab") && !t.IsArray ? Prefab(f.Name, v) : Parse(v, t, f.Name, parent));
            else if (f.GetValue(c) is Array a && a.Length > 0 && typeof(UnityEngine.Object).IsAssignableFrom(t.GetElementType()) && t.GetElementType().Assembly != typeof(UIFunctions).Assembly)
            {
                // Only empty slots are filled, each with a new object named after the field and
                // its index, such as guns0 and guns1.
                for (int i = 0; i < a.Length; i++) if (a.GetValue(i) == null) a.SetValue(Placeholder(t.GetElementType(), f.Name + i, parent), i);
            }
            else if (f.GetValue(c) != null) continue;
            else if (t == typeof(string)) f.SetValue(c, "");
            else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
            else if (managers.Contains(t)) f.SetValue(c, main.GetComponent(t));
            else if (t.IsSubclassOf(typeof(UnityEngine.Object)) && t.Assembly != typeof(UIFunctions).Assembly) f.SetValue(c, Placeholder(t, f.Name, parent));
        }
    }

    // An asset the scene hands a script: an object with these scripts and their parts, out of the scene.
    static GameObject Prefab(string name, string v)
    {
        // "prefab A B" builds an asset holding scripts A and B, named after the field. Registering
        // it under the field's name means a later prefab for a field with the same name replaces
        // it in made.
        var asset = new GameObject(name);
        foreach (string script in v.Split(' ').Skip(1))
            toFill.Enqueue((asset.AddComponent(FindType(script)), asset.transform));
        made[name] = asset;
        return EngineLoop.MakeAsset(asset);
    }

    // The object the scene holds under that name, seen as a t (a component is added where the object lacks it).
    static object Shared(string name, Type t)
    {
        // A missing name gets a new top-level object, which Placeholder registers, so the next
        // lookup of that name returns the same one.
        if (!made.TryGetValue(name, out object o)) o = Placeholder(t, name, null);
        if (t.IsInstanceOfType(o)) return o;
        GameObject go = o as GameObject ?? ((Component)o).gameObject;
        // A found object of the wrong kind is converted: to its GameObject, to its Transform, or
        // to its component of type t, which is added when it is missing.
        return t == typeof(GameObject) ? go : t == typeof(Transform) ? go.transform : go.GetComponent(t) ?? go.AddComponent(t);
    }

    static object Placeholder(Type t, string name, Transform parent)
    {
        // A top-level request for a name already made returns that object, so one name never
        // yields two top-level objects.
        if (parent == null && made.ContainsKey(name) && (made[name] is GameObject || made[name] is Component || t.IsInstanceOfType(made[name])))
            return Shared(name, t);
        object o;
        if (t == typeof(GameObject) || t.IsSubclassOf(typeof(Component)))
        {
            var go = new GameObject(name);
            go.transform.parent = parent;
            Component c = t == typeof(GameObject) ? null : t == typeof(Transform) ? go.transform : go.AddComponent(t);
            // A UIPanel made here starts hidden.
            if (c is UIPanel) go.SetActive(false);
            // Each renderer gets a material of its own, named after it.
            if (c is Renderer r) r.sharedMaterial = new Material { name = name };
            if (c != null && t.Assembly == typeof(UIFunctions).Assembly) toFill.Enqueue((c, go.transform));
            o = (object)c ?? go;
        }
        else o = Activator.CreateInstance(t);
        if (o is UnityEngine.Object u) u.name = name;
        // Objects made under a parent are not registered, so a prefab's parts stay private to it.
        if (parent == null) made[name] = o;
        return o;
    }

    static object Parse(string v, Type t, string name, Transform parent)
    {
        if (t.IsArray)
        {
            Type e = t.GetElementType();
            // "[3]" for an int[] gives three zeros.
            if (v.StartsWith("[") && !typeof(UnityEngine.Object).IsAssignableFrom(e)) return Array.CreateInstance(e, int.Parse(v.Trim('[', ']')));
            // "prefab A;prefab B" gives one asset per part, all named after the field.
            if (v.StartsWith("prefab")) return v.Split(';').Select(p => Prefab(name, p.Trim())).ToArray();
            if (v.StartsWith("@"))
            {
                string[] names = v.Split(';');
                Array shared = Array.CreateInstance(e, names.Length);
                for (int i = 0; i < names.Length; i++) shared.SetValue(Shared(names[i].Trim().Substring(1), e), i);
                return shared;
            }
            // An array of engine objects given a number gets that many new objects: "2" or "[2]"
            // for a field "shells" gives shells0 and shells1.
            if (typeof(UnityEngine.Object).IsAssignableFrom(e))
            {
                Array refs = Array.CreateInstance(e, int.Parse(v.Trim('[', ']')));
                for (int i = 0; i < refs.Length; i++) refs.SetValue(Placeholder(e, name + i, parent), i);
                return refs;
            }
            // Any other array value is a ;-separated list, and each item is parsed as one element.
            string[] parts = v.Split(';');
            Array a = Array.CreateInstance(e, parts.Length);
            for (int i = 0; i < parts.Length; i++) a.SetValue(Parse(parts[i].Trim(), e, name, parent), i);
            return a;
        }
        if (t == typeof(string)) return v;
        // A SpriteText value becomes a new SpriteText object showing that text.
        if (t == typeof(SpriteText)) { var text = (SpriteText)Placeholder(t, name, parent); text.Text = v; return text; }
        if (t == typeof(Color32))
        {
            // Color32 takes four space-separated bytes, such as "255 0 0 255".
            byte[] p = v.Split(' ').Select(byte.Parse).ToArray();
            return new Color32(p[0], p[1], p[2], p[3]);
        }
        if (t == typeof(Color))
        {
            float[] p = v.Split(' ').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            // Color takes three or four floats, and alpha defaults to 1.
            return new Color(p[0], p[1], p[2], p.Length > 3 ? p[3] : 1);
        }
        if (t == typeof(Vector2) || t == typeof(Vector3))
        {
            float[] p = v.Split(' ').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return t == typeof(Vector2) ? (object)new Vector2(p[0], p[1]) : new Vector3(p[0], p[1], p[2]);
        }
        // Numbers and bools are read with invariant culture, so "0.5" is a half whatever the
        // machine's locale.
        return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
    }
}
