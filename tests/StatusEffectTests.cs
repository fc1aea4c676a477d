/*
 * Feeds status effects to the HUD through Game.Hud.UpdateStatusEffects and checks the name and
 * timer labels of each entry. It covers the font tag on both labels, rich text turned on so the
 * tag is read, and what the Status effect names choices do to the name.
 */
using Xunit;

namespace PotatoRunes.Tests;

public class StatusEffectTests : GameTest
{
  [Fact]
  public void NamesAndTimersAreRunicWithRichTextOn()
  {
    Load();
    Game.Hud.UpdateStatusEffects([("Rested", "12:30"), ("Wet", "0:45")]);
    Assert.Equal(FontTag + "Wet", Effect(1, "Name").text);
    Assert.Equal(FontTag + "0:45", Effect(1, "TimeText").text);
    Assert.True(Effect(1, "Name").richText && Effect(1, "TimeText").richText);
  }

  [Fact]
  public void HiddenDisablesTheName()
  {
    Load();
    Set("Status effect names", StatusNames.Hidden);
    Game.Hud.UpdateStatusEffects([("Rested", "12:30")]);
    Assert.False(Effect(0, "Name").enabled);
    Assert.Equal(FontTag + "12:30", Effect(0, "TimeText").text);
  }

  [Fact]
  public void ShownKeepsTheGamesName()
  {
    Load();
    Set("Status effect names", StatusNames.Shown);
    Game.Hud.UpdateStatusEffects([("Rested", "12:30")]);
    Assert.True(Effect(0, "Name").enabled);
    Assert.Equal("Rested", Effect(0, "Name").text);
  }

  [Fact]
  public void RichTextGoesBackOffOnlyWhereThePlugInTurnedItOn()
  {
    Load();
    Set("Runic status effect timers", false);
    Game.Hud.UpdateStatusEffects([("Rested", "12:30")]);
    // Rich text set here stands for the game's own setting, which the plug-in must leave on later.
    Effect(0, "TimeText").richText = true; // the game's own
    Set("Runic status effect timers", true);
    Game.Hud.UpdateStatusEffects([("Rested", "12:30")]);
    Assert.True(Effect(0, "Name").richText);

    Set("Runic status effect timers", false);
    Set("Status effect names", StatusNames.Shown);
    Game.Hud.UpdateStatusEffects([("Rested", "12:30")]);
    // The plug-in turned the name's rich text on, so it goes back off. The timer's rich text was
    // set before the plug-in touched it, so it stays on.
    Assert.False(Effect(0, "Name").richText);
    Assert.True(Effect(0, "TimeText").richText);
  }
}
