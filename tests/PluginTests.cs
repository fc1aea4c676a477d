/*
 * Checks the plug-in's load and unload against Harmony. Loading binds the settings from an
 * existing file and patches the game. Unloading removes only the plug-in's own patches. A patch
 * class that fails to apply is logged while the other patches keep working.
 */
using System.IO;
using System.Linq;
using HarmonyLib;
using Xunit;

namespace PotatoRunes.Tests;

public class PluginTests : GameTest
{
  /// <summary>
  /// A postfix under another Harmony id that must survive the plug-in's unload.
  /// </summary>
  private static void Exclaim(Hud __instance) => __instance.m_hoverName.text += "!";

  [Fact]
  public void LoadBindsTheSettingsAndUnloadRemovesOnlyItsPatches()
  {
    File.WriteAllText(ConfigFile, "[1 - Font]\nText size = 3\nBold = true\n");
    Harmony other = new("tests.other");
    other.Patch(AccessTools.Method(typeof(Hud), nameof(Hud.UpdateCrosshair)), postfix: new HarmonyMethod(typeof(PluginTests), nameof(Exclaim)));
    try
    {
      Load();
      string[] saved = File.ReadAllLines(ConfigFile);
      Assert.Equal(8, saved.Count(l => l.Contains(" = ")));
      // The file's Text size of 3 is saved back as 1.6, so the setting is clamped there, and the
      // hover tag then reads 160%.
      Assert.Contains("Text size = 1.6", saved);
      Game.Hud.UpdateCrosshair("Bronze axe");
      Assert.Equal(FontTag + "<size=160%><b>Bronze axe!", Game.Hud.m_hoverName.text);

      Unload();
      Game.Hud.UpdateCrosshair("Bronze axe");
      Game.Gui.AddRecipeToList("Bronze axe", canCraft: true);
      Game.Hud.UpdateStatusEffects([("Rested", "12:30")]);
      Assert.Equal("Bronze axe!", Game.Hud.m_hoverName.text);
      Assert.Equal(["Bronze axe"], Rows());
      Assert.Equal("Rested", Effect(0, "Name").text);
    }
    finally { other.UnpatchAll(other.Id); }
  }

  /// <summary>
  /// Harmony fills ___containerType from the patched processor's field of that name, the patch
  /// class being applied. Throwing only for CraftingFont makes that one class fail.
  /// </summary>
  private static void Fail(System.Type ___containerType)
  {
    if (___containerType.Name == "CraftingFont") throw new System.InvalidOperationException("no such method");
  }

  [Fact]
  public void APatchThatFailsIsLoggedAndTheOthersStillWork()
  {
    Harmony breaker = new("tests.breaker");
    breaker.Patch(AccessTools.Method(typeof(PatchClassProcessor), nameof(PatchClassProcessor.Patch)), prefix: new HarmonyMethod(typeof(PluginTests), nameof(Fail)));
    try { Load(); }
    finally { breaker.UnpatchAll(breaker.Id); }

    Assert.Contains("Runic crafting menus are disabled: no such method", Log.ToString());
    Game.Gui.AddRecipeToList("Bronze axe", canCraft: true);
    Set("Crafting menu colored", true);
    Game.Hud.UpdateCrosshair("Bronze axe");
    Assert.Equal(["Bronze axe"], Rows());
    Assert.StartsWith(FontTag, Game.Hud.m_hoverName.text);
  }
}
