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

    public void Dispose() { Directory.Delete(dataPath, true); }
}
