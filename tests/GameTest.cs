using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using PotatoRunes.Example;
using TMPro;
using UnityEngine;
using Xunit;

// One test at a time: the patches are global and the patch classes keep static state, as in the game.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PotatoRunes.Tests;

// A fresh game start for each test: the patch classes' static fields set back, a config folder of its own, the
// game's objects built and the log captured. Dispose unloads the plug-in, as quitting the game does.
public abstract class GameTest : IDisposable
{
  protected readonly Game Game;
  protected readonly StringWriter Log = new();
  private readonly TextWriter console = Console.Out;
  private GameObject? loader;

  protected GameTest()
  {
    foreach (Type patches in new[] { typeof(HoverFont), typeof(CraftingFont), typeof(StatusEffectFont) })
      foreach (FieldInfo f in patches.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
        if (!f.IsInitOnly) f.SetValue(null, null);
        else f.FieldType.GetMethod("Clear")?.Invoke(f.GetValue(null), null);
    Paths.ConfigPath = Directory.CreateTempSubdirectory().FullName;
    Console.SetOut(Log);
    Game = new Game();
  }

  protected string ConfigFile => Path.Combine(Paths.ConfigPath, Plugin.Id + ".cfg");

  // The sign's font tag, with the outline material registered under the plug-in's own name.
  protected string FontTag => $"<font=\"Runes SDF\" material=\"PotatoRunes{Game.Outline.GetInstanceID()}\">";

  protected void Load() => loader = Game.LoadPlugin();

  protected void Unload() => UnityEngine.Object.Destroy(loader!);

  // Changed as a config manager does: through the plug-in's Config, under the key it bound.
  protected void Set<T>(string key, T value) => loader!.GetComponent<Plugin>().Config.Bind("1 - Font", key, value, "").Value = value;

  protected string[] Rows() => Game.Gui.m_recipeListRoot.Cast<Transform>().Select(r => r.Find("name")!.GetComponent<TMP_Text>().text).ToArray();

  protected TMP_Text Effect(int index, string text) =>
    Game.Hud.transform.Cast<Transform>().Where(t => t.Find("Name")).ElementAt(index).Find(text)!.GetComponent<TMP_Text>();

  public void Dispose()
  {
    if (loader) Unload();
    Console.SetOut(console);
    Directory.Delete(Paths.ConfigPath, true);
  }
}
