// Stand-in for the member that the Harmony fork shipped with the game adds: UnpatchSelf, which
// Lib.Harmony 2.4.3 does not have. It hands on to the real UnpatchAll for this instance's Id.
namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
