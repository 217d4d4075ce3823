/*
 * Turns the screen's button, slider and scroll callbacks into events and adds no game logic, apart
 * from panel toggles and board fades on a canvas group. PlayIntro sets the board's alpha to zero.
 * ShowBoard later fades it in and raises OnTriggerGridIntro only when the fade ends, so the grid
 * intro waits for a visible board. PlayOutro can fade the board out alongside the Outro animation.
 */
using System;
using CoreFramework;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LinkPix
{
    /// <summary>
    /// The puzzle screen: top bar, board, zoom slider, tutorial, hint and credit menus and the completion panels
    /// </summary>
    public sealed class PuzzleView : SceneView
    {
        /// <summary>
        /// Used only by the outro fade; ShowBoard takes its duration from the caller.
        /// </summary>
        private const float k_boardFadeDuration = 0.5f;

        [SerializeField] public PuzzleTimer m_puzzleTimer;
        [SerializeField] public PowerupView m_powerupHintView;
        [SerializeField] public TextMeshProUGUI m_hintText;
        [SerializeField] public GridView m_gridView;
        [SerializeField] public DynamicBackgroundView m_gridBackgroundView;
        [SerializeField] public GameObject m_linkInfoFloater;
        [SerializeField] public PuzzleButtonComponent m_quitButton;
        [SerializeField] public PuzzleButtonComponent m_resetButton;
        [SerializeField] public PuzzleButtonComponent m_nextButton;
        [SerializeField] public GameObject m_puzzleCompletePanel;
        [SerializeField] public GameObject m_bestTimeBadge;
        [SerializeField] public GameObject m_puzzleCompleteCeremony;
        [SerializeField] public Slider m_zoomSlider;
        [SerializeField] public GameObject m_tutorialHolder;
        [SerializeField] public GameObject m_topBarInputBlocker;
        [SerializeField] public GameObject m_boardInputBlocker;
        [SerializeField] public Animator m_tutorialAnimator;
        [SerializeField] public GameObject m_tutorialButton;
        [SerializeField] public CreditsMenuView m_creditsMenuView;
        [SerializeField] public HintsMenuView m_hintsMenuView;
        [SerializeField] public TextMeshProUGUI m_puzzleCompleteTime;
        [SerializeField] public ScrollRect m_puzzleScrollRect;
        [SerializeField] public Transform m_puzzleGridTransform;
        [SerializeField] public Image m_stickerImage;
        [SerializeField] public RectTransform m_stickerUnlockedPanel;
        [SerializeField] public Animator m_stickerUnlockedAnimator;
        [SerializeField] public Animator m_hintButtonAnimator;
        [SerializeField] public GameObject m_hintOverlay;

        [SerializeField] private Animator m_animator;
        [SerializeField] private CanvasGroup m_boardCanvasGroup;

        public event Action<Vector2> OnGridMovement;
        public event Action OnQuitRequested;
        public event Action OnResetRequested;
        public event Action OnTriggerGridIntro;
        public event Action OnHintRequested;
        public event Action<float> OnZoomLevelChange;
        public event Action OnNextTutorialRequested;
        public event Action OnTutorialRequested;
        public event Action OnStickerDismiss;

        // The screen as the puzzle starts: no link, menu, blocker or completion panel showing
        public void Initialise()
        {
            // The reset button, timer and hint button are not in this list, so they keep whatever
            // state the scene gives them.
            foreach (GameObject hidden in new[] { m_linkInfoFloater, m_puzzleCompletePanel, m_bestTimeBadge, m_puzzleCompleteCeremony,
                m_tutorialHolder, m_topBarInputBlocker, m_boardInputBlocker, m_hintOverlay, m_quitButton.gameObject, m_nextButton.gameObject,
                m_stickerUnlockedPanel.gameObject, m_hintsMenuView.gameObject, m_creditsMenuView.gameObject })
            {
                hidden.SafeSetActive(false);
            }
            m_zoomSlider.value = 0f;
        }

        public void SetLinkInfoText(string text)
        {
            // Passing true finds the text even while the floater is inactive, as it is after
            // Initialise.
            m_linkInfoFloater.GetComponentInChildren<TextMeshProUGUI>(true).text = text;
        }

        public void SetLinkWarningAnim(bool enabled)
        {
            // The floater's animator needs states named "Warning" and "Idle".
            m_linkInfoFloater.GetComponent<Animator>().Play(enabled ? "Warning" : "Idle");
        }

        public void ShowBoard(float delay, float duration)
        {
            // The fade starts only after the delay and runs from the current alpha. With a delay
            // of 0.5 and a duration of 1, the board is opaque at 1.5 seconds, and
            // OnTriggerGridIntro fires then.
            DOTween.Sequence()
                .AppendInterval(delay)
                .AppendCallback(() => DOTween.To(() => m_boardCanvasGroup.alpha, alpha => m_boardCanvasGroup.alpha = alpha, 1f, duration)
                    .OnComplete(() => OnTriggerGridIntro.SafeInvoke()));
        }

        public void PlayIntro(Action callback, bool firstPlay)
        {
            m_boardCanvasGroup.alpha = 0f;
            // The board is hidden before either intro plays and stays hidden until ShowBoard fades
            // it in.
            m_animator.PlayAnimation(firstPlay ? "IntroFirstPlay" : "Intro", callback);
        }

        public void PlayOutro(Action callback, bool animateBoard)
        {
            if (animateBoard)
            {
                // The fade is not awaited: the callback depends only on the Outro animation.
                DOTween.To(() => m_boardCanvasGroup.alpha, alpha => m_boardCanvasGroup.alpha = alpha, 0f, k_boardFadeDuration);
            }
            m_animator.PlayAnimation("Outro", callback);
        }

        public void OnGridScrolled()
        {
            // Sends the scroll rect's normalized position, running from (0, 0) at the bottom left
            // to (1, 1) at the top right.
            OnGridMovement.SafeInvoke(m_puzzleScrollRect.normalizedPosition);
        }

        public void OnQuitTapped()
        {
            OnQuitRequested.SafeInvoke();
        }

        public void OnResetTapped()
        {
            OnResetRequested.SafeInvoke();
        }

        public void OnHintTapped()
        {
            OnHintRequested.SafeInvoke();
        }

        public void OnZoomSliderChanged(float zoomLevel)
        {
            OnZoomLevelChange.SafeInvoke(zoomLevel);
        }

        public void OnNextTutorialTapped()
        {
            // The button is hidden before the event is raised, so a handler that shows it again
            // wins.
            m_tutorialButton.SafeSetActive(false);
            OnNextTutorialRequested.SafeInvoke();
        }

        public void OnTutorialTapped()
        {
            OnTutorialRequested.SafeInvoke();
        }

        public void OnStickerDismissTapped()
        {
            OnStickerDismiss.SafeInvoke();
        }
    }
}
