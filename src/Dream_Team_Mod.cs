/*
 * BepInEx plugin entry point that records itself as the shared instance, detaches and hides its
 * object, and applies the assembly's Harmony patches.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace Dream_Team_Mod;

[BepInPlugin("Pririlix.Dream_Team_Mod", "Dream_Team_Mod", "0.3.2")]
[BepInDependency("REPOLib", BepInDependency.DependencyFlags.HardDependency)]
public class Dream_Team_Mod : BaseUnityPlugin
{
    /// <summary>
    /// Only usable after Awake has set Instance.
    /// </summary>
    internal static new ManualLogSource Logger => Instance._logger;

    private ManualLogSource _logger => base.Logger;

    internal Harmony? Harmony { get; set; }
    internal static Dream_Team_Mod Instance { get; private set; } = null!;

    private void Awake()
    {
        Instance = this;

        // Prefab won't be destroyed between scenes
        gameObject.transform.parent = null;
        gameObject.hideFlags = HideFlags.HideAndDontSave;

        Patch();

        Logger.LogInfo($"{Info.Metadata.GUID} v{Info.Metadata.Version} has loaded!");
    }

    internal void Patch()
    {
        // Creates the Harmony instance once, keyed by the plugin GUID, so repeated calls reuse it.
        Harmony ??= new Harmony(Info.Metadata.GUID);
        Harmony.PatchAll();
    }

    internal void Unpatch()
    {
        Harmony?.UnpatchSelf();
    }

    private void Update()
    {
    }
}
