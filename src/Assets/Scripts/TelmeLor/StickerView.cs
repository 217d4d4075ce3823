/*
 * Turns pointer and drag input on a sticker into events for StickerController. A pointer release
 * becomes OnStickerTapped. The DragHandler's start, move and end become OnStartMoving, OnMoving
 * and OnEndMoving. Initialise loads one sprite into the main image, the icon and the shadow.
 */
using System;
using CoreFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TelmeLor
{
  public class StickerView : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
  {
    public event Action<StickerView> OnStickerTapped;
    
    public event Action<StickerView> OnStartMoving;
    public event Action<StickerView> OnMoving;
    public event Action<StickerView> OnEndMoving;
    
#pragma warning disable 649
    [SerializeField] public Image m_image;
    [SerializeField] public Image m_icon;
    [SerializeField] private DragHandler m_dragHandler;
    [SerializeField] public Animator m_animator;
    [SerializeField] public Transform m_imageTransform;
    [SerializeField] public Image m_shadowImage;
    [SerializeField] public Transform m_shadowTransform;
#pragma warning restore 649
    
    public bool m_allowDrag = true;

    private StickerData m_stickerData;

    /// <summary>
    /// The drag handler is optional. When there is one, it is subscribed here and given fixed
    /// bounds, and OnDestroy unsubscribes it again.
    /// </summary>
    private void Awake()
    {
      if (m_dragHandler != null)
      {
        m_dragHandler.OnStartMoving += OnDragStarted;
        m_dragHandler.OnMoving += OnDragged;
        m_dragHandler.OnEndMoving += OnDragEnded;
        m_dragHandler.SetBounds(-512, -1260, 512, 1260);
      }
    }

    protected virtual void OnDestroy()
    {
      if (m_dragHandler != null)
      {
        m_dragHandler.OnStartMoving -= OnDragStarted;
        m_dragHandler.OnMoving -= OnDragged;
        m_dragHandler.OnEndMoving -= OnDragEnded;
      }
    }

    public void Initialise(string imagePath)
    {
      m_image.sprite = Resources.Load<Sprite>(imagePath);
      m_icon.sprite = m_image.sprite;
      m_shadowImage.sprite = m_image.sprite;
      
      m_image.SetNativeSize();

      AllowDrag(true);
    }

    /// <summary>
    /// With no drag handler this call changes nothing, including m_allowDrag.
    /// </summary>
    public void AllowDrag(bool draggable)
    {
      if (m_dragHandler != null)
      {
        m_allowDrag = draggable;
        m_dragHandler.enabled = draggable;
      }
    }

    public void MaskImage()
    {
      // A black tint hides the picture and leaves a silhouette. RevealImage restores the white
      // tint, which shows the sprite's own colours.
      m_image.color = new Color(0, 0, 0);
    }

    public void RevealImage()
    {
      m_image.color = new Color(1, 1, 1);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
      OnStickerTapped.SafeInvoke(this);
    }

    /// <summary>
    /// Left empty but kept, because Unity sends pointer-up only to an object that also handles
    /// pointer-down.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    private void OnDragStarted()
    {
      OnStartMoving.SafeInvoke(this);
    }

    private void OnDragged()
    {
      OnMoving.SafeInvoke(this);
    }

    private void OnDragEnded()
    {
      OnEndMoving.SafeInvoke(this);
    }
  }
}
