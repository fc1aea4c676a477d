// A plain stand-in for Unity's UI: only the color that the text components inherit.
namespace UnityEngine.UI;

public class Graphic : MonoBehaviour
{
  public Color color { get; set; } = new(1f, 1f, 1f, 1f);
}
