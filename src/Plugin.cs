using System.IO;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace PotatoRunes;

[BepInPlugin(Id, "Potato Runes", Version)]
public sealed class Plugin : BaseUnityPlugin
{
  public const string Id = "potato.runes";
  public const string Version = "1.1.0";
  internal static BepInEx.Logging.ManualLogSource Log = null!;
  internal static ConfigEntry<bool> Enabled = null!, Bold = null!, Crafting = null!, CraftingColored = null!;
  internal static ConfigEntry<Color> CraftingColor = null!; // the menu's highlight when "Crafting menu colored" is on (Epic Loot's rarity colors still come through)
  internal static ConfigEntry<StatusNames> StatusEffectNames = null!; // the icon names beside the minimap (the game cuts them short)
  internal static ConfigEntry<bool> StatusEffectTimers = null!; // the time left, and the comfort level while resting
  internal static ConfigEntry<float> TextSize = null!;
  private Harmony harmony = null!;

  private void Awake()
  {
    Log = Logger;
    Enabled = Config.Bind("1 - Font", "Runic hover text", true,
      "Draw the text that shows when you look at something in the font the game uses on signs.");
    TextSize = Config.Bind("1 - Font", "Text size", 1.15f,
      new ConfigDescription("Size of the hover text compared with the game's own. Raise it if the runic letters are hard to read.",
        new AcceptableValueRange<float>(0.8f, 1.6f)));
    Bold = Config.Bind("1 - Font", "Bold", false, "Draw the runic hover text thicker.");
    Crafting = Config.Bind("1 - Font", "Runic crafting menus", true,
      "Draw the crafting station's name and the names of its recipes in the font the game uses on signs.");
    CraftingColored = Config.Bind("1 - Font", "Crafting menu colored", false,
      "Draw the runic crafting menu names in Crafting menu color. Recipes you can't make yet keep the game's grey, and Epic Loot's rarity colors still show.");
    CraftingColor = Config.Bind("1 - Font", "Crafting menu color", new Color(1f, 0.82f, 0.45f, 1f),
      "The color for the runic crafting menu names when Crafting menu colored is on.");
    // The status effect names used to live in Potato Tweaks (before splitting off); the old setting carries over once.
    bool existing = File.Exists(Config.ConfigFilePath) && File.ReadAllText(Config.ConfigFilePath).Contains("Status effect names =");
    StatusEffectNames = Config.Bind("1 - Font", "Status effect names", StatusNames.Runic,
      "The names under the status effect icons beside the minimap (which the game cuts short). Hidden: icons only. Shown: the game's names. Runic: the names in the font the game uses on signs.");
    // On by default: that is the sign's font too; turn off to keep the game's digits.
    StatusEffectTimers = Config.Bind("1 - Font", "Runic status effect timers", true,
      "Draw the time left on each status effect icon (or the comfort level while resting) in the font the game uses on signs.");
    // The carry-over happens only on a first run; after that, the setting made here is kept.
    if (!existing) CarryOverFromTweaks();

    // Each class is patched on its own, so one failing leaves the others working.
    harmony = new Harmony(Id);
    try { harmony.CreateClassProcessor(typeof(HoverFont)).Patch(); }
    catch (System.Exception e) { Log.LogError($"Runic hover text is disabled: {e.GetBaseException().Message}"); }
    try
    {
      harmony.CreateClassProcessor(typeof(CraftingFont)).Patch();
      // Subscribed only once patching has succeeded, so toggles never refresh unpatched menus.
      Crafting.SettingChanged += (_, _) => CraftingFont.Refresh();
      CraftingColored.SettingChanged += (_, _) => CraftingFont.Refresh();
      CraftingColor.SettingChanged += (_, _) => CraftingFont.Refresh();
    }
    catch (System.Exception e) { Log.LogError($"Runic crafting menus are disabled: {e.GetBaseException().Message}"); }
    try { harmony.CreateClassProcessor(typeof(StatusEffectFont)).Patch(); }
    catch (System.Exception e) { Log.LogError($"Status effect names and timers are disabled: {e.GetBaseException().Message}"); }
  }

  // Reads Potato Tweaks' old setting so turning it on here doesn't reset anyone to the default.
  private void CarryOverFromTweaks()
  {
    try
    {
      string file = Path.Combine(Paths.ConfigPath, "potato.tweaks.cfg");
      if (!File.Exists(file)) return;
      string section = "";
      foreach (string raw in File.ReadAllLines(file))
      {
        string line = raw.Trim();
        // The current section is tracked so the key counts only under the sections listed below.
        if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2); continue; }
        int eq = line.IndexOf('=');
        // Comments, lines with no key, and lines that start with '=' are skipped.
        if (line.StartsWith("#") || eq <= 0 || line.Substring(0, eq).Trim() != "Hide status effect names") continue;
        // only the key in these sections counts
        if (section is not ("3 - Interface" or "11 - Quality of life")) continue;
        // Only an explicit false changes anything, and it sets the names to Shown. True or an
        // unreadable value leaves the default.
        if (!bool.TryParse(line.Substring(eq + 1).Trim(), out bool hide) || hide) return;
        StatusEffectNames.Value = StatusNames.Shown;
        // Saved so the key is in this mod's file, and the next start skips the carry-over.
        Config.Save();
        Log.LogInfo($"Status effect names ({StatusEffectNames.Value}) carried over from Potato Tweaks' settings.");
        return;
      }
    }
    catch (System.Exception e) { Log.LogWarning($"Couldn't read Potato Tweaks' settings: {e.Message}"); }
  }

  /// <summary>
  /// Only the patches made under this mod's Harmony id are removed.
  /// </summary>
  private void OnDestroy() => harmony?.UnpatchSelf();
}
