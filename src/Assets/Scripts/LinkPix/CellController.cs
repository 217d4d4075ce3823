/*
 * Wraps a pooled CellView with state for one cell: its CellData, grid position, id and a completed
 * flag. It re-raises the view's touch events as its own, passing itself as the argument. A
 * controller is built once per pooled object and re-initialised with new data on each use. Undo
 * detects a double tap on a completed cell. SetCompleted tracks whether the completion animation
 * is still running, and Undo refuses a double tap while it is. The display methods pass straight
 * through to the view.
 */
using UnityEngine;
using System;
using CoreFramework;

namespace LinkPix
{
	public class CellController : Controller
	{
		public enum SelectedTileState
		{
			// straight, dots only
			SelectedTileState_FirstTile = 0,	// start tile, ring with dot inside
			SelectedTileState_FirstTileLinked,  // start tile when it is connected to something, ring with path from edge to center
			SelectedTileState_CrossLinkHalf, 	// straight link with dot in center
			SelectedTileState_CrossLink,		// straight link no dot
            SelectedTileState_CornerLink		// corner link
		};

        /// <summary>
        /// The window, in seconds, between two taps for Undo to count them as a double tap.
        /// </summary>
        private const float k_doubleClickTime = 0.4f;

        public CellView m_cellView { get; private set; }
		public CellData m_cellData { get; private set; }

		public bool m_complete { get; private set; }

		public Vector2 m_gridPosition { get; set; }

		public int m_id { get; set; }

        private bool m_firstClick;
        private float m_doubleClickTimer;
        /// <summary>
        /// True from SetCompleted until the view's completion callback fires. While it is true,
        /// Undo reports false even for a valid double tap.
        /// </summary>
        private bool m_completeAnimation;

        public event Action<CellController> OnCellTouchDown;
        public event Action<CellController> OnCellTouchUp;
        public event Action<CellController> OnCellTouchEnter;

        /// <summary>
        /// The view handlers are subscribed once, here. Because a controller outlives each use of
        /// its pooled object, listeners attach to the controller's events rather than to the
        /// view's.
        /// </summary>
        public CellController(LocalDirector localDirector, CellView cellView)
			: base(localDirector)
		{
			m_cellView = cellView;

			m_cellView.OnCellTouchDown += (view) =>
			{
				OnCellTouchDown.SafeInvoke(this);
			};
			m_cellView.OnCellTouchUp += (view) =>
			{
				OnCellTouchUp.SafeInvoke(this);
			};
			m_cellView.OnCellTouchEnter += (view) =>
			{
				OnCellTouchEnter.SafeInvoke(this);
			};
		}

		/// <summary>
		/// Clears the tap state so a tap from the object's previous use cannot pair with a new one.
		/// </summary>
		public virtual void Initialise(CellData cellData, int cellId)
		{
            m_firstClick = false;
            m_doubleClickTimer = 0f;

            m_complete = false;
			m_cellData = cellData;
			m_id = cellId;

			m_cellView.Initialise(cellData);
		}

		/// <summary>
		/// A cell can be selected only while it is not complete and its link count is non-zero. A
		/// zero-link cell can never be selected.
		/// </summary>
		public bool CanSelectCell()
		{
			if (m_complete == false)
			{
				if (m_cellData.m_numLinks == 0)
				{
					return false;
				}
				return true;
			}

			return false;
		}

        /// <summary>
        /// Calls the callback once per call, with true only on a valid double tap of a completed
        /// cell. For example, taps at 10.0 s and 10.3 s give false, then true. Taps at 10.0 s and
        /// 10.5 s give false twice, and the second tap starts a new window at 10.5 s. A cell that
        /// is not complete always gives false.
        /// </summary>
        public void Undo(Action<bool> callback)
        {
            if (m_complete == true)
            {
                if (m_firstClick == false)
                {
                    m_firstClick = true;
                    m_doubleClickTimer = Time.time;

                    callback.SafeInvoke(false);
                }
                else if (Time.time - m_doubleClickTimer < k_doubleClickTime)
                {
                    m_firstClick = false;

                    // The tap state has already been cleared, so a double tap during the animation
                    // is used up and a fresh pair of taps is needed.
                    if (m_completeAnimation == true)
                    {
                        callback.SafeInvoke(false);
                    }
                    else
                    {
                        callback.SafeInvoke(true);
                    }
                }
                else
                {
                    m_doubleClickTimer = Time.time;
                    callback.SafeInvoke(false);
                }
            }
            else
            {
                callback.SafeInvoke(false);
            }
        }

		public void SetSelectedColour(Color colour)
		{
			m_cellView.SetSelectedColour(colour);
		}

		public void SetCompletedColour(Color colour)
		{
			m_cellView.SetCompletedColour(colour);
		}

		public void SelectCell(bool updateNumberColour)
		{
			m_cellView.SetSelected(updateNumberColour);
		}

		public void SetSelectedImage(SelectedTileState state, float rotation = 0)
		{
			m_cellView.SetSelectedImage(state, rotation);
		}

		public void SetSelectedHighlightImage(SelectedTileState state, float rotation = 0)
		{
			m_cellView.SetSelectedHighlightImage(state, rotation);
		}

		public void DeselectCell()
		{
			m_cellView.SetDeselected();
		}

        public void SetCompleted(bool animate = true, Action onComplete = null)
		{
            // The flag is set before the view call, so a view that calls back at once still leaves
            // it false afterwards.
            m_completeAnimation = true;
			m_cellView.SetCompleted(animate, ()=>
			{
				m_completeAnimation = false;
                onComplete.SafeInvoke();
            });

			// The cell counts as complete at once, not when the animation ends, so CanSelectCell
			// returns false from this point.
			m_complete = true;
		}

		public void SetUnused()
		{
			m_cellView.SetUnused();

			// Clears completion, so a cell with links can be selected again.
			m_complete = false;
		}

		public void BeginEnterAnimation()
		{
			m_cellView.BeginEnterAnimation();
		}

		public void BeginExitAnimation()
		{
			m_cellView.BeginExitAnimation();
		}

		public void VisibilityTest()
		{
			m_cellView.VisibilityTest();
		}

		public void SetVisible()
		{
			m_cellView.SetVisible();
		}

		public void SetInvisible()
		{
			m_cellView.SetInvisible();
		}

		public void PlayPuzzleCompleteCeremony()
		{
			m_cellView.PlayPuzzleCompleteCeremony();
		}
			
		public void HighlightCell(bool enable)
		{
			// Uses the same test as CanSelectCell: zero-link or completed cells are never
			// highlighted.
			if (m_cellData.m_numLinks > 0 && m_complete == false)
			{
				m_cellView.HighlightCell(enable);
			}
		}
	}
}
