using HarmonyLib;

namespace Dream_Team_Mod;

// in this example patch, we are patching methods for PlayerController
// there are two patching methods: [HarmonyPrefix] and [HarmonyPostfix],
// which are detailed below:

/// <summary>
/// [HarmonyPrefix] - will trigger code before the code in the method has run.
///
/// word of warning: be careful with these, as if you inject code that doesn't belong there,
/// it may cause the game to lock up, or for your mod code to run every frame!
/// </summary>
[HarmonyPatch(typeof(PlayerController))]
internal static class ExamplePlayerControllerPatch
{
    /// <summary>
    /// Runs before PlayerController.Start and only logs at debug level; __instance is the
    /// controller being started.
    /// </summary>
    [HarmonyPrefix]
    [HarmonyPatch("Start")]
    private static void Start_Prefix(PlayerController __instance)
    {
        Dream_Team_Mod.Logger.LogDebug($"{__instance} Start Prefix");
    }

    /// <summary>
    /// [HarmonyPostfix] - will trigger code after the code in the method has run.
    ///
    /// postfix patches are generally safer, as they will not impact execution flow.
    ///
    /// you can also apply parameters to methods as well
    /// </summary>
    [HarmonyPostfix]
    [HarmonyPatch("Start")]
    private static void Start_Postfix(PlayerController __instance)
    {
        // Runs after Start has finished. Both patches are applied by PatchAll from the plugin's
        // Awake.
        Dream_Team_Mod.Logger.LogDebug($"{__instance} Start Postfix");
    }
}
