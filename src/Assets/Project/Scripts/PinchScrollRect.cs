/*
 * Extends ScrollRect so that one-finger drags pan, two-finger pinches move a normalised zoom level
 * reported through OnPinchZoom, and mouse-wheel scrolling scales the content directly. Update
 * checks the touches every frame. Once a pinch starts it sets m_blockPan, and the drag overrides
 * then stop forwarding to the base ScrollRect. Enable lets callers lock panning, which also lets
 * pinches apply without the start threshold.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using CoreFramework;
using UnityEngine.UI;

public class PinchScrollRect : ScrollRect
{
    [SerializeField] private float zoomSpeed = 0.1f;
    [SerializeField] private float maxZoom = 10f;

    private Vector3 initialScale;

    private bool m_blockPan;
    private bool m_blockZoom;
    private bool m_panDisabled;
    private bool m_scrolling;

    private float m_zoomLevel;
    private float zoomSpeedPinch = 0.003f;

    public event System.Action OnScrollBegin;
    public event System.Action OnScrollEnd;
    public event System.Action<float> OnPinchZoom;

    protected override void Awake()
    {
        // Baseline for ClampDesiredScale: wheel zoom stays between this scale and maxZoom times
        // it.
        initialScale = content.transform.localScale;
    }

    public void SetZoomLevel(float zoomLevel)
    {
        m_zoomLevel = zoomLevel;
    }

    public void Enable(bool enable, bool disableObject)
    {
        // Already in the requested state, so nothing changes.
        if (this.enabled == enable && m_panDisabled == !enable)
        {
            return;
        }

        if (disableObject)
        {
            this.enabled = enable;
        }

        // m_panDisabled is the resting value that Update restores m_blockPan to whenever the touch
        // count is not two.
        m_blockPan = m_panDisabled = !enable;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1)
        {
            return;
        }

        if (m_blockPan)
        {
            return;
        }
        OnScrollBegin.SafeInvoke();
        m_scrolling = true;
        base.OnBeginDrag(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1)
        {
            return;
        }

        if (m_blockPan)
        {
            return;
        }

        base.OnDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        Debug.Log("OnEndDrag");
        if (m_scrolling)
        {
            m_scrolling = false;
            OnScrollEnd.SafeInvoke();
        }
        base.OnEndDrag(eventData);
    }

    private void Update()
    {
        //Zooming
        if (Input.touchCount == 2 && !m_blockZoom)
        {
            Touch touch0 = Input.GetTouch(0);
            Touch touch1 = Input.GetTouch(1);

            Vector2 prevTouch0 = touch0.position - touch0.deltaPosition; // We have prev touch position and delta
            Vector2 prevTouch1 = touch1.position - touch1.deltaPosition;

            float prevMagnitude = (prevTouch0 - prevTouch1).magnitude;
            float magnitude = (touch0.position - touch1.position).magnitude;

            // Positive when the fingers close and negative when they spread; spreading them by 100
            // px gives -100, which raises m_zoomLevel by 0.3.
            float difference = prevMagnitude - magnitude;

            // Moves under 4 px are ignored until a pinch is under way. Once m_blockPan is set,
            // every change counts and panning stays blocked for the rest of the gesture.
            if (m_blockPan || (!m_blockPan && Mathf.Abs(difference) > 4.0f))
            {
                m_blockPan = true;

                m_zoomLevel -= difference * zoomSpeedPinch;
                m_zoomLevel = Mathf.Clamp(m_zoomLevel, 0.0f, 1.0f);

                OnPinchZoom.SafeInvoke(m_zoomLevel);
            }

        }
        else
        {
            m_blockPan = m_panDisabled;
        }
    }

    public override void OnScroll(PointerEventData eventData)
	{
        base.OnScroll(eventData);

		// With the default zoomSpeed, one wheel notch (scrollDelta.y of 1) adds 0.1 to every axis.
		Vector3 scaleDelta = Vector3.one * (eventData.scrollDelta.y * zoomSpeed);
		Vector3 desiredScale = content.transform.localScale + scaleDelta;

		desiredScale = ClampDesiredScale(desiredScale);

        content.transform.localScale = desiredScale;
    }

    private Vector3 ClampDesiredScale(Vector3 desiredScale)
    {
        // Per-axis clamp; with an initial scale of 1 and maxZoom of 10, the result stays between 1
        // and 10.
        desiredScale = Vector3.Max(initialScale, desiredScale);
        Vector3 maxScale = initialScale * maxZoom;
        desiredScale = Vector3.Min(maxScale, desiredScale);
        return desiredScale;
    }
}
