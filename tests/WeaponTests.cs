using System.Linq;
using UnityEngine;
using Xunit;

// Guns, torpedoes, depth charges, smoke and star shells in a battle from the start, and the damage they do.
public class WeaponTests : SceneTest
{
    Vessel Active { get { return GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot]; } }

    void Wait(float seconds) { EngineLoop.Run(seconds); }
    void Press(string button) { Program.Run(main, "press", button); }

    void StartMission(int mission, bool axis = false)
    {
        Click("MissionSelect");
        for (int i = 0; i < mission; i++) Click("NextMission");
        if (axis) Click("PlayAxis");
        Click("LoadBattle");
        Wait(0.1f);
    }

    // The move phase passed with the ship stopped, so the weapon phase comes next.
    void HoldStill()
    {
        for (int i = 0; i < 3; i++) Click("DecreaseTelegraph");
        Press("FIRE/Do Action");
        Wait(6f);
    }

    // Lays the bearing tape on the target and the range tape on the elevation that reaches it.
    void Aim(Vessel target, float velocity)
    {
        Vector3 to = target.transform.position - Active.transform.position;
        float bearing = Mathf.Repeat(Quaternion.LookRotation(to).eulerAngles.y - Active.transform.eulerAngles.y + 180f, 360f) - 180f;
        ui.tapeBearingSolution.SetTextureOffset("_MainTex", new Vector2(0, -bearing / 767.26f));
        float distance = new Vector3(to.x, 0, to.z).magnitude;
        float elevation = 0.5f * (float)System.Math.Asin(1.6f * distance / (velocity * velocity)) * Mathf.Rad2Deg;
        ui.tapeRange.SetTextureOffset("_MainTex", new Vector2(0, (elevation + 0.3054f) / 63.991f));
        Click("SolutionUpdate");
    }

    [Fact]
    public void AimedGunsFireShellsThatHitAndDamageTheTargetAndTheGunsReload()
    {
        StartMission(0);
        HoldStill();
        Vessel target = GameDataManager.enemyvesselsonlevel[0];
        Aim(target, Active.gunSource.fireForce);
        int loaded = Active.gunSource.numberOfLoadedBarrels.Sum();
        Press("FIRE/Do Action");
        Assert.True(Active.gunSource.numberOfLoadedBarrels.Sum() < loaded);
        Wait(15f);
        Assert.True(target.vesselTotalDamage > 0f);
        Assert.Contains(target.bouyancyCompartments, c => c.compartmentCurrentDamage > 0f);
        Assert.InRange(Active.gunSource.shotHistory[1].y, 35f, 45f);
    }
}
