using System;
using System.Linq;
using BepInEx.Bootstrap;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace Dream_Team_Mod.Tests;

public class PluginTests
{
    /// <summary>
    /// Keeps only the lines that name the PlayerController, so the prefix, the Unity start message
    /// and the postfix can be counted apart from other log output.
    /// </summary>
    private static string[] StartLines(string log) =>
        log.Split(Environment.NewLine).Where(line => line.Contains("(PlayerController)")).ToArray();

    [Fact]
    public void LoaderStartsThePluginWhichPatchesAndLogsThatItLoaded()
    {
        string log = Host.Capture(() => Chainloader.LoadPlugins(typeof(Dream_Team_Mod).Assembly));
        try
        {
            Assert.NotNull(Dream_Team_Mod.Instance);
            Assert.Contains("[Info: Dream_Team_Mod] Pririlix.Dream_Team_Mod v0.3.2 has loaded!", log);
            Assert.True(Harmony.HasAnyPatches("Pririlix.Dream_Team_Mod"));
        }
        finally
        {
            // Harmony patches stay on the game methods after the test ends, so each test removes
            // them to leave later tests unpatched.
            Dream_Team_Mod.Instance.Unpatch();
        }
    }

    [Fact]
    public void PlayerControllerStartRunsBetweenThePrefixAndThePostfix()
    {
        Chainloader.LoadPlugins(typeof(Dream_Team_Mod).Assembly);
        try
        {
            LevelHost.Start(0);
            string log = Host.Capture(() => Simulation.Frame());
            Assert.Equal(new[]
            {
                "[Debug: Dream_Team_Mod] Player (PlayerController) Start Prefix",
                "[Info: Unity Log] Player (PlayerController) started",
                "[Debug: Dream_Team_Mod] Player (PlayerController) Start Postfix"
            }, StartLines(log));
        }
        finally
        {
            Dream_Team_Mod.Instance.Unpatch();
        }
    }

    [Fact]
    public void UnpatchRemovesThePatchesAndPatchAppliesThemOnceAgain()
    {
        Chainloader.LoadPlugins(typeof(Dream_Team_Mod).Assembly);
        Dream_Team_Mod.Instance.Unpatch();
        LevelHost.Start(0);
        // With the patches removed, only the Unity start message is left.
        Assert.Single(StartLines(Host.Capture(() => Simulation.Frame())));

        Dream_Team_Mod.Instance.Patch();
        try
        {
            LevelHost.AddPlayer(true);
            // The new player's Start logs the prefix, the start message and the postfix.
            Assert.Equal(3, StartLines(Host.Capture(() => Simulation.Frame())).Length);
        }
        finally
        {
            Dream_Team_Mod.Instance.Unpatch();
        }
    }
}
