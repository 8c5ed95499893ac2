/*
 * Checks the main menu and options from a freshly started scene: the boot state, options saved to
 * options.dat and read back after Restart, cancelled options restoring the saved music, help pages
 * and the credit scroll, quitting, the link buttons, HUD edge offsets, and key presses outside and
 * inside a battle. Program.Show lists menu buttons as "Name: Label" strings, and Program.Run sends
 * set and press commands to main.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs of the start and the main menu, through the scene the start builds.
public class StartTests : SceneTest
{
    /// <summary>
    /// This is looked up on every access rather than cached, so after Restart it reads the
    /// component of the rebuilt scene.
    /// </summary>
    OptionsManager options { get { return main.GetComponent<OptionsManager>(); } }

    [Fact]
    public void BootShowsTheMainMenuWithDefaultOptions()
    {
        // Equal compares the whole sequence, so a menu button that is added, removed or reordered
        // fails here.
        Assert.Equal(new[] { "CampaignSelect: Start New Campaign", "ChainSelect: Mission Chains", "MissionSelect: Single Battle", "TrainingSelect: Training", "BringInOptionsMenu: Options / Help", "QuitApp: Quit" }, Program.Show());
        // 0.75 is the music volume when no options have been saved; later tests compare against it
        // to detect a restored value.
        Assert.Equal(0.75f, GameDataManager.currentmusicvolume);
        Assert.True(ui.music.isPlaying);
        Assert.True(ui.oceansound.isPlaying);
        Assert.False(OptionsManager.optionsPanel.activeSelf);
    }

    [Fact]
    public void AcceptedOptionsAreSavedAndLoadedByTheNextStart()
    {
        Click("BringInOptionsMenu");
        Assert.True(OptionsManager.optionsPanel.activeSelf);
        // The slider value reaches the playing music at once, before Accept, as the next line
        // checks.
        Program.Run(main, "set", "musicSlider 0.3");
        Assert.Equal(0.3f, ui.music.volume);
        // The state of optionsButtons[7] is read back after Restart as windOnShells, and
        // cetoDetailLevel's state 2 as LevelLoadManager's cetoOceanDetailLevel.
        options.optionsButtons[7].SetToggleState(1);
        options.cetoDetailLevel.SetToggleState(2);
        Click("AcceptOptions");
        // Accepting writes options.dat under dataPath and returns to the main menu.
        Assert.True(File.Exists(Path.Combine(dataPath, "options.dat")));
        Assert.Contains("CampaignSelect: Start New Campaign", Program.Show());

        // Restart builds the scene again, so these values can only have come from the saved file.
        Restart();
        Assert.Equal(0.3f, GameDataManager.currentmusicvolume);
        Assert.True(GameDataManager.windOnShells);
        Assert.Equal(2f, main.GetComponent<LevelLoadManager>().cetoOceanDetailLevel);
    }

    [Fact]
    public void CancelledOptionsKeepTheSavedValues()
    {
        Click("BringInOptionsMenu");
        // A volume of 0 stops the music rather than only muting it, and the isPlaying checks rely
        // on that.
        Program.Run(main, "set", "musicSlider 0");
        Assert.False(ui.music.isPlaying);
        Click("CancelOptions");
        // Cancel puts back the 0.75 saved by default and starts the music again.
        Assert.Equal(0.75f, ui.music.volume);
        Assert.True(ui.music.isPlaying);
        Assert.False(OptionsManager.optionsPanel.activeSelf);

        // Saved silent, music raised on the slider is silent again once cancelled.
        Click("BringInOptionsMenu");
        Program.Run(main, "set", "musicSlider 0");
        Click("AcceptOptions");
        Click("BringInOptionsMenu");
        Program.Run(main, "set", "musicSlider 0.5");
        Assert.True(ui.music.isPlaying);
        Click("CancelOptions");
        Assert.False(ui.music.isPlaying);
    }

    [Fact]
    public void HelpPagesOpenAndCloseAndCreditsScroll()
    {
        Click("BringInOptionsMenu");
        Click("BringInHelp");
        Assert.True(options.helpMenu.activeSelf);
        Click("HelpGunnery");
        // Each help page is an instantiated prefab, hence the "(Clone)" name, and closing it
        // removes it from the scene instead of hiding it.
        Assert.Equal("help_gunnery(Clone)", options.currentHelp.name);
        Assert.True(options.helpTemplate.activeSelf);
        Click("CloseHelpTemplate");
        Assert.DoesNotContain(EngineLoop.Scene, g => g.name == "help_gunnery(Clone)");
        Assert.True(options.helpMenu.activeSelf);

        Click("HelpCredits");
        Assert.Equal(0.75f, GameDataManager.currentmusicvolume);
        Transform credits = options.currentHelp.GetComponent<CreditScroll>().creditObject;
        EngineLoop.Run(1f);
        // One second of frames moves the credits to a local y between 19 and 21, which leaves room
        // for frame timing.
        Assert.InRange(credits.localPosition.y, 19f, 21f);
        Click("CloseHelpTemplate");
        Click("CloseHelp");
        Assert.True(OptionsManager.optionsPanel.activeSelf);
        Assert.False(options.helpMenu.activeSelf);
    }

    [Fact]
    public void QuitEndsTheRunAndQuitCleansTheSharedMaterials()
    {
        Assert.NotNull(MainTexture("UIFunctions.atlanticMap"));
        ui.hudmaterial.color = Color.red;
        Click("QuitApp");
        // QuitApp only requests the quit. EngineLoop.Quit carries it out, and only after that is
        // the shared map texture gone and the HUD material's colour reset to white.
        Assert.True(EngineLoop.quitRequested);
        EngineLoop.Quit();
        Assert.Null(MainTexture("UIFunctions.atlanticMap"));
        Assert.Equal(Color.white, ui.hudmaterial.color);
    }

    [Fact]
    public void LinksOpenTheirAddresses()
    {
        var output = new StringWriter();
        // The log is swapped for a StringWriter so the OpenURL line can be captured, and it is put
        // back in finally so a failed click does not leave later output going into the writer.
        EngineLoop.log = output;
        try { Click("OpenMelletorYouTube"); }
        finally { EngineLoop.log = Console.Out; }
        Assert.Contains("OpenURL: https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID/", output.ToString());
    }

    [Fact]
    public void HudSizeMovesTheScreenEdgesOutwardOnce()
    {
        // The edge shift comes from the screen's aspect ratio measured against 1.25: at 1280 by
        // 800 it is (1.6 - 1.25) * 180 = 63, so the left edge goes to -63 and the right edge to
        // +63.
        float offset = (1280f / 800f - 1.25f) * 180f;
        Assert.Equal(-offset, options.leftScreenObjects[0].position.x, 3);
        Assert.Equal(offset, options.rightScreenObjects[0].position.x, 3);
        Click("AcceptOptions");
        // Accepting the options again must not shift the edges a second time, so the left edge is
        // still at -63.
        Assert.Equal(-offset, options.leftScreenObjects[0].position.x, 3);
    }

    [Fact]
    public void KeysAreIgnoredOutsideABattleAndActInIt()
    {
        // The same key is pressed before and after StartMission, so the only difference between
        // the two results is whether a battle is running.
        Program.Run(main, "press", "Fine Tune");
        Assert.Equal("<  >", ui.fineTuneText.Text);

        StartMission(0);
        Program.Run(main, "press", "Fine Tune");
        Assert.Equal("<>", ui.fineTuneText.Text);
        Assert.Equal(-1140f, ui.factor);
    }
}
