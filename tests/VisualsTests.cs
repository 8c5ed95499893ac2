using System.Linq;
using UnityEngine;
using Xunit;

// The visual components, each on its own object, run by frames as the engine runs them.
public class VisualsTests
{
    public VisualsTests() { EngineLoop.Clear(); }

    [Fact]
    public void DelayedPlumeComesFromThePoolAtWaterHeight()
    {
        var plume = EngineLoop.MakeAsset(new GameObject("plume"));
        var spawner = new GameObject("spawner").AddComponent<CreateOnDelay>();
        spawner.PlumeVerticle = plume;
        spawner.pausetime = 0.5f;
        spawner.transform.position = new Vector3(3, 1004, 7);
        EngineLoop.Run(0.4f);
        Assert.DoesNotContain(EngineLoop.Scene, g => g.name == "plume(Clone)");
        EngineLoop.Run(0.2f);
        GameObject made = EngineLoop.Scene.First(g => g.name == "plume(Clone)");
        Assert.Equal(new Vector3(3, 999.45f, 7), made.transform.position);

        ObjectPoolManager.DestroyPooled(made);
        Assert.False(made.activeSelf);
        Assert.Same(made, ObjectPoolManager.CreatePooled(plume, Vector3.zero, Quaternion.identity));
    }

    [Fact]
    public void GunSmokeGrowsFadesAndGoesBackToThePool()
    {
        var smoke = new GameObject("smoke");
        var gunfire = smoke.AddComponent<Gunfire>();
        var complex = smoke.AddComponent<SpriteComplex>();
        gunfire.sprite = complex.sprite = smoke.AddComponent<PackedSprite>();
        gunfire.smokesprite = complex;
        gunfire.somkelocation = smoke.transform;
        gunfire.mastertimer = 1f;
        complex.startwidth = 2; complex.startheight = 1;
        complex.growthrate = 1; complex.expandafter = 0.2f;
        complex.basecolor = new Color(1, 1, 1, 1); complex.faderate = 1; complex.fadeafter = 0.5f;
        var pooled = ObjectPoolManager.CreatePooled(EngineLoop.MakeAsset(smoke), Vector3.zero, Quaternion.identity);
        PackedSprite sprite = pooled.GetComponent<PackedSprite>();
        EngineLoop.Run(0.8f);
        Assert.InRange(sprite.width, 2.5f, 2.7f);
        Assert.InRange(sprite.color.a, 0.65f, 0.75f);
        Assert.True(pooled.activeSelf);
        EngineLoop.Run(0.4f);
        Assert.False(pooled.activeSelf);
    }

    [Fact]
    public void ParticlesTakeTheWhiteLevelAtStart()
    {
        Environment.whiteLevel = new Color(0.3f, 0.3f, 0.3f, 1);
        var setter = new GameObject("wake").AddComponent<SetParticleWhiteLevel>();
        setter.particle = setter.gameObject.AddComponent<ParticleSystem>();
        EngineLoop.Frame(0.02f);
        Assert.Equal(Environment.whiteLevel, setter.particle.startColor);
        Environment.whiteLevel = Color.white;
    }

    [Fact]
    public void RadarSpinsAndBillboardKeepsOnlyItsYawAndHeight()
    {
        var radar = new GameObject("radar").AddComponent<Radar>();
        radar.speed = 90;
        var billboard = new GameObject("label").AddComponent<HorizontalBillboard>();
        billboard.billboardheight = 1002;
        billboard.transform.rotation = Quaternion.Euler(30, 40, 50);
        EngineLoop.Run(1f);
        Assert.Equal(90f, radar.transform.localEulerAngles.z, 1);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 40, 0), billboard.transform.rotation) < 0.01f);
        Assert.Equal(1002f, billboard.transform.position.y);
    }
}
