/*
 * Parents powerup and IAP views into their scroll holders and relays their taps outward as
 * OnPowerupSelected and OnIAPSelected. The credits and powerups buttons scroll the ScrollSnap to
 * the block named IAP or Powerups.
 */
using System;
using CoreFramework;
using UnityEngine;
using UnityEngine.UI;

namespace TelmeLor
{
  public sealed class ShopView : SceneView
  {
    private const string k_iapBlockName = "IAP";
    private const string k_powerupsBlockName = "Powerups";

    public event Action<PurchasableView> OnPowerupSelected;
    public event Action<IAPView> OnIAPSelected;

#pragma warning disable 649
    [SerializeField] private ScrollSnap m_scrollSnap;
    [SerializeField] private RectTransform m_boostersHolder;
    [SerializeField] private RectTransform m_coversHolder ;
    [SerializeField] private GameObject m_coversObject;
    [SerializeField] private RectTransform m_powerupsHolder;
    [SerializeField] private RectTransform m_iapHolder;
    [SerializeField] private GameObject m_iapObject;
#pragma warning restore 649
    
    public void AddPowerup(PurchasableView powerupView)
    {
      // Passing false keeps the view's local layout values instead of its world position, so the
      // view sits inside the holder's layout.
      powerupView.transform.SetParent(m_powerupsHolder, false);
      powerupView.OnSelected += OnPowerupTapped;
    }

    public void AddIAP(IAPView iapView)
    {
      iapView.transform.SetParent(m_iapHolder, false);
      iapView.OnSelected += OnIAPTapped;
    }

    public void ShowIAPs(bool show)
    {
      m_iapObject.SafeSetActive(show);
    }

    public void OnCreditsTapped()
    {
      // The block names must match the names the ScrollSnap knows.
      m_scrollSnap.RequestSnap(k_iapBlockName, null);
    }

    public void OnPowerupsTapped()
    {
      m_scrollSnap.RequestSnap(k_powerupsBlockName, null);
    }

    private void OnPowerupTapped(PurchasableView selectedView)
    {
      OnPowerupSelected.SafeInvoke(selectedView);
    }

    private void OnIAPTapped(IAPView iapView)
    {
      OnIAPSelected.SafeInvoke(iapView);
    }
  }
}
