/*
 * A tappable purchasable: OnTapped hands this view to any OnSelected listeners.
 */
using System;
using UnityEngine;

namespace TelmeLor
{
  public sealed class PurchasableView : MonoBehaviour
  {
    public event Action<PurchasableView> OnSelected;

    public void OnTapped()
    {
      OnSelected.SafeInvoke(this);
    }
  }
}
