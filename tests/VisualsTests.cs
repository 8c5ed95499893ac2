/*
 * Checks visual components in a running battle: the radar's spin rate, a mast billboard levelled
 * to its yaw alone, the rudder indicator following its slider, the night tint on splash particles,
 * and the height at which a hit raises its plume.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The visual components on the objects of the start's scene, run by frames as the engine runs them.
public class VisualsTests : SceneTest
{
    [Fact]
    public void AShipsRadarSpinsItsMastStaysUprightAndTheRudderIndicatorFollowsItsSlider()
    {
        StartMission(0);
        Radar radar = Active.GetComponentInChildren<Radar>();
        HorizontalBillboard mast = Active.GetComponentInChildren<HorizontalBillboard>();
        float turned = radar.transform.localEulerAngles.z;
        // The mast is tilted on all three axes; after one second only the 40 degree yaw should
        // remain.
        mast.transform.rotation = Quaternion.Euler(30, 40, 50);
        Wait(1f);
        // The radar turns 60 degrees in one second. Repeat wraps the difference, so a start near
        // 350 still gives 60.
        Assert.Equal(60f, Mathf.Repeat(radar.transform.localEulerAngles.z - turned, 360f), 0);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 40, 0), mast.transform.rotation) < 0.01f);

        Program.Run(main, "set", "RudderSlider 0.75");
        // A slider value of 0.75 puts the indicator 5 units along x.
        Assert.Equal(new Vector3(5, 0, 0), EngineLoop.Scene.First(g => g.name == "rudderIndicator").transform.localPosition);
    }

    [Fact]
    public void ASalvoAtNightThrowsSplashesInItsTintAndAHitRaisesAPlumeAtTheWater()
    {
        StartMission(10);
        Vessel target = SalvoAt(true);
        Wait(3f);
        Assert.True(target.vesselTotalDamage > 0f);
        // Spawned splash clones take Environment.whiteLevel as their particle start colour, and at
        // night that level is not white.
        Assert.Contains(EngineLoop.Scene, g => g.name.EndsWith("(Clone)") && g.GetComponent<SetParticleWhiteLevel>() != null && g.GetComponent<SetParticleWhiteLevel>().particle.startColor == Environment.whiteLevel);
        Assert.NotEqual(Color.white, Environment.whiteLevel);
        Assert.Contains(EngineLoop.Scene, g => g.name == "PlumeVerticle(Clone)" && g.transform.position.y == 999.45f);
    }
}
