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
}
