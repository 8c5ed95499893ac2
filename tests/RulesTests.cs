using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Rules of the first commit that need no missing class, run through the real components and frames.
public class RulesTests
{
    public RulesTests() { EngineLoop.Clear(); }

    [Fact]
    public void TextTableTranslatesListedPhrasesAndPassesOthersThrough()
    {
        Assert.Equal("设置目标", tpout.tout("Set Target"));
        Assert.Equal("Set target", tpout.tout("Set target"));
        Assert.Equal("                  六道木", tpout.tout("                  Abelia"));
        Assert.Equal("六道木", tpout.tout("Abelia"));
        Assert.Equal("Achilles", tpout.tout("Achilles"));
    }

    [Fact]
    public void OceanSnapsToItsGridOnceItLagsBehind()
    {
        var camera = new GameObject("camera");
        var tiling = camera.AddComponent<OceanTiling>();
        tiling.gridsize = 10;
        tiling.oceanposition = new GameObject("ocean").transform;
        tiling.oceanposition.position = new Vector3(0, 1000, 0);
        camera.transform.position = new Vector3(17.4f, 1000, 0);
        EngineLoop.Frame(0.02f);
        Assert.True(tiling.moved);
        Assert.Equal(new Vector3(20, 1000, 10), tiling.oceanposition.position);

        tiling.moved = false;
        camera.transform.position = new Vector3(21, 1000, 0);
        EngineLoop.Frame(0.02f);
        Assert.False(tiling.moved);
    }

    [Fact]
    public void SliderDisplayMapsValueOntoLength()
    {
        var go = new GameObject("marker");
        var display = go.AddComponent<SliderDisplay>();
        display.slider = new GameObject("slider").AddComponent<UISlider>();
        display.length = 10;
        display.slider.Value = 0.75f;
        EngineLoop.Frame(0.02f);
        Assert.Equal(new Vector3(5, 0, 0), go.transform.localPosition);
    }

    [Fact]
    public void CreditsScrollUpAndSnapBackAfterResetTime()
    {
        var scroll = new GameObject("credits").AddComponent<CreditScroll>();
        scroll.creditObject = new GameObject("text").transform;
        scroll.scrollSpeed = 1;
        scroll.resetTime = 1;
        EngineLoop.Run(0.5f);
        Assert.InRange(scroll.creditObject.localPosition.y, 0.45f, 0.55f);
        EngineLoop.Run(0.6f);
        Assert.InRange(scroll.creditObject.localPosition.y, 0f, 0.15f);
    }
}
