/*
 * Puts the current theme's background sprite on a ThemeBackgroundView.
 */
using UnityEngine;
using CoreFramework;
using FrameworkOverlay;

namespace TelmeLor
{
  public class ThemeBackgroundController : Controller
  {
    private const string k_ImageFolder = "Images/Backgrounds/";

    public ThemeBackgroundView m_themeBackgroundView { get; private set; }

    public ThemeBackgroundController(LocalDirector localDirector, ThemeBackgroundView bgView) : base(localDirector)
    {
      m_themeBackgroundView = bgView;
    }
    
    /// <summary>
    /// The sprite is read from ThemeLocalDirector.s_themeSprite. When it is null, the view keeps
    /// whatever image it already has.
    /// </summary>
    public void Initialise(string imageName)
    {
      Sprite image = ThemeLocalDirector.s_themeSprite;
      if (image != null)
      {
        m_themeBackgroundView.SetImage(image);
      }
    }
  }
}
