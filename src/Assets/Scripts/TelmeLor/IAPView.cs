/*
 * Displays an item's name, description and cost in three text fields; a tap calls OnTapped, which
 * passes this view to any OnSelected listeners.
 */
using System;
using TMPro;
using UnityEngine;

namespace TelmeLor
{
  public sealed class IAPView : MonoBehaviour
  {
    public event Action<IAPView> OnSelected;

#pragma warning disable 649
    [SerializeField] public TextMeshProUGUI m_name;
    [SerializeField] public TextMeshProUGUI m_description;
    [SerializeField] public TextMeshProUGUI m_cost;
#pragma warning restore 649

    public void OnTapped()
    {
      OnSelected.SafeInvoke(this);
    }
  }
}
