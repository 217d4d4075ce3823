/*
 * Scales a RectTransform uniformly so that its original aspect ratio fits inside its parent, then
 * multiplies by a filling percentage. It starts hidden at zero scale and computes the fit in a
 * GlobalDirector.WaitForFrame callback. Update keeps retrying until the parent has a usable size.
 */
using CoreFramework;
using UnityEngine;

namespace TelmeLor
{
	public sealed class ContentScaleFitter : MonoBehaviour
	{
		[SerializeField] private float m_fillingPercentage = 1.0f;

		private RectTransform m_rectTransform;
		private Coroutine m_coroutine;
		private bool m_requestScale;

		private Vector2 m_originalSize = Vector2.one;
		private float m_aspectRatio = 1.0f;

		private void Awake()
		{
			m_rectTransform = (RectTransform)(transform);
			m_originalSize = m_rectTransform.rect.size;
			m_aspectRatio = m_originalSize.x / m_originalSize.y;

			m_rectTransform.localScale = Vector2.zero;
			UpdateScale();
		}

		private void Update()
		{
			if (m_requestScale)
			{
				m_requestScale = false;
				UpdateScale();
			}
		}

		private void OnDestroy()
		{
			m_coroutine.Stop();
		}

		public void SetFillingPercentage(float percentage)
		{
			m_fillingPercentage = percentage;
			RequestScale();
		}

		public void RequestScale()
		{
			m_requestScale = true;
		}

		private void UpdateScale()
		{
			m_coroutine.Stop();
			m_coroutine = GlobalDirector.WaitForFrame(() =>
			{
				bool valid = false;
				if (transform.parent != null)
				{
					// The parent must be a RectTransform, or the cast throws.
					var parent = (RectTransform)transform.parent;
					Vector2 currentSize = m_originalSize;
					Vector2 parentSize = parent.rect.size;
					if (parentSize != Vector2.zero)
					{
						// Fits to height first, then to width if too wide. A 200x100 original in a
						// 300x300 parent gives 600x300, then 300x150, so the scale is 1.5 times
						// m_fillingPercentage.
						currentSize = new Vector2(parentSize.y * m_aspectRatio, parentSize.y);

						if (currentSize.x > parentSize.x)
						{
							currentSize = new Vector2(parentSize.x, parentSize.x / m_aspectRatio);
						}

						Vector2 div = currentSize / m_originalSize;
						float resultScale = Mathf.Min(div.x, div.y) * m_fillingPercentage;
						m_rectTransform.localScale = Vector2.one * resultScale;
						valid = resultScale != 0.0f;
					}
				}

				// No parent, a zero-size parent or a zero result sets the flag, so Update tries
				// again next frame.
				if (!valid)
				{
					m_requestScale = true;
				}
			});
		}
	}
}
