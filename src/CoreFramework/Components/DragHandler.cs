/*
 * Shifts the object by the pointer's movement since the drag began, clamps its local position to
 * the bounds from SetBounds, and reports start, move and end through events. A drag is only picked
 * up if the component is enabled when it begins. m_dragging then gates the move and end callbacks,
 * so a drag that began while disabled changes nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CoreFramework
{
  /// <summary>
  /// Moves its object with the pointer while dragged, kept within bounds of its parent's space
  /// </summary>
  public sealed class DragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
  {
    public event Action OnStartMoving;
    public event Action OnMoving;
    public event Action OnEndMoving;

    /// <summary>
    /// These stay infinite until SetBounds is called, so the object moves freely.
    /// </summary>
    private Vector2 m_min = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
    private Vector2 m_max = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
    private bool m_dragging;
    private Vector2 m_pointerStartPosition;
    private Vector3 m_startPosition;

    public void SetBounds(float minX, float minY, float maxX, float maxY)
    {
      m_min = new Vector2(minX, minY);
      m_max = new Vector2(maxX, maxY);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
      if (!enabled)
      {
        return;
      }

      m_dragging = true;
      m_pointerStartPosition = eventData.position;
      m_startPosition = transform.localPosition;
      OnStartMoving.SafeInvoke();
    }

    public void OnDrag(PointerEventData eventData)
    {
      if (!m_dragging)
      {
        return;
      }

      Vector2 delta = eventData.position - m_pointerStartPosition;
      // The pointer's screen delta is added unscaled to the starting local position, and then each
      // axis is clamped: starting at x 100 with a delta of 80 and a max of 150 gives 150; z is
      // kept.
      transform.localPosition = new Vector3(Mathf.Clamp(m_startPosition.x + delta.x, m_min.x, m_max.x),
        Mathf.Clamp(m_startPosition.y + delta.y, m_min.y, m_max.y), m_startPosition.z);
      OnMoving.SafeInvoke();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
      if (!m_dragging)
      {
        return;
      }

      m_dragging = false;
      OnEndMoving.SafeInvoke();
    }
  }
}
