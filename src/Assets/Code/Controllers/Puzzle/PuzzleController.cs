/*
 * Drives one puzzle screen. The constructor gathers global services, restores saved progress,
 * creates the hint powerup and starts a three-state machine (Initialising, Idling, Completing)
 * that Update advances every frame. Entering Initialising builds the GridController, wires grid
 * and view events to saving, the link-length display, hints, zoom, tutorial pages and the quit and
 * reset popups, then plays the view intro, which either runs the tutorial or starts the timer and
 * moves to Idling. The grid's completion event moves the machine to Completing, which records
 * progress and best time and chains tweens ending in the sticker panel and the quit button. The
 * PowerupService hints-menu subscription made in the constructor is removed on reset, completion
 * and the quit outro.
 */
using CoreFramework;
using FrameworkOverlay;
using DG.Tweening;
using TelmeLor;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using CoreFramework.Audio;
using TMPro;

namespace LinkPix
{
    public sealed class PuzzleController : SceneController
    {
        /// <summary>
        /// Raised after the state machine has already been moved to Completing, from the grid's own
        /// completion handler.
        /// </summary>
        public event Action OnPuzzleComplete;
        /// <summary>
        /// Raised from ReturnToTheme, just before the theme scene is loaded.
        /// </summary>
        public event Action OnPuzzleExit;
        /// <summary>
        /// The shown transition table has two entries: Idle takes Initialising to Idling, and
        /// Complete takes Idling to Completing. Neither action is valid from any other state.
        /// </summary>
        private sealed class ControllerFSM : FSMData
        {
            public enum State
            {
                Initialising,
                Idling,
                Completing
            }

            public enum Action
            {
                Idle,
                Complete
            }

            public ControllerFSM()
            {
                AddTransitionInfo(Action.Idle, State.Initialising, State.Idling);
                AddTransitionInfo(Action.Complete, State.Idling, State.Completing);
            }
        }

        /// <summary>
        /// Timings for the completion sequence. The panel appears at 1 s, the shrink starts at 1.4
        /// s and runs 0.7 s, and the next button appears at 1 + 0.4 + 1.7 = 3.1 s.
        /// </summary>
        private const float k_puzzleCompleteStartDelay = 1f;
        private const float k_puzzleShrinkDelay = 0.4f;
        private const float k_puzzleShrinkSpeed = 0.7f;
        private const float k_stickerCeremonyDelay = 1.7f;

        private const float k_adShowTime = 180.0f;

        /// <summary>
        /// Filled with a name such as "Sticker_&lt;theme&gt;_&lt;index&gt;" and passed to
        /// Resources.Load, so the sprite must sit under a Resources/Images/Stickers folder.
        /// </summary>
        private const string k_imagePathFormat = "Images/Stickers/{0}";

        private PuzzleView m_puzzleView;
        private GridController m_gridController;
        private PuzzleData m_puzzleData;
        /// <summary>
        /// Stays empty unless PuzzleLocalDirector.s_themeData is set during initialisation; the
        /// completion metric then logs an empty label.
        /// </summary>
        private string m_levelID = string.Empty;
        private FSM<ControllerFSM> m_fsm;
        private PowerupController m_powerupHint;
        private ZoomPanelController m_zoomPanelController;
        private GameProgressService m_gameProgressService;
        private PuzzleProgressData m_progressData;
        private PopupService m_popupService;
        private IAPService m_iapService;
        private BankService m_bankService;
        private MetricsService m_metricsService;
        /// <summary>
        /// Written in StartCompletingState and read later by a delayed tween callback to decide
        /// whether to show the badge.
        /// </summary>
        private bool m_hasBestTime = false;
        /// <summary>
        /// Flipped by every call to OnHintSelected that is not ignored for the tutorial; starts
        /// off.
        /// </summary>
        private bool m_hintEnabled = false;
        private LocalisationService m_localisationService;
        /// <summary>
        /// Page 0 is the drag animation started by RunTutorial; each next request increments it
        /// before choosing an animation.
        /// </summary>
        private int m_tutorialPage = 0;
        private float m_lastAdTime;
        /// <summary>
        /// While true, UpdateIdlingState and OnHintSelected return without doing anything.
        /// </summary>
        private bool m_inTutorial;

        /// <summary>
        /// Services are fetched here because OnHintPurchaseRequested and the quit/reset paths rely
        /// on them. Progress is keyed by puzzle id, and the timer is seeded with the saved play
        /// time so a resumed puzzle keeps counting from where it stopped.
        /// </summary>
        public PuzzleController(LocalDirector localDirector, PuzzleView mainView, PuzzleData puzzleData)
            : base(localDirector, mainView, string.Empty)
        {
            m_puzzleView = mainView;
            m_puzzleData = puzzleData;

            m_gameProgressService = GlobalDirector.Service<GameProgressService>();
            m_iapService = GlobalDirector.Service<IAPService>();
            m_bankService = GlobalDirector.Service<BankService>();

            m_progressData = new PuzzleProgressData(m_puzzleData.m_id);
            m_puzzleView.m_puzzleTimer.SetTime(m_progressData.m_playTime);

            m_powerupHint = localDirector.GetFactory<PowerupFactory>().CreatePowerup(PowerupType.Hint, m_puzzleView.m_powerupHintView);
            // The hint powerup stays hidden until the grid reports that a solution is available.
            m_powerupHint.HidePowerupImmediate();

            m_puzzleView.m_hintText.text = m_powerupHint.GetAmount().ToString();

            // Global subscription that outlives the scene unless it is removed; the reset,
            // completion and PlayOutro paths unsubscribe it.
            GlobalDirector.Service<PowerupService>().OnShowHintsMenuRequested += ShowHintsMenu;

            // All three states are bound before Start(Initialising). Only Idling has an update
            // callback, so per-frame work happens in Idling alone.
            m_fsm = new FSM<ControllerFSM>();
            m_fsm.AddStateBinding(ControllerFSM.State.Initialising, StartInitialisingState, null, null);
            m_fsm.AddStateBinding(ControllerFSM.State.Idling, StartIdlingState, UpdateIdlingState, null);
            m_fsm.AddStateBinding(ControllerFSM.State.Completing, StartCompletingState, null, null);
            m_fsm.Start(ControllerFSM.State.Initialising);
        }

        public override void Update()
        {
            m_fsm.Update();
        }

        /// <summary>
        /// Builds the grid and attaches every handler before Initialise restores saved links and
        /// before the intro plays.
        /// </summary>
        private void StartInitialisingState()
        {
            // Start local services
            m_localisationService = GlobalDirector.Service<LocalisationService>();
            m_metricsService = GlobalDirector.Service<MetricsService>();
            m_popupService = GlobalDirector.Service<PopupService>();

            // Initialise / Setup
            m_gridController = new GridController(m_localDirector,
                m_puzzleView.m_gridView,
                m_puzzleView.m_gridBackgroundView,
                m_puzzleData);

            // Each grid save request stores the completed links with the current timer value and
            // also saves the drawn grid image.
            m_gridController.OnRequestSave += (List<List<CellController>> completedLinks) =>
            {
                m_progressData.Save(completedLinks, m_puzzleView.m_puzzleTimer.GetTime());
                m_gridController.m_gridView.m_drawableGrid.SaveImage();
            };

            // Hides the floater when no link is being drawn and shows it when one starts. The
            // warning animation runs once the drawn link is longer than the start cell's link
            // length; for example, a start length of 4 with numLinks 5 turns it on.
            m_gridController.OnLinkLengthChanged += (int numLinks) => {
                if(numLinks == 0)
                {
                    m_puzzleView.m_linkInfoFloater.SafeSetActive(false);
                }
                else if(!m_puzzleView.m_linkInfoFloater.activeSelf){
                    m_puzzleView.m_linkInfoFloater.SafeSetActive(true);
                }
                m_puzzleView.SetLinkInfoText(numLinks.ToString());

                if(numLinks > 0 && m_gridController.GetCurrentStartLinkLength() < numLinks)
                {
                    m_puzzleView.SetLinkWarningAnim(true);
                }
                else
                {
                    m_puzzleView.SetLinkWarningAnim(false);
                }
                
            };

            // Executes Complete first, so the state machine is in Completing before outside
            // listeners hear OnPuzzleComplete and before the metric is logged.
            m_gridController.OnPuzzleComplete += () =>
            {
                m_fsm.ExecuteAction(ControllerFSM.Action.Complete);
                OnPuzzleComplete.SafeInvoke();

                m_metricsService.LogEvent("Puzzle", m_levelID, "complete");
            };

            // Keeps the hint powerup visible only while the grid says a solution can be revealed.
            m_gridController.OnSolutionAvailableChange += (bool available) =>
            {
                if (available)
                {
                    m_powerupHint.ShowPowerup();
                }
                else
                {
                    m_powerupHint.HidePowerup();
                }
            };

            m_puzzleView.OnGridMovement += OnGridScroll;
            
            // On confirmation, saves with null links (only the timer and the image) and plays the
            // animated outro, which ends in ReturnToTheme.
            m_puzzleView.OnQuitRequested += () =>
            {
                m_audioService.PlaySFX(AudioIdentifiers.k_exitMenu);

                var popup = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion) as PopupYesNoView;

                popup.SetHeaderText(m_localisationService.GetGameText("QuitPuzzleHeader"));
                popup.SetBodyText(m_localisationService.GetGameText("QuitPuzzleBody"));
                popup.OnPopupDecided += (bool confirmed) => {
                    if (confirmed)
                    {
                        m_progressData.Save(null, m_puzzleView.m_puzzleTimer.GetTime());
                        m_gridController.m_gridView.m_drawableGrid.SaveImage();

                        PlayOutro(true);
                    }
                };
            };
            
            // The quit button is only shown after the sticker panel is dismissed. This handler
            // hides the completion UI before leaving.
            m_puzzleView.m_quitButton.OnButtonClicked += () =>
            {
                m_puzzleView.m_puzzleCompletePanel.SetActive(false);
                m_puzzleView.m_quitButton.gameObject.SetActive(false);
                m_puzzleView.m_bestTimeBadge.SafeSetActive(false);

                m_puzzleView.m_puzzleCompleteCeremony.SetActive(false);

                ReturnToTheme();
            };

            // Confirmed reset clears saved progress, drops the global hints subscription and
            // reloads the puzzle scene instead of resetting the grid in place.
            m_puzzleView.m_resetButton.OnButtonClicked += () =>
            {
                var popup = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion) as PopupYesNoView;

                popup.SetHeaderText(m_localisationService.GetGameText("ResetPuzzleHeader"));
                popup.SetBodyText(m_localisationService.GetGameText("ResetPuzzleBody"));
                popup.OnPopupDecided += (bool confirmed) => {
                    if (confirmed)
                    {
                        m_progressData.Reset();
                        GlobalDirector.Service<PowerupService>().OnShowHintsMenuRequested -= ShowHintsMenu;
                        m_sceneService.SwitchToScene(SceneIdentifiers.k_linkPix);
                    }
                };
            };

            // Separate from the reset button: this resets the existing grid directly, without a
            // popup and without clearing saved progress.
            m_puzzleView.OnResetRequested += () =>
            {
                m_gridController.Reset();
            };

            m_puzzleView.OnTriggerGridIntro += () =>
            {
                m_gridController.BeginIntro();
            };

            // Restores saved progress into the grid; every grid handler above is already attached
            // at this point.
            m_gridController.Initialise(m_progressData);

            m_puzzleView.OnHintRequested += OnHintSelected;

            // Slider changes push the zoom into the scroll rect, while pinch zoom writes back to
            // the slider. Both paths end in OnZoomChange.
            m_puzzleView.OnZoomLevelChange += (float zoomLevel) =>
            {
                m_gridController.m_gridView.m_scrollRect.SetZoomLevel(zoomLevel);
                OnZoomChange(zoomLevel);
            };

            m_gridController.m_gridView.m_scrollRect.OnPinchZoom += (float zoomScale) =>
            {
                m_puzzleView.m_zoomSlider.value = zoomScale;
                OnZoomChange(zoomScale);
            };

            // Pages advance 1 Colour, 2 Undo, 3 Scroll, 4 Hints, 5 Zoom, and page 6 closes the
            // tutorial. Any page above 6 falls to the default and replays the Colour animation.
            // The tutorial button is shown again only when each animation finishes.
            m_puzzleView.OnNextTutorialRequested += () =>
            {
                m_tutorialPage++;

                var nextAnimationID = "Tutorial_Colour";

                switch (m_tutorialPage)
                {
                    case 1:
                        nextAnimationID = "Tutorial_Colour";
                        break;
                    case 2:
                        nextAnimationID = "Tutorial_Undo";
                        break;
                    case 3:
                        nextAnimationID = "Tutorial_Scroll";
                        break;
                    case 4:
                        nextAnimationID = "Tutorial_Hints";
                        break;
                    case 5:
                        nextAnimationID = "Tutorial_Zoom";
                        break;
                    case 6:
                        m_puzzleView.m_tutorialHolder.SafeSetActive(false);
                        m_gameProgressService.SetTutorialCompleted();
                        m_puzzleView.m_puzzleTimer.StartTimer();
                        // RunTutorial can also be started from Idling through OnTutorialRequested.
                        // Idle is only a valid transition from Initialising, so it is executed
                        // just for the first-run tutorial.
                        if (m_fsm.GetCurrentState() != (int)ControllerFSM.State.Idling)
                        {
                            m_fsm.ExecuteAction(ControllerFSM.Action.Idle);
                        }

                        m_puzzleView.m_topBarInputBlocker.SafeSetActive(false);
                        m_inTutorial = false;
                        m_puzzleView.ShowBoard(0.0f, 0.5f);

                        return;
                    default:
                        break;
                }

                m_puzzleView.m_tutorialAnimator.PlayAnimation(nextAnimationID, () =>
                {
                    m_puzzleView.m_tutorialButton.SafeSetActive(true);
                });
            };

            m_puzzleView.OnTutorialRequested += () =>
            {
                RunTutorial();
            };

            // A cell solution request consumes a hint through the powerup. On success the grid
            // reveals that cell and the counter text is refreshed. Either way, OnHintSelected then
            // flips hint mode, so mode that was on is switched off after one attempt.
            m_gridController.OnRequestCellSolution += (CellController cellController) => {
                m_powerupHint.TryUsePowerup((bool success) =>
                {
                    if (success)
                    {
                        m_metricsService.LogEvent("Use Hint");
                        m_gridController.OnHintRequested(cellController);

                        // we need to explicitly update the hint count here  
                        m_puzzleView.m_hintText.text = m_powerupHint.GetAmount().ToString();
                    }
                    else
                    {
                        m_metricsService.LogEvent("Use Hint Fail");
                    }

                    OnHintSelected();
                });
            };
            
            // The second argument is true for players who have not finished the tutorial. Those
            // players stay in Initialising until tutorial page 6 executes Idle; everyone else
            // starts the timer, reveals the board and enters Idling from this callback.
            m_puzzleView.PlayIntro(() =>
            {
                m_puzzleView.Initialise();
                if (!m_gameProgressService.TutorialDone)
                {
                    RunTutorial();
                }
                else
                {
                    m_puzzleView.m_puzzleTimer.StartTimer();
                    m_puzzleView.ShowBoard(0.0f, 0.5f);
                    m_fsm.ExecuteAction(ControllerFSM.Action.Idle);
                }
            }, !m_gameProgressService.TutorialDone);

            m_puzzleView.m_creditsMenuView.OnExitRequested += OnIAPExitRequested;
            m_puzzleView.m_hintsMenuView.OnHintPurchaseRequested += OnHintPurchaseRequested;
            m_puzzleView.m_hintsMenuView.OnExitRequested += OnHintExitRequested;

            // Builds labels such as theme "Animals" with index 3 giving "Animals - 3", used for
            // the start and complete metrics.
            if(PuzzleLocalDirector.s_themeData != null)
            {
                m_levelID = PuzzleLocalDirector.s_themeData.m_themeName + " - " + PuzzleLocalDirector.s_selectedPuzzleIndex;
                m_metricsService.LogEvent("Puzzle", m_levelID, "start");
            }
        }

        private void StartIdlingState()
        {
        }

        /// <summary>
        /// Blocks the top bar, stops the timer and restarts from page 0. The m_inTutorial flag
        /// makes idle touch handling and hint toggling inert until page 6 clears it.
        /// </summary>
        private void RunTutorial()
        {
            m_puzzleView.m_topBarInputBlocker.SafeSetActive(true);
            m_inTutorial = true;
            m_tutorialPage = 0;
            m_puzzleView.m_tutorialHolder.SafeSetActive(true);
            m_puzzleView.m_puzzleTimer.Stop();
            m_puzzleView.m_tutorialAnimator.PlayAnimation("Tutorial_Drag", null);
        }

        /// <summary>
        /// Two or more touches disable cell touch, one touch moves the link floater, and no touch
        /// re-enables cell touch.
        /// </summary>
        private void UpdateIdlingState()
        {
            if (m_inTutorial)
            {
                return;
            }

            if(Input.touchCount > 1)
            {
            	m_gridController.DisableCellTouch();
            }  
            else if(Input.touchCount == 1)
            {
            	var touch = Input.GetTouch(0);
            	// Converts screen pixels to a 1080x1920 reference layout around the centre, with a
            	// (-128, +128) offset. For example, on a 540x960 screen a touch at (270, 480)
            	// gives (-128, 128), which scaling doubles to (-256, 256).
            	Vector2 localPos = new Vector2(touch.position.x - Screen.width/2 - 128, touch.position.y - Screen.height/2 + 128);

            	float scaleX = 1080f / Screen.width;
            	float scaleY = 1920f / Screen.height;

            	localPos.x *= scaleX;
            	localPos.y *= scaleY;

            	m_puzzleView.m_linkInfoFloater.GetComponent<RectTransform>().localPosition = localPos;
            }
            else
            {
            	m_gridController.EnableCellTouch();
            }
        }

        /// <summary>
        /// Leaving the credits menu returns the player to the hints menu.
        /// </summary>
        private void OnIAPExitRequested()
        {
            ShowHintsMenu();
        }

        private void OnHintExitRequested()
        {
            m_puzzleView.m_hintsMenuView.gameObject.SafeSetActive(false);
        }

        /// <summary>
        /// Button index 1 buys 100 hints for 100 credits, and any other index buys 10 for 15. Both
        /// rewards exceed 1, so the plural item name is used. When credits are short, a popup shows
        /// the current balance and can open the credits menu instead.
        /// </summary>
        private void OnHintPurchaseRequested(int hintButtonIndex)
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_enterMenu);

            int cost = 15;
            int reward = 10;

            if (hintButtonIndex == 1)
            {
                cost = 100;
                reward = 100;
            }
            
            var itemName = m_localisationService.GetGameText("PowerupName");
            if (reward > 1)
            {
                itemName = m_localisationService.GetGameText("PowerupNamePlural");
            }

            if (m_bankService.CanAfford("credits", cost))
            {
                ShowConfirmPopup(itemName, cost, reward, callbackConfirmed:
                    () => {
                        // Credits are withdrawn and hints deposited only after the player
                        // confirms, then the menu and counter texts are refreshed.
                        m_bankService.Withdraw("credits", cost);
                        m_bankService.Deposit(TelmeLor.PowerupType.Hint.ToString(), reward);

                        m_metricsService.LogSinkCreditsEvent(cost, MetricsIdentifiers.k_typePurchase, "Hints");

                        m_puzzleView.m_hintsMenuView.UpdateText();
                        m_puzzleView.m_hintText.text = m_powerupHint.GetAmount().ToString();
                    },
                    callbackCancelled:
                    () => {
                    });
            }
            else
            {
                var popup = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion) as PopupYesNoView;

                popup.SetHeaderText(m_localisationService.GetGameText("GoToCreditsStoreHeader"));
                popup.SetBodyText(m_localisationService.GetGameText("GoToCreditsStoreBody"), m_bankService.GetBalance("credits"));

                popup.OnPopupDecided += (bool confirmed) => {
                    if (confirmed)
                    {
                        ShowCreditsMenu();
                    }
                };
            }
        }

        /// <summary>
        /// Blocks all input, stores completion and plays the view outro with no callback, so the
        /// scene stays loaded for the ceremony. It also marks the sticker, stops the timer and
        /// records a best time before starting the timed sequence.
        /// </summary>
        private void StartCompletingState()
        {
            m_puzzleView.m_topBarInputBlocker.SafeSetActive(true);
            m_puzzleView.m_boardInputBlocker.SafeSetActive(true);

            m_progressData.SaveComplete();
            m_gridController.BeginOutro();

            m_puzzleView.PlayOutro(null, false);

            GlobalDirector.Service<PowerupService>().OnShowHintsMenuRequested -= ShowHintsMenu;

            if (!m_gameProgressService.IsStickerComplete(PuzzleLocalDirector.s_themeData.m_themeName, PuzzleLocalDirector.s_selectedPuzzleIndex))
            {
                m_gameProgressService.SetStickerComplete(PuzzleLocalDirector.s_themeData.m_themeName, PuzzleLocalDirector.s_selectedPuzzleIndex);
            }

            // Stop timer
            m_puzzleView.m_puzzleTimer.Stop();
            m_puzzleView.m_puzzleCompleteTime.text = m_puzzleView.m_puzzleTimer.GetTimeString();

            // The timer value is truncated to an int both for the comparison and when it is
            // stored.
            m_hasBestTime = m_gameProgressService.HasNewBestTime(PuzzleLocalDirector.s_themeData.m_themeName, PuzzleLocalDirector.s_selectedPuzzleIndex, (int)m_puzzleView.m_puzzleTimer.GetTime());

            if (m_hasBestTime)
            {
                m_gameProgressService.SetPuzzleCompleteTime(PuzzleLocalDirector.s_themeData.m_themeName, PuzzleLocalDirector.s_selectedPuzzleIndex, (int)m_puzzleView.m_puzzleTimer.GetTime());
            }

            // Start ceremony

            m_gridController.PlayPuzzleCompleteCeremony();
            
            // At 1 s the panel shows and the sound plays. At 1.4 s the scroll rect is unrestricted
            // so the grid can move to (0, 160) while the content scales to half over 0.7 s, with
            // the badge shown for a best time. At 3.1 s the next button appears.
            var seq = DOTween.Sequence();
            seq.AppendInterval(k_puzzleCompleteStartDelay);
            seq.AppendCallback(() => {
                m_puzzleView.m_puzzleCompletePanel.SetActive(true);
                m_audioService.PlaySFX(AudioIdentifiers.k_completePuzzle);
            });
            seq.AppendInterval(k_puzzleShrinkDelay);
            seq.AppendCallback(() => {
                m_puzzleView.m_puzzleScrollRect.movementType = ScrollRect.MovementType.Unrestricted;
                DOTween.To(() => m_puzzleView.m_puzzleGridTransform.localPosition, x => m_puzzleView.m_puzzleGridTransform.localPosition = x, new Vector3(0f,160,0f), k_puzzleShrinkSpeed);
                DOTween.To(() => m_puzzleView.m_puzzleScrollRect.content.transform.localScale, x => m_puzzleView.m_puzzleScrollRect.content.transform.localScale = x, new Vector3(0.5f, 0.5f, 0.5f), k_puzzleShrinkSpeed);
                if (m_hasBestTime)
                {
                    m_puzzleView.m_bestTimeBadge.SafeSetActive(true);
                }
            });
            seq.AppendInterval(k_stickerCeremonyDelay);
            seq.AppendCallback(() => {
                m_puzzleView.m_nextButton.gameObject.SafeSetActive(true);
                // Flags the rating prompt for the theme screen once more than two puzzles are
                // complete, that is, from the third onwards.
                if (m_gameProgressService.CountPuzzleComplete() > 2)
                {
                    ThemeLocalDirector.s_showRatingPrompt = true;
                }
                // Next loads the sticker by theme name and puzzle index and shows it at native
                // size. Dismissing the sticker plays its Outro, then hides the panel and reveals
                // the quit button.
                m_puzzleView.m_nextButton.OnButtonClicked += () =>
                {
                    m_puzzleView.m_nextButton.gameObject.SafeSetActive(false);
                    string stickerName = "Sticker_" + PuzzleLocalDirector.s_themeData.m_themeName + "_" + m_puzzleData.m_index;
                    var stickerPath = string.Format(k_imagePathFormat, stickerName);
                    m_puzzleView.m_stickerImage.sprite = Resources.Load<Sprite>(stickerPath);
                    m_puzzleView.m_stickerImage.SetNativeSize();
                    m_puzzleView.m_stickerUnlockedPanel.gameObject.SafeSetActive(true);

                    m_puzzleView.OnStickerDismiss += () =>
                    {
                        m_puzzleView.m_stickerUnlockedAnimator.PlayAnimation("Outro", () =>
                        {
                            m_puzzleView.m_stickerUnlockedPanel.gameObject.SafeSetActive(false);
                            m_puzzleView.m_quitButton.gameObject.SetActive(true);
                        });
                    };
                };
            });
            // Activated immediately, so the ceremony object is visible while the sequence above is
            // still waiting out its first interval.
            m_puzzleView.m_puzzleCompleteCeremony.SetActive(true);
        }

        /// <summary>
        /// Ignored during the tutorial. Otherwise each call flips hint mode, syncing the button
        /// animation, the grid's hint mode and the overlay.
        /// </summary>
        private void OnHintSelected()
        {
            if (m_inTutorial)
            {
                return;
            }

            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

            m_hintEnabled = !m_hintEnabled;
            if (m_hintEnabled)
            {
                m_puzzleView.m_hintButtonAnimator.PlayAnimation("Idle_On", null);
                m_gridController.EnableHint(true);
                m_puzzleView.m_hintOverlay.SafeSetActive(true);
            }
            else
            {
                m_puzzleView.m_hintButtonAnimator.PlayAnimation("Idle_Off", null);
                m_gridController.EnableHint(false);
                m_puzzleView.m_hintOverlay.SafeSetActive(false);
            }
        }

        /// <summary>
        /// Used by the quit popup. The view outro calls ReturnToTheme when it finishes.
        /// </summary>
        private void PlayOutro(bool animateBoard)
        {
            m_gridController.BeginOutro();
            m_puzzleView.PlayOutro(ReturnToTheme, animateBoard);
            // unregister events
            GlobalDirector.Service<PowerupService>().OnShowHintsMenuRequested -= ShowHintsMenu;
        }

        /// <summary>
        /// Destroys the grid cells and hides the banner ad before raising OnPuzzleExit and loading
        /// the theme scene.
        /// </summary>
        private void ReturnToTheme()
        {
            m_gridController.DestroyCells();
            GlobalDirector.Service<AdService>().HideBanner();
            OnPuzzleExit.SafeInvoke();
            m_sceneService.SwitchToScene(SceneIdentifiers.k_theme);
        }

        /// <summary>
        /// Moves the grid view, then re-tests which cells are visible at the new scroll position.
        /// </summary>
        private void OnGridScroll(Vector2 newPos)
        {
            m_gridController.m_gridView.OnGridScroll(newPos);
            m_gridController.CellVisibilityTest();
        }
        
        private void ShowCreditsMenu()
        {
            // Ensure other menus are hidden first
            m_puzzleView.m_hintsMenuView.gameObject.SafeSetActive(false);

            m_puzzleView.m_creditsMenuView.gameObject.SafeSetActive(true);
            m_puzzleView.m_creditsMenuView.UpdateIAPText();
            m_puzzleView.m_creditsMenuView.UpdateBankText(m_bankService.GetBalance("credits"));
        }

        /// <summary>
        /// Also reached from PowerupService requests while the constructor's subscription is still
        /// attached.
        /// </summary>
        private void ShowHintsMenu()
        {
            m_puzzleView.m_hintsMenuView.gameObject.SafeSetActive(true);
            m_puzzleView.m_hintsMenuView.UpdateText();
        }

        /// <summary>
        /// Ignored outside Idling. Zoom 0 restores scale 1 at the origin and highlights unused
        /// cells once more than 90% are complete; for example, 361 of a 20x20 grid's 400 cells is
        /// 0.9025. Other zoom values clear the highlight and rescale.
        /// </summary>
        private void OnZoomChange(float zoomLevel)
        {
            if (m_fsm.GetCurrentState() != (int)ControllerFSM.State.Idling)
            {
                return;
            }

            if (zoomLevel == 0)
            {
                m_puzzleView.m_puzzleScrollRect.content.transform.localPosition = Vector2.zero;
                m_puzzleView.m_puzzleScrollRect.content.transform.localScale = new Vector3(1f, 1f, 1f);

                int cells = m_progressData.CountCompletedCells();
                int maxCells = m_puzzleData.m_width * m_puzzleData.m_height;
                float percentCompleted = (float)cells / maxCells;
                if (percentCompleted > 0.9f)
                {
                    m_gridController.HighlightUnusedCells(true);
                }
            }
            else
            {
                m_gridController.HighlightUnusedCells(false);

                float baseScale = 1f;
                // Scale grows by 150/cellSize per unit of zoom. For example, a cell size of 75 at
                // zoom 0.5 gives 1 + 2 * 0.5 = 2.
                float scalePerZoom = 150f / m_gridController.m_gridView.m_cellSize.x;
                float finalScale = baseScale + scalePerZoom * zoomLevel;
                Vector2 finalScaleV = new Vector2(finalScale, finalScale);

                // Divides by the current scale to get an unscaled position, then multiplies by the
                // new scale so the view keeps its relative place. For example, (100, 0) at scale 2
                // becomes (150, 0) at scale 3. Only x is read because the scale is always set
                // uniformly here.
                var originalPosition = m_puzzleView.m_puzzleScrollRect.content.transform.localPosition / m_puzzleView.m_puzzleScrollRect.content.transform.localScale.x;
                m_puzzleView.m_puzzleScrollRect.content.transform.localPosition = Vector2.zero;
                m_puzzleView.m_puzzleScrollRect.content.transform.localScale = finalScaleV;
                m_puzzleView.m_puzzleScrollRect.content.transform.localPosition = originalPosition * finalScaleV;               
            }

            m_gridController.CellVisibilityTest();
        }

        /// <summary>
        /// The body format receives the reward as {0}, the item name as {1} and the cost followed
        /// by the localised credits word as {2}. Cancelling invokes the optional cancel callback.
        /// </summary>
        private void ShowConfirmPopup(string itemName, int cost, int reward, Action callbackConfirmed, Action callbackCancelled = null)
        {
            var popup = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion) as PopupYesNoView;
            popup.SetHeaderText(m_localisationService.GetGameText("ConfirmHintPurchaseHeader"));
            string costText = cost + " " + m_localisationService.GetGameText("CreditsText");
            string bodyText = String.Format(m_localisationService.GetGameText("ConfirmHintPurchaseBody"), reward, itemName, costText);
            popup.SetBodyText(bodyText);
            popup.OnPopupDecided += (bool confirmed) =>
            {
                if (confirmed)
                {
                    callbackConfirmed.SafeInvoke();
                }
                else
                {
                    callbackCancelled.SafeInvoke();
                }
            };
        }
    }
}
