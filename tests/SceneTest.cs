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

    // A new run of the start: the scene built afresh and its first frame.
    protected void Restart()
    {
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

    public void Dispose() { Directory.Delete(dataPath, true); }
}
