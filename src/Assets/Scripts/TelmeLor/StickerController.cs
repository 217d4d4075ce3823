/*
 * Wraps a StickerView. It turns the view's taps into a double-click event, passes the drag events
 * on with the controller as the sender, and sets how the sticker looks when it is picked up or
 * placed. Initialise must run before use, because it loads the image from Images/Stickers/ and
 * sets m_name.
 */
using System;
using CoreFramework;
using UnityEngine;

namespace TelmeLor
{
  public class StickerController : Controller
  {
    const float k_doubleClickTime = 0.4f;
    private const string k_imagePathFormat = "Images/Stickers/{0}";
    
    public StickerView m_stickerView { get; private set; }
    public string m_name { get; private set; }

    public event Action<StickerController> OnDoubleClick;

    public event Action<StickerController> OnStartMoving;
    public event Action<StickerController> OnMoving;
    public event Action<StickerController> OnEndMoving;

    public bool m_onBackground { get; set; }

    private bool m_firstClick;
    private float m_doubleClickTimer;

    public StickerController(LocalDirector localDirector, StickerView stickerView) : base(localDirector)
    {
      m_stickerView = stickerView;
      
      // The first tap opens a 0.4 second window. A second tap inside that window raises
      // OnDoubleClick and closes it, while a late tap starts a new window from itself. Taps at 1.0
      // and 1.3 seconds fire. Taps at 1.0 and 1.5 do not, but a third tap at 1.7 does.
      m_stickerView.OnStickerTapped += view =>
      {
        if (!m_firstClick)
        {
          m_firstClick = true;
          m_doubleClickTimer = Time.time;
        }
        else
        {
          if (Time.time - m_doubleClickTimer < k_doubleClickTime)
          {
            m_firstClick = false;
            
            OnDoubleClick.SafeInvoke(this);
          }
          else
          {
            m_doubleClickTimer = Time.time;
          }
        }
      };
      
      m_stickerView.OnStartMoving += view =>
      {
        OnStartMoving.SafeInvoke(this);
      };
      
      m_stickerView.OnMoving += view =>
      {
        OnMoving.SafeInvoke(this);
      };
      
      m_stickerView.OnEndMoving += view =>
      {
        OnEndMoving.SafeInvoke(this);
      };
    }

    public virtual void Initialise(string imageName)
    {
      m_name = imageName;
      var imagePath = String.Format(k_imagePathFormat, imageName);
      
      m_stickerView.Initialise(imagePath);
    }
    
    public void SetStickerPosition(Vector2 position)
    {
      m_stickerView.transform.localPosition = position;
    }

    /// <summary>
    /// Enlarges the image to 1.2 times its native size and shows the shadow offset by (50, 25). It
    /// then moves the sticker last among its siblings so it draws over them.
    /// </summary>
    public void Pickup()
    {
      m_stickerView.m_image.SetNativeSize();
      m_stickerView.m_shadowImage.SetNativeSize();
      m_stickerView.m_imageTransform.localScale = new Vector2(1.2f, 1.2f);
      m_stickerView.m_shadowImage.gameObject.SetActive(true);
      m_stickerView.m_shadowTransform.localPosition = new Vector2(50, 25);

      m_stickerView.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Returns the image to scale 1, then hides the shadow and moves it back to the centre before
    /// playing the Sticker_Placed animation.
    /// </summary>
    public void Place()
    {
      m_stickerView.m_image.SetNativeSize();
      m_stickerView.m_imageTransform.localScale = new Vector2(1, 1);
      m_stickerView.m_shadowImage.gameObject.SetActive(false);
      m_stickerView.m_shadowTransform.localPosition = new Vector2(0, 0);
      
      m_stickerView.m_animator.PlayAnimation("Sticker_Placed");
    }
  }
}
