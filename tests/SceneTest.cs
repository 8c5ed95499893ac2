using System;
using System.IO;
using UnityEngine;

// A test that runs in the scene the start builds, with its own data folder.
public abstract class SceneTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());
    protected GameObject main;
    protected UIFunctions ui;

    protected SceneTest()
    {
        System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        Restart();
    }

    // A new run of the start: the scene built afresh and its first frame. Its random numbers come from `seed`, so a
    // test's outcome is certain.
    protected void Restart(int seed = 1)
    {
        System.Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", seed.ToString());
        main = Scene.Build();
        ui = main.GetComponent<UIFunctions>();
        EngineLoop.Frame(0.02f);
    }

    protected void Click(string method) { Program.Run(main, "click", method); }
    protected void Press(string button) { Program.Run(main, "press", button); }
    protected void Wait(float seconds) { EngineLoop.Run(seconds); }

    // The main texture of the material at PATH, read as the start's get reads a value.
    protected object MainTexture(string path)
    {
        var values = (System.Collections.IDictionary)Program.Get(main, path + ".values");
        return values.Contains("_MainTex") ? values["_MainTex"] : null;
    }

    protected Vessel Active { get { return GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot]; } }

    // Starts single mission `mission` (0 is the training battle: two destroyers against two torpedo boats),
    // on the Kriegsmarine's side if `axis`; unless `ai`, the enemy's turns pass without its ships acting.
    protected void StartMission(int mission, bool axis = false, bool ai = false)
    {
        Click("MissionSelect");
        for (int i = 0; i < mission; i++) Click("NextMission");
        if (axis) Click("PlayAxis");
        MissionManager.noAI = !ai;
        Click("LoadBattle");
        Wait(0.1f);
    }

    // The move phase passed with the ship stopped, so the weapon phase comes next.
    protected void HoldStill()
    {
        for (int i = 0; i < 3; i++) Click("DecreaseTelegraph");
        Press("FIRE/Do Action");
        Wait(6f);
    }

    // Lays the guns as the player does, dragging the bearing tape onto the target and the range tape onto the
    // elevation that reaches `range` times its distance.
    protected void Aim(Vessel target, float velocity, float range = 1f)
    {
        Vector3 to = target.transform.position - Active.transform.position;
        float bearing = Mathf.Repeat(Quaternion.LookRotation(to).eulerAngles.y - Active.transform.eulerAngles.y + 180f, 360f) - 180f;
        Drag("grabBox2", -bearing / 767.26f - ui.tapeBearingSolution.GetTextureOffset("_MainTex").y, ui.factorx);
        float distance = new Vector3(to.x, 0, to.z).magnitude * range;
        float elevation = 0.5f * (float)System.Math.Asin(1.6f * distance / (velocity * velocity)) * Mathf.Rad2Deg;
        Drag("grabBox", (elevation + 0.3054f) / 63.991f - ui.tapeRange.GetTextureOffset("_MainTex").y, ui.factor);
    }

    // In the weapon phase, the first enemy ship is put 10 units ahead of the active ship or abeam, and a salvo is laid
    // at `range` times its distance.
    protected Vessel SalvoAt(bool ahead, float range = 1f)
    {
        HoldStill();
        Vessel target = GameDataManager.enemyvesselsonlevel[0];
        target.transform.position = Active.transform.position + (ahead ? Active.transform.forward : Active.transform.right) * 10f;
        Aim(target, Active.gunSource.fireForce, range);
        Press("FIRE/Do Action");
        return target;
    }

    void Drag(string box, float offset, float factor)
    {
        Program.Run(main, "set", box + " " + (offset * factor).ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    public void Dispose() { Directory.Delete(dataPath, true); }
}
