using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Dream_Team_Mod.Tests;

public class MachineTests
{
    private static GameObject Spawned(string name) => Simulation.objects.SingleOrDefault(o => o.name == name + "(Clone)");

    private static bool Moved(Transform part) => Quaternion.Angle(Quaternion.identity, part.localRotation) > 1f;

    private static GameObject Body(string name, Vector3 position)
    {
        var body = new GameObject(name);
        body.transform.position = position;
        body.AddComponent<Collider>();
        body.AddComponent<Rigidbody>();
        return body;
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void ExplosiveTrapPlaysOneSoundChargesExplodesPushesTheBodiesInItsRadiusAndIsDestroyedOnce(int gameMode)
    {
        LevelHost.Start(gameMode);
        GameObject item = Host.Item("Trap");
        CustomGrabExplosiveTrap trap = item.AddComponent<CustomGrabExplosiveTrap>();
        trap.explosionCenter = Host.Child(item, "Center").transform;
        trap.explosionCenter.localPosition = new Vector3(0f, 0f, 5f);
        trap.triggerSoundPool = new List<Sound> { Host.Sound(item), Host.Sound(item) };
        trap.castVfxPrefab = new GameObject("Cast");
        trap.explosionVfxPrefab = new GameObject("Blast");
        trap.castDuration = 2f;
        GameObject near = Body("Near", new Vector3(0f, 0f, 8f));
        GameObject far = Body("Far", new Vector3(0f, 0f, 11f));
        Simulation.Frame();
        Simulation.DrawGizmosSelected(item);
        Assert.Equal(new[] { ("sphere", 5f), ("wire sphere", 5f) }, Gizmos.drawn.Select(d => (d.shape, d.radius)));
        Assert.All(Gizmos.drawn, d => Host.Near(new Vector3(0f, 0f, 5f), d.center));

        trap.TriggerTrap();
        AudioSource playing = trap.triggerSoundPool.Select(s => s.Source).Single(s => s.isPlaying);
        playing.Stop();
        trap.TriggerTrap();
        Assert.DoesNotContain(trap.triggerSoundPool, s => s.Source.isPlaying);
        playing.Play();

        Simulation.Run(0.9f);
        Assert.Null(Spawned("Cast"));
        Simulation.Run(0.2f);
        Host.Near(new Vector3(0f, 0f, 5f), Spawned("Cast").transform.position);
        Simulation.Run(2f);
        Host.Near(new Vector3(0f, 0f, 5f), Spawned("Blast").transform.position);
        Assert.False(playing.isPlaying);
        Assert.True(item == null);
        Assert.True(near.GetComponent<Rigidbody>().velocity.z > 0f);
        Assert.Equal(Vector3.zero, far.GetComponent<Rigidbody>().velocity);
        Simulation.Run(1f);
        Assert.Null(Spawned("Cast"));
    }

    [Fact]
    public void ExplosiveTrapWithParticleScriptExplosionHurtsThePlayersInItsRadius()
    {
        PlayerAvatar player = LevelHost.Start(0);
        PlayerAvatar farPlayer = LevelHost.AddPlayer(false);
        farPlayer.transform.position = new Vector3(6f, 0f, 0f);
        GameObject item = Host.Item("Trap");
        item.AddComponent<ParticleScriptExplosion>();
        CustomGrabExplosiveTrap trap = item.AddComponent<CustomGrabExplosiveTrap>();
        trap.castDuration = 1f;
        Simulation.Frame();

        trap.TriggerTrap();
        Simulation.Run(2.1f);
        Assert.Equal(0, player.playerHealth.health);
        Assert.Equal(100, farPlayer.playerHealth.health);
        Assert.True(item == null);
    }

    private static (GameObject machine, Transform lever, Transform key, Transform body, Transform exit) Machine()
    {
        GameObject machine = Host.Item("Gachapon");
        Transform exit = Host.Child(machine, "Exit").transform;
        exit.localPosition = new Vector3(0f, -1f, 1f);
        exit.localRotation = Quaternion.Euler(0f, 90f, 0f);
        return (machine, Host.Child(machine, "Lever").transform, Host.Child(machine, "Key").transform, Host.Child(machine, "Body").transform, exit);
    }

    private static List<GameObject> Spheres(Transform glass) => Enumerable.Range(0, 3).Select(i =>
    {
        GameObject sphere = Body("Sphere" + i, Vector3.zero);
        sphere.AddComponent<Photon.Pun.PhotonView>();
        sphere.transform.SetParent(glass);
        return sphere;
    }).ToList();

    /// <summary>Runs frames until the condition holds, at most the given seconds.</summary>
    private static void RunUntil(System.Func<bool> condition, float seconds)
    {
        for (int frames = 0; !condition() && frames * Simulation.Step < seconds; frames++) Simulation.Frame();
        Assert.True(condition());
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void GachaponPullTurnsLeverAndKeyShakesAndPushesOutTheLowestSphere(int gameMode)
    {
        LevelHost.Start(gameMode);
        var (machine, lever, key, body, exit) = Machine();
        GachaponSystem gachapon = machine.AddComponent<GachaponSystem>();
        (gachapon.palancaTransform, gachapon.llaveTransform, gachapon.cuerpoMaquinaTransform, gachapon.puntoSalidaSpawn) = (lever, key, body, exit);
        List<GameObject> spheres = Spheres(body);
        gachapon.esferasVitrina = spheres.ToList();
        gachapon.sonidoRecompensa = Host.Sound(machine);
        Simulation.Frame();
        gachapon.JalarPalanca();
        Simulation.Frame();
        Assert.False(Moved(lever));

        Simulation.Run(2f);
        gachapon.JalarPalanca();
        Simulation.Frame(3);
        Assert.True(Moved(lever));
        RunUntil(() => gachapon.sonidoRecompensa.Source.isPlaying, 0.6f);
        Assert.False(Moved(lever));
        RunUntil(() => Moved(key), 0.1f);
        Simulation.Run(1.4f);
        Assert.False(Moved(key));
        gachapon.JalarPalanca();

        RunUntil(() => spheres[0].transform.parent == null, 2.1f);
        Assert.NotEqual(Vector3.zero, body.localPosition);
        Host.Near(exit.position, spheres[0].transform.position);
        Host.Near(new Vector3(2f, 0f, 0f), spheres[0].GetComponent<Rigidbody>().velocity);
        Assert.Equal(gameMode == 1, spheres[0].GetComponent<Photon.Pun.PhotonView>().IsMine);
        Simulation.Run(0.5f);
        Assert.Equal(Vector3.zero, body.localPosition);
        Simulation.Run(4f);
        Assert.All(spheres.Skip(1), s => Assert.Equal(body, s.transform.parent));
    }

    [Fact]
    public void GachaponWithAnEmptyGlassPlaysAnOutOfStockSoundAndUnlocksWithTheLever()
    {
        LevelHost.Start(0);
        var (machine, lever, _, _, _) = Machine();
        GachaponSystem gachapon = machine.AddComponent<GachaponSystem>();
        gachapon.palancaTransform = lever;
        gachapon.sonidosSinStock = new[] { Host.Sound(machine) };
        Simulation.Run(2.1f);

        gachapon.JalarPalanca();
        RunUntil(() => gachapon.sonidosSinStock[0].Source.isPlaying, 0.6f);
        Simulation.Run(1.5f);
        gachapon.JalarPalanca();
        Simulation.Frame(3);
        Assert.True(Moved(lever));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void GachaponBHidesOneSphereAndSpawnsThePrefabAtItsIndexPushedOut(int gameMode)
    {
        LevelHost.Start(gameMode);
        var (machine, lever, key, body, exit) = Machine();
        GachaponSystem_B gachapon = machine.AddComponent<GachaponSystem_B>();
        (gachapon.palancaTransform, gachapon.llaveTransform, gachapon.cuerpoMaquinaTransform, gachapon.puntoSalidaSpawn) = (lever, key, body, exit);
        List<GameObject> spheres = gachapon.esferasVitrina = Spheres(body);
        spheres[1].SetActive(false);
        gachapon.prefabsRecompensas = Enumerable.Range(0, 3).Select(i => Body("Prize" + i, Vector3.zero)).ToList();
        Simulation.Run(2.1f);

        gachapon.JalarPalanca();
        RunUntil(() => spheres.Count(s => s.activeSelf) == 1, 4.5f);
        int index = spheres.FindIndex(s => s != spheres[1] && !s.activeSelf);
        GameObject prize = Spawned("Prize" + index);
        Host.Near(exit.position, prize.transform.position);
        Host.Near(new Vector3(2f, 0f, 0f), prize.GetComponent<Rigidbody>().velocity);
        Assert.Null(Spawned("Prize" + (2 - index)));
    }

    [Fact]
    public void GachaponBHidesTheSphereThatTheMastersDrawPicksOnEveryClient()
    {
        LevelHost.Start(1);
        var (machine, _, _, body, exit) = Machine();
        GachaponSystem_B gachapon = machine.AddComponent<GachaponSystem_B>();
        (gachapon.cuerpoMaquinaTransform, gachapon.puntoSalidaSpawn) = (body, exit);
        List<GameObject> spheres = gachapon.esferasVitrina = Spheres(body);
        gachapon.prefabsRecompensas = Enumerable.Range(0, 3).Select(i => Body("Prize" + i, Vector3.zero)).ToList();
        Simulation.Frame();

        // What each client runs when the master's pull reaches it.
        machine.GetComponent<Photon.Pun.PhotonView>().RPC("SincronizarPalancaRPC", Photon.Pun.RpcTarget.All, true, 2);
        Simulation.Run(2.1f);
        Assert.Equal(new[] { true, true, false }, spheres.Select(s => s.activeSelf));
        Assert.NotNull(Spawned("Prize2"));
    }

    [Fact]
    public void GachaponBWithAnEmptyGlassPlaysAnOutOfStockSoundAndStaysLockedThreeSeconds()
    {
        LevelHost.Start(0);
        var (machine, lever, _, _, _) = Machine();
        GachaponSystem_B gachapon = machine.AddComponent<GachaponSystem_B>();
        gachapon.palancaTransform = lever;
        gachapon.sonidosSinStock = new[] { Host.Sound(machine) };
        Simulation.Run(2.1f);

        gachapon.JalarPalanca();
        RunUntil(() => gachapon.sonidosSinStock[0].Source.isPlaying, 0.6f);
        Simulation.Run(2f);
        gachapon.JalarPalanca();
        Simulation.Frame(3);
        Assert.False(Moved(lever));
        Simulation.Run(1.1f);
        gachapon.JalarPalanca();
        Simulation.Frame(3);
        Assert.True(Moved(lever));
    }
}
