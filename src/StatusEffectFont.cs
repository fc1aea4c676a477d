using System.Collections.Generic;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace PotatoRunes;

// The status effect panel under the minimap: its names (which the game cuts short, or hides for icons only) and its
// time texts. The game refreshes them every frame, so every pass puts our tag back in front.
[HarmonyPatch(typeof(Hud), "UpdateStatusEffects")]
internal static class StatusEffectFont
{
  /// <summary>
  /// A field reference to the private list, so each frame reads it without a reflection lookup.
  /// </summary>
  private static readonly AccessTools.FieldRef<Hud, List<RectTransform>> Entries = AccessTools.FieldRefAccess<Hud, List<RectTransform>>("m_statusEffects");
  private static readonly HashSet<TMP_Text> richOn = []; // the ones we turned rich text on for, so it can be switched off again
  private static bool failed;

  [HarmonyPriority(Priority.Low)]
  private static void Postfix(Hud __instance)
  {
    if (failed) return;
    try
    {
      List<RectTransform> list = Entries(__instance);
      if (list == null) return;
      StatusNames names = Plugin.StatusEffectNames.Value;
      // With no runic part on, or no sign font, the tag is null and Wrap only undoes rich text.
      string tag = (names == StatusNames.Runic || Plugin.StatusEffectTimers.Value) && HoverFont.Ready() ? HoverFont.FontTag() : null;
      foreach (RectTransform entry in list)
      {
        if (!entry) continue;
        TMP_Text name = Text(entry, "Name");
        if (name)
        {
          bool shown = names is not StatusNames.Hidden; // "icons only" hides the names; anything else puts them back
          // Written only on change, so the per-frame pass doesn't touch an unchanged component.
          if (name.enabled != shown) name.enabled = shown;
          // Hidden and Shown pass null, leaving the game's own font.
          Wrap(name, shown && names == StatusNames.Runic ? tag : null);
        }
        Wrap(Text(entry, "TimeText"), Plugin.StatusEffectTimers.Value ? tag : null);
      }
    }
    catch (System.Exception e) { Plugin.Log.LogError($"Status effect names and timers are off until the game restarts: {e.GetBaseException().Message}"); failed = true; }
  }

  private static TMP_Text Text(Transform entry, string child)
  {
    Transform t = entry.Find(child);
    return t ? t.GetComponent<TMP_Text>() : null;
  }

  // Puts the tag in front of the text, turning rich text on for it once so the tag isn't drawn raw.
  private static void Wrap(TMP_Text text, string tag)
  {
    if (!text) return;
    if (tag == null) // runic text off: rich text goes back off where we turned it on
    {
      // Only texts we switched on are switched back; texts that already had rich text keep it.
      if (richOn.Remove(text)) text.richText = false;
      return;
    }
    if (!text.gameObject.activeSelf) return; // inactive text is left alone until it shows again
    // Each time the set grows past 256, destroyed texts are swept out.
    if (!text.richText) { text.richText = true; richOn.Add(text); if (richOn.Count > 256) richOn.RemoveWhere(t => !t); }
    string s = text.text;
    if (string.IsNullOrEmpty(s) || s.StartsWith(tag, System.StringComparison.Ordinal)) return;
    text.text = tag + s;
  }
}
