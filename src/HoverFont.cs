using System.Linq;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace PotatoRunes;

// The hover text under the crosshair (boss name, monster, pickup) in the font the game's own signs use: the sign
// prefab's TMP font asset.
[HarmonyPatch(typeof(Hud), "UpdateCrosshair")]
internal static class HoverFont
{
  private static TMP_FontAsset? signFont;
  private static Material? signMaterial; // an outlined material for the sign font's atlas, if one exists
  /// <summary>
  /// The font comparison is made only once, and a failed sign search is never repeated.
  /// </summary>
  private static bool failed, sameFont, checkedSame, notFound;
  private static string? tag; // the composed tag, cached for the settings in tagFor

  [HarmonyPriority(Priority.VeryLow)] // after other mods that set this text (boss names, Epic Loot's rarity colors)
  private static void Postfix(Hud __instance)
  {
    if (failed || !Plugin.Enabled.Value) return;
    try { Apply(__instance); }
    catch (System.Exception e) { Plugin.Log.LogError($"Runic hover text is disabled: {e.GetBaseException().Message}"); failed = true; }
  }

  private static void Apply(Hud hud)
  {
    TextMeshProUGUI? text = hud.m_hoverName;
    if (!text || !ZNetScene.instance) return;
    // Here Ready can only fail because the sign or its font was missing, so the hover text is left
    // alone from then on.
    if (!Ready()) { failed = true; return; }

    if (!checkedSame) // text already in the signs' font (another mod may have set it): nothing to change
    {
      checkedSame = true;
      // Checked only on the first pass; a later change of the hover text's font is not seen.
      sameFont = signFont == text.font;
      if (sameFont) Plugin.Log.LogInfo($"The hover text already uses the sign's font ({signFont!.name}), so nothing changes.");
    }
    if (sameFont) return;

    string s = text.text;
    if (string.IsNullOrEmpty(s)) return; // nothing on the crosshair: prefix nothing
    string tag = Tag();
    if (s.StartsWith(tag, System.StringComparison.Ordinal)) return; // already tagged

    text.text = tag + s;
  }

  private static string Tag()
  {
    // The size becomes a percentage: 1.15 gives 115, which becomes "<size=115%>".
    int size = Mathf.RoundToInt(Plugin.TextSize.Value * 100f);
    bool bold = Plugin.Bold.Value;
    string font = FontTag();
    // The key holds every input of the tag, so a change to size, bold or font tag rebuilds it.
    string key = $"{size}|{bold}|{font}";
    if (tag != null && key == tagFor) return tag;
    tag = $"{font}<size={size}%>" + (bold ? "<b>" : "");
    tagFor = key;
    return tag;
  }

  private static string? tagFor, fontTag;
  private static int fontTagFor;

  // The sign's style tag: the runic font plus, when a matching material was found, the material override. The material
  // is registered with TMP under a name of our own so the tag can refer to it.
  internal static string FontTag()
  {
    // The material is used only while its texture is still the font's atlas; otherwise the font's
    // own material applies.
    Material? look = signMaterial && signFont.atlasTexture && signMaterial.mainTexture == signFont.atlasTexture ? signMaterial : null;
    // 0 stands for "no material"; the cached font tag is kept only while this id stays the same.
    int id = look ? look.GetInstanceID() : 0;
    if (fontTag != null && id == fontTagFor) return fontTag;
    string material = "";
    if (look)
    {
      // The name is one per material instance, and it is registered with TMP only once.
      string name = "PotatoRunes" + look.GetInstanceID();
      int hash = TMP_TextUtilities.GetHashCode(name);
      if (!MaterialReferenceManager.TryGetMaterial(hash, out _)) MaterialReferenceManager.AddFontMaterial(hash, look);
      material = $" material=\"{name}\"";
    }
    fontTag = $"<font=\"{signFont!.name}\"{material}>";
    fontTagFor = id;
    return fontTag;
  }

  internal static bool Ready()
  {
    if (signFont) return true;
    if (notFound || !ZNetScene.instance) return false;
    if (!FindSignFont()) notFound = true;
    return !notFound;
  }

  private static bool FindSignFont()
  {
    GameObject? sign = ZNetScene.instance.GetPrefab("sign");
    if (!sign || !sign.TryGetComponent(out Sign s) || !s.m_textWidget || !s.m_textWidget.font)
    { Plugin.Log.LogWarning("Couldn't find the game's sign or its font, so the hover text and menus keep the game's own."); return false; }

    signFont = s.m_textWidget.font;
    // Registering the font lets <font="name"> resolve. A failure is only logged, because the
    // request handler below is a second way in.
    if (!MaterialReferenceManager.TryGetFontAsset(signFont.hashCode, out _))
      try { MaterialReferenceManager.AddFontAsset(signFont); }
      catch (System.Exception e) { Plugin.Log.LogWarning($"Registering the sign's font: {e.GetBaseException().Message}"); }
    // Answers only for the sign font's name and leaves every other request alone.
    TMP_Text.OnFontAssetRequest += (hash, name) => name == signFont.name ? signFont : null;

    // The materials for this font's atlas; an outlined one is preferred.
    System.Collections.Generic.List<Material> looks = Resources.FindObjectsOfTypeAll<Material>()
      .Where(m => m && m.name.StartsWith(signFont.name, System.StringComparison.Ordinal) && m.mainTexture == signFont.material.mainTexture).ToList();
    // The exact "<font> - Outline" name wins, then any name containing Outline. With neither, no
    // override is used.
    Material? outlined = looks.FirstOrDefault(m => m.name == signFont.name + " - Outline") ?? looks.FirstOrDefault(m => m.name.IndexOf("Outline", System.StringComparison.OrdinalIgnoreCase) >= 0);
    signMaterial = outlined;
    Plugin.Log.LogInfo($"Hover text font: {signFont.name}, look: {(signMaterial ? signMaterial.name : signFont.material.name)}.");
    return true;
  }
}
