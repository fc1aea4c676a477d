/*
 * Checks how an older tweaks file in the config folder carries its boolean "Hide status effect
 * names" key over to the Status effect names setting on load. Only false under "3 - Interface"
 * becomes Shown, and that value is written to the plug-in's own file. A load after an earlier
 * start takes nothing from the older file.
 */
using System.IO;
using BepInEx;
using Xunit;

namespace PotatoRunes.Tests;

public class CarryOverTests : GameTest
{
  private static void WriteTweaks(string text) => File.WriteAllText(Path.Combine(Paths.ConfigPath, "potato.tweaks.cfg"), text);

  [Fact]
  public void NamesNotHiddenInTheOlderFileCarryOverAsShownAndAreSaved()
  {
    WriteTweaks("[3 - Interface]\n# Hide status effect names = true\nHide status effect names = false\n");
    Load();
    Assert.Equal(StatusNames.Shown, Plugin.StatusEffectNames.Value);
    Assert.Contains("Status effect names = Shown", File.ReadAllLines(ConfigFile));
  }

  [Fact]
  public void TrueOrAnotherSectionKeepRunic()
  {
    // A false under another section and a true under the right one both leave the default in
    // place.
    WriteTweaks("[2 - Other]\nHide status effect names = false\n[11 - Quality of life]\nHide status effect names = true\n");
    Load();
    Assert.Equal(StatusNames.Runic, Plugin.StatusEffectNames.Value);
  }

  [Fact]
  public void ALaterStartCarriesNothingOver()
  {
    Load();
    Unload();
    WriteTweaks("[3 - Interface]\nHide status effect names = false\n");
    Load();
    Assert.Equal(StatusNames.Runic, Plugin.StatusEffectNames.Value);
  }
}
