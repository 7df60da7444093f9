using System;
using System.IO;
using Photon.Pun;
using UnityEngine;
using Xunit;

// The stand-ins keep the engine's and the game's state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dream_Team_Mod.Tests;

internal static class Host
{
    /// <summary>What the action printed to the console.</summary>
    public static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>An item as the game spawns it: a PhotonView and a PhysGrabObject (with its Rigidbody).</summary>
    public static GameObject Item(string name = "Item")
    {
        var item = new GameObject(name);
        item.AddComponent<PhotonView>();
        item.AddComponent<PhysGrabObject>();
        return item;
    }

    public static Sound Sound(GameObject on) => new Sound { Source = on.AddComponent<AudioSource>() };

    public static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    public static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"expected {expected}, got {actual}");
}
