using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PotatoRunes;

// The runic font on the crafting menus: the crafting station's name, the selected recipe's name and the recipe list's
// names. The game rebuilds them on every UpdateRecipe, so each pass re-applies the tag.
[HarmonyPatch(typeof(InventoryGui))]
internal static class CraftingFont
{
  /// <summary>
  /// Every tag this class has ever put in front of a text, so a later pass can find and replace one
  /// built under older settings.
  /// </summary>
  private static readonly HashSet<string> used = [];
  private static bool failed;

  /// <summary>
  /// Very low priority runs this after other postfixes that set these texts, so our tag lands in
  /// front of their result.
  /// </summary>
  [HarmonyPatch("UpdateRecipe"), HarmonyPostfix, HarmonyPriority(Priority.VeryLow)]
  private static void SelectedRecipe(InventoryGui __instance) => Run(() =>
  {
    Wrap(__instance.m_craftingStationName);
    Wrap(__instance.m_recipeName);
  });

  [HarmonyPatch("AddRecipeToList"), HarmonyPostfix, HarmonyPriority(Priority.VeryLow)]
  private static void RecipeRow(InventoryGui __instance) => Run(() =>
  {
    RectTransform root = __instance.m_recipeListRoot;
    // No rows means nothing was added this call.
    if (!root || root.childCount is 0) return;
    // AddRecipeToList appends, so the last child is the new row.
    Transform row = root.GetChild(root.childCount - 1);
    Transform t = row.Find("name");
    Wrap(t ? t.GetComponent<TMP_Text>() : null);
  });

  // Toggling in the GUI applies at once to the rows already shown.
  internal static void Refresh()
  {
    InventoryGui gui = InventoryGui.instance;
    if (failed || !gui || !gui.m_recipeListRoot) return;
    try
    {
      foreach (Transform row in gui.m_recipeListRoot)
      {
        Transform t = row.Find("name");
        TMP_Text text = t ? t.GetComponent<TMP_Text>() : null;
        // Switching off takes our tag off each row already shown.
        if (!Plugin.Crafting.Value) Strip(text);
        else if (HoverFont.Ready()) Wrap(text); // only while the sign's font asset is registered
      }
      if (!Plugin.Crafting.Value)
      {
        Strip(gui.m_craftingStationName);
        Strip(gui.m_recipeName);
      }
    }
    catch (Exception e) { Plugin.Log.LogError($"Runic crafting menus are off until the game restarts: {e.GetBaseException().Message}"); failed = true; }
  }

  // Removes a tag this class applied earlier.
  private static void Strip(TMP_Text text)
  {
    // Wrap leaves at most one of our tags in front, and Ours finds it.
    if (!text || string.IsNullOrEmpty(text.text)) return;
    string tag = Ours(text.text);
    if (tag != null) text.text = text.text.Substring(tag.Length);
  }

  // Runs a wrapping pass when the runic crafting menus are on; an error turns them off until the game restarts.
  private static void Run(Action wrap)
  {
    if (failed || !Plugin.Crafting.Value || !HoverFont.Ready()) return; // the sign must still be alive for its font asset
    try { wrap(); }
    catch (Exception e) { Plugin.Log.LogError($"Runic crafting menus are off until the game restarts: {e.GetBaseException().Message}"); failed = true; }
  }

  // Puts the current tag in front of the text, replacing one of ours from an earlier pass.
  private static void Wrap(TMP_Text text)
  {
    if (!text) return;
    string s = text.text;
    if (string.IsNullOrEmpty(s)) return;
    // The tag depends on the text's color, so a grey row and a normal row get different tags.
    string tag = Tag(text.color);
    // Remembered so Strip and later passes can recognise it.
    used.Add(tag);
    string old = Ours(s);
    if (old == tag) return; // already tagged: nothing to do
    text.text = tag + s.Substring(old?.Length ?? 0); // an older tag of ours: replace it
  }

  // The longest of our tags that the text starts with, since a plain tag is the start of a colored one.
  private static string Ours(string s) => used.Where(t => s.StartsWith(t, StringComparison.Ordinal)).MaxBy(t => t.Length);

  // The sign's style tag, plus the crafting menu's color when it is on and the game's own color is not plain dim grey
  // (whose own color is the "can't make this" read).
  private static string Tag(Color own)
  {
    string tag = HoverFont.FontTag();
    // Grey means red below 0.9 and all channels about equal: (0.5, 0.5, 0.5) is dim, while white
    // (1, 1, 1) is not because red is not below 0.9.
    bool dim = own.r < 0.9f && Mathf.Approximately(own.r, own.g) && Mathf.Approximately(own.g, own.b);
    if (Plugin.CraftingColored.Value && !dim)
      tag += $"<color=#{ColorUtility.ToHtmlStringRGBA(Plugin.CraftingColor.Value)}>";
    return tag;
  }
}
