using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Dream_Team_Mod.Tests;

public class GrabItemTests
{
    private readonly List<AudioClip> clips = new List<AudioClip> { new AudioClip(), new AudioClip() };

    private CustomGrabAction GrabAction(GameObject item, GameObject image)
    {
        CustomGrabAction action = item.AddComponent<CustomGrabAction>();
        action.grabSound = Host.Sound(item);
        action.randomAudioClips = clips;
        action.enableAnimation = true;
        action.enableScreenImage = true;
        action.existingScreenImageObject = image;
        action.imageDuration = 1f;
        return action;
    }

    [Fact]
    public void CustomGrabActionPlaysAClipFiresTheTriggerAlertsEnemiesAndShowsTheImageForItsDuration()
    {
        PlayerAvatar player = LevelHost.Start(0);
        GameObject item = Host.Item();
        item.transform.position = new Vector3(1f, 2f, 3f);
        Animator animator = Host.Child(item, "Model").AddComponent<Animator>();
        var image = new GameObject("Image");
        AudioSource source = GrabAction(item, image).grabSound.Source;
        Simulation.Frame();
        Assert.False(image.activeSelf);

        player.physGrabber.Grab(item.GetComponent<PhysGrabObject>());
        Simulation.Frame();
        Assert.True(source.isPlaying);
        Assert.Contains(source.clip, clips);
        Assert.Contains("Play", animator.triggers);
        Assert.Equal((item.transform.position, 15f), EnemyDirector.instance.investigations.Single());
        Assert.True(image.activeSelf);
        Simulation.Run(0.9f);
        Assert.True(image.activeSelf);
        Simulation.Run(0.1f);
        Assert.False(image.activeSelf);
    }

    [Fact]
    public void CustomGrabActionIgnoresAGrabInsideTheCooldownAndShowsTheImageOnlyToALocalGrabber()
    {
        LevelHost.Start(0);
        PlayerAvatar other = LevelHost.AddPlayer(false);
        GameObject item = Host.Item();
        var image = new GameObject("Image");
        AudioSource source = GrabAction(item, image).grabSound.Source;
        var grab = item.GetComponent<PhysGrabObject>();
        Simulation.Frame();

        other.physGrabber.Grab(grab);
        Simulation.Frame();
        Assert.True(source.isPlaying);
        Assert.False(image.activeSelf);

        source.Stop();
        other.physGrabber.ReleaseObject(0);
        Simulation.Frame();
        other.physGrabber.Grab(grab);
        Simulation.Frame();
        Assert.False(source.isPlaying);
        Assert.Single(EnemyDirector.instance.investigations);
    }

    [Fact]
    public void CustomGrabActionRegrabbedWhileItsSpawnedImageShowsLeavesOnlyTheNewImage()
    {
        PlayerAvatar player = LevelHost.Start(0);
        GameObject item = Host.Item();
        CustomGrabAction action = GrabAction(item, null);
        action.screenImagePrefab = new GameObject("Image");
        action.imageDuration = 3f;
        var grab = item.GetComponent<PhysGrabObject>();
        Simulation.Frame();

        player.physGrabber.Grab(grab);
        Simulation.Frame();
        player.physGrabber.ReleaseObject(0);
        Simulation.Run(1.6f);
        player.physGrabber.Grab(grab);
        Simulation.Frame();
        Assert.Single(Simulation.objects, o => o.name == "Image(Clone)");
        Simulation.Run(3f);
        Assert.DoesNotContain(Simulation.objects, o => o.name == "Image(Clone)");
    }

    [Fact]
    public void HoldAudioItemLoopsAClipWhileHeldAndStopsOnRelease()
    {
        PlayerAvatar player = LevelHost.Start(0);
        GameObject item = Host.Item();
        HoldAudioItem hold = item.AddComponent<HoldAudioItem>();
        hold.holdSound = Host.Sound(item);
        hold.audioClipsList = clips;
        Simulation.Frame();

        player.physGrabber.Grab(item.GetComponent<PhysGrabObject>());
        Simulation.Frame();
        AudioSource source = hold.holdSound.Source;
        Assert.True(source.isPlaying && source.loop);
        Assert.Contains(source.clip, clips);

        player.physGrabber.ReleaseObject(0);
        Simulation.Frame();
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void ItemAudioLoopFadesInWhileHeldFadesOutAndPausesOnReleaseAndResumesWhereItPaused()
    {
        PlayerAvatar player = LevelHost.Start(0);
        GameObject item = Host.Item();
        ItemAudioLoop loop = item.AddComponent<ItemAudioLoop>();
        AudioSource source = loop.audioSourceComponent = item.AddComponent<AudioSource>();
        Simulation.Frame();
        Assert.Equal(0f, source.volume);
        Assert.False(source.isPlaying);

        player.physGrabber.Grab(item.GetComponent<PhysGrabObject>());
        Simulation.Frame();
        Assert.InRange(source.volume, 0.01f, 0.99f);
        Simulation.Run(0.5f);
        Assert.Equal(loop.volumenMaximo, source.volume);

        player.physGrabber.ReleaseObject(0);
        Simulation.Run(0.5f);
        Assert.Equal(0f, source.volume);
        Assert.False(source.isPlaying);
        float pausedAt = source.time;
        Assert.True(pausedAt > 0.5f);

        player.physGrabber.Grab(item.GetComponent<PhysGrabObject>());
        Simulation.Frame();
        Assert.True(source.isPlaying);
        Assert.True(source.time >= pausedAt);
    }

    [Fact]
    public void RotarEjeXYTurnsTheChildHalfAPausesAndTurnsBackDroppingAGrabDuringTheTurn()
    {
        PlayerAvatar player = LevelHost.Start(0);
        GameObject item = Host.Item();
        RotarEjeXY rotar = item.AddComponent<RotarEjeXY>();
        Transform key = rotar.objetoQueGira = Host.Child(item, "Key").transform;
        Simulation.Run(1.6f);

        player.physGrabber.Grab(item.GetComponent<PhysGrabObject>());
        Simulation.Frame();
        rotar.ActivarGiroConPausa();
        Simulation.Run(0.5f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(180f, 0f, 0f), key.localRotation) < 0.1f);
        Simulation.Run(0.2f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(180f, 0f, 0f), key.localRotation) < 0.1f);
        Simulation.Run(0.3f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(180f, 0f, 0f), key.localRotation) > 10f);
        Simulation.Run(1f);
        Assert.True(Quaternion.Angle(Quaternion.identity, key.localRotation) < 0.1f);
    }

    [Fact]
    public void PowerUpFlotanteFloatsAndSpinsUntilGrabbedThenGivesPhysicsBackAndGoes()
    {
        PlayerAvatar player = LevelHost.Start(0);
        GameObject item = Host.Item();
        item.transform.position = new Vector3(0f, 1f, 0f);
        item.transform.rotation = Quaternion.Euler(10f, 30f, 0f);
        Rigidbody body = item.GetComponent<Rigidbody>();
        body.constraints = RigidbodyConstraints.FreezeRotationX;
        item.AddComponent<PowerUpFlotante>();

        Simulation.Frame(2);
        Host.Near(new Vector3(0f, 1.15f, 0f), item.transform.position);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 32.4f, 0f), item.transform.rotation) < 0.01f);
        Assert.False(body.useGravity);
        Assert.Equal(RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX
            | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ, body.constraints);

        player.physGrabber.Grab(item.GetComponent<PhysGrabObject>());
        Simulation.Frame();
        Assert.Equal(RigidbodyConstraints.FreezeRotationX, body.constraints);
        Assert.True(body.useGravity);
        Assert.Null(item.GetComponent<PowerUpFlotante>());
    }

    [Fact]
    public void ObjetoCaidaLibreAudioPlaysOnceAfterALongFallAndCountsAgainAfterAHit()
    {
        LevelHost.Start(0);
        var item = new GameObject("Falling");
        ObjetoCaidaLibreAudio fall = item.AddComponent<ObjetoCaidaLibreAudio>();
        AudioSource source = (fall.sonidoCaida = Host.Sound(item)).Source;
        item.GetComponent<Rigidbody>().velocity = new Vector3(0f, -5f, 0f);

        Simulation.Run(0.9f);
        Assert.False(source.isPlaying);
        Simulation.Run(0.2f);
        Assert.True(source.isPlaying);
        source.Stop();
        Simulation.Run(1f);
        Assert.False(source.isPlaying);

        Simulation.Collide(item);
        Simulation.Run(0.9f);
        Assert.False(source.isPlaying);
        Simulation.Run(0.2f);
        Assert.True(source.isPlaying);
    }
}
