/*
 * Drives the game's crafting menu through Game.Gui and checks the tags the plug-in puts in front
 * of recipe rows, the station name and the recipe name as the "Runic crafting menus" and "Crafting
 * menu colored" settings change.
 */
using Xunit;

namespace PotatoRunes.Tests;

public class CraftingTests : GameTest
{
  /// <summary>
  /// The colour tag expected on a craftable entry, written in the RRGGBBAA form that
  /// ColorUtility.ToHtmlStringRGBA gives.
  /// </summary>
  private const string Gold = "<color=#FFD173FF>";

  [Fact]
  public void NamesAndNewRowsTakeTheSignsFontAndColor()
  {
    Load();
    Set("Crafting menu colored", true);
    Game.Gui.AddRecipeToList("Bronze axe", canCraft: true);
    Game.Gui.UpdateRecipe("Forge", "Bronze axe");
    Assert.Equal([FontTag + Gold + "Bronze axe"], Rows());
    Assert.Equal(FontTag + Gold + "Forge", Game.Gui.m_craftingStationName.text);
    Assert.Equal(FontTag + Gold + "Bronze axe", Game.Gui.m_recipeName.text);
  }

  [Fact]
  public void AGreyRowGetsNoColor()
  {
    Load();
    Set("Crafting menu colored", true);
    Game.Gui.AddRecipeToList("Iron sledge", canCraft: false);
    Assert.Equal([FontTag + "Iron sledge"], Rows());
  }

  [Fact]
  public void MenusOffLeaveNewRowsAlone()
  {
    Load();
    Set("Runic crafting menus", false);
    Game.Gui.AddRecipeToList("Bronze axe", canCraft: true);
    Assert.Equal(["Bronze axe"], Rows());
  }

  [Fact]
  public void SwitchingOffRetagsTheShownRowsAtOnceAndLeavesNoOldTag()
  {
    Load();
    Set("Crafting menu colored", true);
    Game.Gui.AddRecipeToList("Bronze axe", canCraft: true);
    Game.Gui.AddRecipeToList("Iron sledge", canCraft: false);
    Game.Gui.UpdateRecipe("Forge", "Bronze axe");

    // Turning the colour off rewrites the rows already shown, not just later ones, and it removes
    // the old colour tag rather than stacking a new tag on top.
    Set("Crafting menu colored", false);
    Assert.Equal([FontTag + "Bronze axe", FontTag + "Iron sledge"], Rows());

    Set("Crafting menu colored", true);
    // With the menus off as a whole, the colour setting no longer matters and every tag goes from
    // the rows and from both names.
    Set("Runic crafting menus", false);
    Assert.Equal(["Bronze axe", "Iron sledge"], Rows());
    Assert.Equal("Forge", Game.Gui.m_craftingStationName.text);
    Assert.Equal("Bronze axe", Game.Gui.m_recipeName.text);
  }
}
