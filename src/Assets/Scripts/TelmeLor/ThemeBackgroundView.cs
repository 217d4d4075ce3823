/*
 * Lets a controller swap the sprite on the background Image set in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelmeLor
{
  public sealed class ThemeBackgroundView : MonoBehaviour
  {
    
    #pragma warning disable 649
    [SerializeField] private Image m_image;

    public void SetImage(Sprite imageSprite)
    {
      m_image.sprite = imageSprite;
    }
  }
}
