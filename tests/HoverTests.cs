/*
 * Runs the game's crosshair hover update through Game.Hud and checks the font tag put in front of
 * the hover name. Tagging also registers the sign font and its outline material with TextMeshPro's
 * MaterialReferenceManager. The cases cover the setting turned off, empty and already tagged text,
 * Bold, a missing sign prefab, a label already in the sign font, and an outline found under
 * another name or not at all.
 */
using TMPro;
using UnityEngine;
using Xunit;

namespace PotatoRunes.Tests;

public class HoverTests : GameTest
{
  [Fact]
  public void HoverTextTakesTheSignsFontRegisteredWithTextMeshPro()
  {
    Load();
    Game.Hud.UpdateCrosshair("Bronze axe");
    // With default settings the tag ends in a size of 115%.
    Assert.Equal(FontTag + "<size=115%>Bronze axe", Game.Hud.m_hoverName.text);
    Assert.True(MaterialReferenceManager.TryGetFontAsset(Game.SignFont.hashCode, out TMP_FontAsset font) && font.name == "Runes SDF");
    // The material is registered under the hash of a name built from the outline's instance ID, so
    // the test builds that name again to look it up.
    Assert.True(MaterialReferenceManager.TryGetMaterial(TMP_TextUtilities.GetHashCode($"PotatoRunes{Game.Outline.GetInstanceID()}"), out Material look));
    Assert.Same(Game.Outline, look);

    Set("Runic hover text", false);
    Game.Hud.UpdateCrosshair("Bronze axe");
    Assert.Equal("Bronze axe", Game.Hud.m_hoverName.text);
  }

  [Fact]
  public void AnEmptyOrAlreadyTaggedTextGetsNoTag()
  {
    Load();
    Game.Hud.UpdateCrosshair("");
    Assert.Equal("", Game.Hud.m_hoverName.text);
    Game.Hud.UpdateCrosshair("Bronze axe");
    Game.Hud.UpdateCrosshair(Game.Hud.m_hoverName.text); // the game left last frame's text
    Assert.Equal(FontTag + "<size=115%>Bronze axe", Game.Hud.m_hoverName.text);
  }

  [Fact]
  public void BoldSwitchedOnRebuildsTheTag()
  {
    Load();
    Game.Hud.UpdateCrosshair("Bronze axe");
    Set("Bold", true);
    Game.Hud.UpdateCrosshair("Bronze axe");
    Assert.Equal(FontTag + "<size=115%><b>Bronze axe", Game.Hud.m_hoverName.text);
  }

  [Fact]
  public void NoSignPrefabWarnsOnceAndKeepsTheGamesFont()
  {
    // With the scene's prefabs cleared there is no sign to take the font from. The warning is
    // logged once, although both hover updates and a crafting row ask for the font.
    Game.Scene.m_prefabs.Clear();
    Load();
    Game.Hud.UpdateCrosshair("Bronze axe");
    Game.Hud.UpdateCrosshair("Bronze axe");
    Game.Gui.AddRecipeToList("Bronze axe", canCraft: true);
    Assert.Equal("Bronze axe", Game.Hud.m_hoverName.text);
    Assert.Equal(["Bronze axe"], Rows());
    Assert.Single(Log.ToString().Split('\n'), l => l.Contains("Warning"));
  }

  [Fact]
  public void HoverTextAlreadyInTheSignsFontIsLeftAlone()
  {
    Game.Hud.m_hoverName.font = Game.SignFont;
    Load();
    Game.Hud.UpdateCrosshair("Bronze axe");
    Assert.Equal("Bronze axe", Game.Hud.m_hoverName.text);
  }

  [Fact]
  public void AnyOutlineNameServesWhenTheExactOneIsMissing()
  {
    Game.Outline.name = "Runes SDF Outline Thick";
    Load();
    Game.Hud.UpdateCrosshair("Bronze axe");
    Assert.StartsWith(FontTag, Game.Hud.m_hoverName.text);
  }

  [Fact]
  public void NoOutlineMaterialLeavesTheMaterialOut()
  {
    Object.Destroy(Game.Outline);
    Load();
    Game.Hud.UpdateCrosshair("Bronze axe");
    // Without an outline the tag names only the font and has no material part.
    Assert.Equal("<font=\"Runes SDF\"><size=115%>Bronze axe", Game.Hud.m_hoverName.text);
  }
}
