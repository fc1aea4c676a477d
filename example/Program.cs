// The start: does the loader's and the game's part, and no more. It builds the game's objects, loads the plug-in as
// the loader does, runs the game's patched methods and prints their texts.
using System;
using System.IO;
using BepInEx;
using TMPro;
using UnityEngine;

namespace PotatoRunes.Example;

public static class Program
{
  public static void Main(string[] args)
  {
    Paths.ConfigPath = Path.GetFullPath(args.Length > 0 ? args[0] : "config");
    Game game = new();
    GameObject loader = Game.LoadPlugin();

    game.Hud.UpdateCrosshair("Bronze axe");
    game.Gui.AddRecipeToList("Bronze axe", canCraft: true);
    game.Gui.AddRecipeToList("Iron sledge", canCraft: false);
    game.Gui.UpdateRecipe("Forge", "Bronze axe");
    game.Hud.UpdateStatusEffects([("Rested", "12:30"), ("Wet", "0:45")]);
    Print("hover text", game.Hud.m_hoverName);
    Print("crafting station", game.Gui.m_craftingStationName);
    Print("recipe", game.Gui.m_recipeName);
    PrintRows(game);
    foreach (Transform entry in game.Hud.transform)
      if (entry.Find("Name") is Transform name)
        Console.WriteLine($"status effect: {Text(name)} | {Text(entry.Find("TimeText")!)}");

    // A setting switched the way a config manager does, through the plug-in's own Config.
    var colored = loader.GetComponent<Plugin>().Config.Bind("1 - Font", "Crafting menu colored", false, "");
    colored.Value = !colored.Value;
    Console.WriteLine($"Crafting menu colored = {colored.Value}");
    PrintRows(game);

    UnityEngine.Object.Destroy(loader);
    game.Hud.UpdateCrosshair("Bronze axe");
    Print("hover text, unloaded", game.Hud.m_hoverName);
  }

  private static void PrintRows(Game game)
  {
    foreach (Transform row in game.Gui.m_recipeListRoot) Console.WriteLine($"recipe row: {Text(row.Find("name")!)}");
  }

  private static string Text(Transform t) => t.GetComponent<TMP_Text>().text;

  private static void Print(string what, TMP_Text text) => Console.WriteLine($"{what}: {text.text}");
}

// The game's part: the sign prefab in the scene (a placeholder font asset with its atlas, and an outline material
// on that atlas), the HUD and the crafting menu.
public sealed class Game
{
  public readonly TMP_FontAsset SignFont;
  public readonly Material Outline;
  public readonly ZNetScene Scene;
  public readonly Hud Hud;
  public readonly InventoryGui Gui;

  public Game()
  {
    Texture atlas = new() { name = "Runes SDF Atlas" };
    SignFont = new TMP_FontAsset { name = "Runes SDF", atlasTexture = atlas, material = new Material { name = "Runes SDF Material", mainTexture = atlas } };
    Outline = new Material { name = "Runes SDF - Outline", mainTexture = atlas };
    TextMeshProUGUI widget = new GameObject("Text").AddComponent<TextMeshProUGUI>();
    widget.font = SignFont;
    GameObject sign = new("sign");
    sign.AddComponent<Sign>().m_textWidget = widget;
    Scene = new GameObject("_NetScene").AddComponent<ZNetScene>();
    Scene.m_prefabs.Add(sign);
    Hud = new GameObject("hud").AddComponent<Hud>();
    Gui = new GameObject("InventoryGui").AddComponent<InventoryGui>();
  }

  // As the loader does: a GameObject of its own, the plug-in added to it.
  public static GameObject LoadPlugin()
  {
    GameObject loader = new("BepInEx_Manager");
    loader.AddComponent<Plugin>();
    return loader;
  }
}
