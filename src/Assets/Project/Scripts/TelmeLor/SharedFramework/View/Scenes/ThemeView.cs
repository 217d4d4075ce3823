/*
 * Theme screen view that turns button taps into events for listeners and handles how the puzzle
 * panel opens and closes. Puzzle buttons and stickers are parented into holder objects. Each added
 * puzzle button's selection is relayed as OnPuzzleSelected. GetScreenshotRect turns a holder's
 * area into a pixel rectangle.
 */
using System;
using CoreFramework;
using UnityEngine;
using UnityEngine.UI;

namespace TelmeLor {
    public sealed class ThemeView : SceneView
    {
        [SerializeField] public GameObject m_sceneHolder;
        [SerializeField] public ThemeBackgroundView m_themeBackgroundView;
        [SerializeField] public GameObject m_stickerHolder;
        [SerializeField] public RectTransform m_puzzleButtonHolder;
        [SerializeField] public GameObject m_openPanelButton;
        [SerializeField] public GameObject m_closePanelButton;
        [SerializeField] public Animator m_panelAnimator;

        [SerializeField] private RectTransform m_screenshotHolder;
        [SerializeField] private Canvas m_canvas;

        [SerializeField] public GameObject m_puzzlePanel;

        [SerializeField] public GameObject m_uiHolder;

        [SerializeField] public GameObject m_shareButton;
        [SerializeField] public GameObject m_logo;

        [SerializeField] public GameObject m_dragAnim;

        [SerializeField] public GameObject m_cameraFlash;

        [SerializeField] public GameObject m_shareButtons;

        [SerializeField] public UnlockPuzzlePopupView m_unlockPuzzleView;

        public event Action<PuzzleButtonView> OnPuzzleSelected;
        public event Action OnBackRequested;
        public event Action OnShareRequested;
        public event Action OnShareConfirmRequested;
        public event Action OnShareCancelRequested;
        public event Action OnOpenPanelRequested;
        public event Action OnClosePanelRequested;

        public void OnExitTapped()
        {
            OnBackRequested.SafeInvoke();
        }

        // Social buttons events.
        public void OnShareTapped()
        {
            OnShareRequested.SafeInvoke();
        }

        public void OnShareConfirmTapped()
        {
            OnShareConfirmRequested.SafeInvoke();
        }

        public void OnShareCancelTapped()
        {
            OnShareCancelRequested.SafeInvoke();
        }

        /// <summary>
        /// Multiplies the holder's size by the canvas scale factor and treats the holder's position
        /// as the centre. For example, 400x300 at factor 2, centred at (960,540), gives an 800x600
        /// rect starting at (560,240). The holder needs a centred pivot for this to line up.
        /// </summary>
        public Rect GetScreenshotRect()
        {
            Vector2 size = m_screenshotHolder.rect.size * m_canvas.scaleFactor;

            Vector2 bottomLeft = m_screenshotHolder.position;
            bottomLeft -= size * 0.5f;

            return new Rect(bottomLeft, size);
        }

        public void OnOpenPuzzlePanelTapped()
        {
            OnOpenPanelRequested.SafeInvoke();

            // The animator needs a state named ScrollOn. The share button stays hidden while the
            // panel is open.
            m_panelAnimator.Play("ScrollOn");

            m_closePanelButton.SetActive(true);
            m_openPanelButton.SetActive(false);
            m_shareButton.SetActive(false);
        }

        public void OnClosePuzzlePanelTapped()
        {
            OnClosePanelRequested.SafeInvoke();

            // Mirror of the open handler: plays ScrollOff and restores the open and share buttons.
            m_panelAnimator.Play("ScrollOff");

            m_closePanelButton.SetActive(false);
            m_openPanelButton.SetActive(true);
            m_shareButton.SetActive(true);
        }

        public void AddPuzzleButton(PuzzleButtonView buttonView)
        {
            // Passing false keeps the button's local position, rotation and scale relative to the
            // holder.
            buttonView.transform.SetParent(m_puzzleButtonHolder, false);
            // Each call adds a handler, so adding the same button twice raises OnPuzzleSelected
            // twice per tap.
            buttonView.OnSelected += OnPuzzleButtonTapped;
        }

        public void AddSticker(StickerView stickerView)
        {
            // Parented the same way as puzzle buttons, but without any event wiring.
            stickerView.transform.SetParent(m_stickerHolder.transform, false);
        }

        private void OnPuzzleButtonTapped(PuzzleButtonView btnView)
        {
            OnPuzzleSelected.SafeInvoke(btnView);
        }
    }
}
