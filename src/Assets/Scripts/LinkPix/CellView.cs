/*
 * Draws one board cell and raises pointer down, up and enter as events carrying the cell. Callers
 * first give it the cell's data with Initialise, then drive selection, completion, highlight and
 * visibility from outside. Every scale animation goes through ScaleTo, which stops the running
 * tween first, so at most one tween moves the scale. Hiding turns off the five graphic components
 * and leaves the object active.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LinkPix
{
	public class CellView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler
	{
		private const float k_enterDuration = 0.25f;
		private const float k_exitDuration = 0.2f;
		private const float k_completeDuration = 0.2f;
		/// <summary>
		/// A completed cell pops from 80% of its board scale up to full size.
		/// </summary>
		private const float k_completeStartScale = 0.8f;
		private const float k_ceremonyDuration = 0.4f;
		/// <summary>
		/// The ceremony starts each cell at 120% of its board scale and shrinks it back.
		/// </summary>
		private const float k_ceremonyScale = 1.2f;

		[SerializeField]
		private TextMeshProUGUI m_numberText = null;

		[SerializeField]
		private Image m_backgroundImage = null;

		[SerializeField]
		private Image m_selectedImage = null;

		[SerializeField]
		private Image m_selectedHighlightImage = null;

		[SerializeField]
		private Image m_highlightImage = null;

		// One sprite per CellController.SelectedTileState
		[SerializeField]
		private Sprite m_firstTileSprite = null;

		[SerializeField]
		private Sprite m_firstTileLinkedSprite = null;

		[SerializeField]
		private Sprite m_crossLinkHalfSprite = null;

		[SerializeField]
		private Sprite m_crossLinkSprite = null;

		[SerializeField]
		private Sprite m_cornerLinkSprite = null;

		[SerializeField]
		private Color m_numberColour = new Color(0.0f, 0.0f, 0.0f, 1.0f);

		[SerializeField]
		private Color m_selectedNumberColour = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		[SerializeField]
		private Color m_unusedColour = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		public event Action<CellView> OnCellTouchDown;
		public event Action<CellView> OnCellTouchUp;
		public event Action<CellView> OnCellTouchEnter;

		/// <summary>
		/// Kept until SetCompleted paints the background with it.
		/// </summary>
		public Color m_completedColour { get; private set; }

		// Set by the grid: the board's transform and half its size, to tell whether the cell is on the visible board
		public Transform m_parentTransform { get; set; }
		public Vector2 m_visibleBoardSize { get; set; }
		// Set by the grid: the scale that makes the cell one cell of the board, which the animations return to
		public Vector3 m_cellScale { get; set; }

		private CellData m_cellData;
		private Tween m_tween;
		/// <summary>
		/// SetGraphicsEnabled skips the work when this already matches, so it has to start equal to
		/// the components' enabled state.
		/// </summary>
		private bool m_visible = true;

		public void Initialise(CellData cellData)
		{
			m_cellData = cellData;

			// A reused cell may still have a tween running from its last use, so it is stopped
			// before the scale is reset to one.
			StopTween();
			transform.localScale = Vector3.one;
			// A cell with zero links shows no number.
			m_numberText.text = cellData.m_numLinks > 0 ? cellData.m_numLinks.ToString() : string.Empty;

			SetUnused();
			SetVisible();
		}

		public void SetSelectedColour(Color colour)
		{
			m_selectedImage.color = colour;
			m_selectedHighlightImage.color = colour;
		}

		public void SetCompletedColour(Color colour)
		{
			m_completedColour = colour;
		}

		/// <summary>
		/// With false, the number keeps its current colour while the selection image appears.
		/// </summary>
		public void SetSelected(bool updateNumberColour)
		{
			m_selectedImage.gameObject.SetActive(true);
			if (updateNumberColour)
			{
				m_numberText.color = m_selectedNumberColour;
			}
		}

		public void SetSelectedImage(CellController.SelectedTileState state, float rotation)
		{
			SetLinkImage(m_selectedImage, state, rotation);
		}

		public void SetSelectedHighlightImage(CellController.SelectedTileState state, float rotation)
		{
			// Turns on the highlight image; the plain selection image is only turned on by
			// SetSelected.
			m_selectedHighlightImage.gameObject.SetActive(true);
			SetLinkImage(m_selectedHighlightImage, state, rotation);
		}

		public void SetDeselected()
		{
			m_selectedImage.gameObject.SetActive(false);
			m_selectedHighlightImage.gameObject.SetActive(false);
			m_numberText.color = m_numberColour;
		}

		public void SetCompleted(bool animate, Action onComplete)
		{
			SetDeselected();
			m_highlightImage.gameObject.SetActive(false);
			m_backgroundImage.color = m_completedColour;
			m_numberText.color = m_selectedNumberColour;

			// With animate, onComplete runs when the pop tween ends; without it, the scale is set
			// at once and onComplete runs right away.
			if (animate)
			{
				// For a cell scale of (0.5, 0.5, 1) the pop starts at (0.4, 0.4, 0.8), because
				// every axis is scaled.
				ScaleTo(m_cellScale * k_completeStartScale, m_cellScale, k_completeDuration, onComplete);
			}
			else
			{
				StopTween();
				transform.localScale = m_cellScale;
				onComplete.SafeInvoke();
			}
		}

		public void SetUnused()
		{
			SetDeselected();
			m_highlightImage.gameObject.SetActive(false);
			m_backgroundImage.color = m_unusedColour;
		}

		public void BeginEnterAnimation()
		{
			ScaleTo(Vector3.zero, m_cellScale, k_enterDuration);
		}

		public void BeginExitAnimation()
		{
			// The exit shrinks from the current scale, so it carries on smoothly from an enter
			// animation that is only part done.
			ScaleTo(transform.localScale, Vector3.zero, k_exitDuration);
		}

		public void VisibilityTest()
		{
			// The cell counts as on the board when its offset from the board's position is within
			// the half size times the board's scale. For example, a half size of 512 and a board
			// scale of 2 allow 1024 units on each axis.
			Vector3 offset = transform.position - m_parentTransform.position;
			Vector3 boardScale = m_parentTransform.localScale;

			bool onBoard = Mathf.Abs(offset.x) <= m_visibleBoardSize.x * boardScale.x && Mathf.Abs(offset.y) <= m_visibleBoardSize.y * boardScale.y;
			// The cell's position must also lie within 0 to Screen.width and 0 to Screen.height.
			bool onScreen = transform.position.x >= 0.0f && transform.position.x <= Screen.width && transform.position.y >= 0.0f && transform.position.y <= Screen.height;

			if (onBoard && onScreen)
			{
				SetVisible();
			}
			else
			{
				SetInvisible();
			}
		}

		public void SetVisible()
		{
			SetGraphicsEnabled(true);
		}

		public void SetInvisible()
		{
			SetGraphicsEnabled(false);
		}

		public void PlayPuzzleCompleteCeremony()
		{
			// The finished picture: every cell shows its own colour, without numbers or links
			SetDeselected();
			m_highlightImage.gameObject.SetActive(false);
			m_numberText.text = string.Empty;
			// The background shows the colour from the cell data, the same one on every play.
			m_backgroundImage.color = m_cellData.m_colour;
			SetVisible();

			ScaleTo(m_cellScale * k_ceremonyScale, m_cellScale, k_ceremonyDuration);
		}

		public void HighlightCell(bool enable)
		{
			m_highlightImage.gameObject.SetActive(enable);
		}

		// Back to the pool: no animation left running, nothing selected
		public void Despawn()
		{
			StopTween();
			transform.localScale = Vector3.one;
			SetDeselected();
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			OnCellTouchDown.SafeInvoke(this);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			OnCellTouchUp.SafeInvoke(this);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			OnCellTouchEnter.SafeInvoke(this);
		}

		private void SetLinkImage(Image image, CellController.SelectedTileState state, float rotation)
		{
			image.sprite = GetLinkSprite(state);
			image.transform.localEulerAngles = new Vector3(0.0f, 0.0f, rotation);
		}

		/// <summary>
		/// Any state not listed gets the corner sprite.
		/// </summary>
		private Sprite GetLinkSprite(CellController.SelectedTileState state)
		{
			switch (state)
			{
				case CellController.SelectedTileState.SelectedTileState_FirstTile:
					return m_firstTileSprite;
				case CellController.SelectedTileState.SelectedTileState_FirstTileLinked:
					return m_firstTileLinkedSprite;
				case CellController.SelectedTileState.SelectedTileState_CrossLinkHalf:
					return m_crossLinkHalfSprite;
				case CellController.SelectedTileState.SelectedTileState_CrossLink:
					return m_crossLinkSprite;
				default:
					return m_cornerLinkSprite;
			}
		}

		private void SetGraphicsEnabled(bool enabled)
		{
			// Returns early when nothing changes, so calling VisibilityTest often does not touch
			// the five components each time.
			if (m_visible == enabled)
			{
				return;
			}

			m_visible = enabled;
			m_numberText.enabled = enabled;
			m_backgroundImage.enabled = enabled;
			m_selectedImage.enabled = enabled;
			m_selectedHighlightImage.enabled = enabled;
			m_highlightImage.enabled = enabled;
		}

		private void ScaleTo(Vector3 from, Vector3 to, float duration, Action onComplete = null)
		{
			StopTween();
			transform.localScale = from;
			// The tween reads and writes localScale through these accessors. OnComplete clears
			// m_tween before the callback, so a tween that the callback starts is not cleared
			// afterwards.
			m_tween = DOTween.To(() => transform.localScale, (scale) => transform.localScale = scale, to, duration)
				.OnComplete(() =>
				{
					m_tween = null;
					onComplete.SafeInvoke();
				});
		}

		/// <summary>
		/// Called before each new tween and from Initialise and Despawn, so no two tweens fight
		/// over the scale.
		/// </summary>
		private void StopTween()
		{
			m_tween.Stop(false);
			m_tween = null;
		}
	}
}
