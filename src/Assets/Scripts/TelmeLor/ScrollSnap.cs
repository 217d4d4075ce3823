/*
 * Jumps a scroll view so that a named child of its content sits at the content's origin, then
 * calls back at once, with no animation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TelmeLor
{
  public sealed class ScrollSnap : MonoBehaviour
  {
#pragma warning disable 649
    [SerializeField] private ScrollRect m_scrollRect;
#pragma warning restore 649

    public void RequestSnap(string blockName, Action callback)
    {
      var content = m_scrollRect.content;
      // Negating the child's local position moves the content the opposite way: a child at (0,
      // -400) puts the content at (0, 400).
      content.localPosition = content.Find(blockName).localPosition * -1f;
      callback.SafeInvoke();
    }
  }
}
