// A plain stand-in for the game's own classes that the patches touch: the scene's prefabs, the sign, the HUD's
// hover text and status effects, and the crafting menu. Each builds its own texts on Awake, as the game's prefabs
// hold them. The patched methods are kept from being inlined, as the game's larger ones are, so Harmony's patch runs.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

public class ZNetScene : MonoBehaviour
{
  public static ZNetScene instance = null!;
  public List<GameObject> m_prefabs = [];

  private void Awake() => instance = this;

  public GameObject? GetPrefab(string name) => m_prefabs.Find(p => p && p.name == name);
}

public class Sign : MonoBehaviour
{
  public TextMeshProUGUI m_textWidget = null!;
}

public class Hud : MonoBehaviour
{
  public TextMeshProUGUI m_hoverName = null!;
  private List<RectTransform> m_statusEffects = [];

  private void Awake() => m_hoverName = Texts.Add(transform, "HoverName");

  // The text of whatever is under the crosshair.
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void UpdateCrosshair(string hoverText) => m_hoverName.text = hoverText;

  // One entry per effect, each with its name and time left, set on every call as on every frame.
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void UpdateStatusEffects(List<(string Name, string Time)> effects)
  {
    for (; m_statusEffects.Count > effects.Count; m_statusEffects.RemoveAt(m_statusEffects.Count - 1))
      Destroy(m_statusEffects[^1].gameObject);
    while (m_statusEffects.Count < effects.Count)
    {
      GameObject entry = new("StatusEffect");
      entry.transform.SetParent(transform);
      Texts.Add(entry.transform, "Name").richText = false;
      Texts.Add(entry.transform, "TimeText").richText = false;
      m_statusEffects.Add((RectTransform)entry.transform);
    }
    for (int i = 0; i < effects.Count; i++)
    {
      m_statusEffects[i].Find("Name")!.GetComponent<TMP_Text>().text = effects[i].Name;
      m_statusEffects[i].Find("TimeText")!.GetComponent<TMP_Text>().text = effects[i].Time;
    }
  }
}

public class InventoryGui : MonoBehaviour
{
  public static InventoryGui instance = null!;
  public TextMeshProUGUI m_craftingStationName = null!, m_recipeName = null!;
  public RectTransform m_recipeListRoot = null!;

  private void Awake()
  {
    instance = this;
    m_craftingStationName = Texts.Add(transform, "CraftingStationName");
    m_recipeName = Texts.Add(transform, "RecipeName");
    GameObject list = new("RecipeList");
    list.transform.SetParent(transform);
    m_recipeListRoot = (RectTransform)list.transform;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void UpdateRecipe(string station, string recipe)
  {
    m_craftingStationName.text = station;
    m_recipeName.text = recipe;
  }

  // A new row at the end of the list; a recipe that can't be made yet is drawn in grey.
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void AddRecipeToList(string recipe, bool canCraft)
  {
    GameObject row = new("RecipeElement");
    row.transform.SetParent(m_recipeListRoot);
    TextMeshProUGUI name = Texts.Add(row.transform, "name");
    name.text = recipe;
    name.color = canCraft ? new Color(1f, 1f, 1f, 1f) : new Color(0.5f, 0.5f, 0.5f, 1f);
  }
}

internal static class Texts
{
  // A child object holding a text.
  internal static TextMeshProUGUI Add(Transform parent, string name)
  {
    GameObject child = new(name);
    child.transform.SetParent(parent);
    return child.AddComponent<TextMeshProUGUI>();
  }
}
