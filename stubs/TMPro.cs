// A plain stand-in for TextMesh Pro: texts, font assets and the registry of fonts and materials. No text rendering.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro;

public class TMP_Text : Graphic
{
  public string text { get; set; } = "";
  public TMP_FontAsset? font { get; set; }
  public bool richText { get; set; } = true;

  // Asked for a font that a <font> tag names and the registry lacks; nothing here draws text, so nothing asks.
#pragma warning disable CS0067
  public static event Func<int, string, TMP_FontAsset?>? OnFontAssetRequest;
#pragma warning restore CS0067
}

public class TextMeshProUGUI : TMP_Text { }

public class TMP_FontAsset : UnityEngine.Object
{
  public Material material { get; set; } = null!;
  public Texture atlasTexture { get; set; } = null!;
  public int hashCode => TMP_TextUtilities.GetHashCode(name);
}

public static class TMP_TextUtilities
{
  public static int GetHashCode(string s)
  {
    int hash = 17;
    foreach (char c in s) hash = unchecked(hash * 31 + c);
    return hash;
  }
}

// Fonts and materials by hash, as <font> and material= in rich text look them up.
public static class MaterialReferenceManager
{
  private static readonly Dictionary<int, TMP_FontAsset> fonts = [];
  private static readonly Dictionary<int, Material> materials = [];

  public static void AddFontAsset(TMP_FontAsset font) => fonts.Add(font.hashCode, font);
  public static bool TryGetFontAsset(int hash, out TMP_FontAsset font) => fonts.TryGetValue(hash, out font!);
  public static void AddFontMaterial(int hash, Material material) => materials.Add(hash, material);
  public static bool TryGetMaterial(int hash, out Material material) => materials.TryGetValue(hash, out material!);
}
