// HarmonyX's UnpatchSelf, which the real Lib.Harmony package lacks, handed on to the package.
namespace HarmonyLib;

public static class HarmonyExtensions
{
  public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
}
