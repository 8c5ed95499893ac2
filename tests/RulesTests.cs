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
}
