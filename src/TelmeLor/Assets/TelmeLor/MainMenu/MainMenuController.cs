/*
 * Drives the main menu scene. Once the game progress service reports a connection, it hooks the
 * view's overlay, options and store events and plays the intro on the first visit or the idle
 * animation on later ones. It then starts a two-state machine whose Initialising entry builds the
 * theme buttons, sets ad visibility, fills the currency text and wires the remaining view events.
 * Hint purchases spend credits through the bank service and real-money products go through the IAP
 * service; both end with UpdateBankText so the shown balances follow. Picking a theme plays the
 * outro, puts the theme data and background sprite in static fields on ThemeLocalDirector and
 * switches to the theme scene. A language change flagged while the overlay is open reloads the
 * main menu scene when the overlay closes.
 */
using UnityEngine;
using System;
using DG.Tweening;
using System.Collections.Generic;
using CoreFramework;
using FrameworkOverlay;
using LinkPix;
using TMPro;
using UnityEngine.UI;

namespace TelmeLor
{
	public sealed class MainMenuController : Controller
	{
        #region FSM

        /// <summary>
        /// Defines the states and the one transition: the Idle action moves Initialising to Idling.
        /// The machine is started in Initialising from the constructor's connected callback.
        /// </summary>
        private sealed class MainMenuControllerFSM : FSMData
        {
            public enum State
            {
                Initialising,
                Idling
            }

            public enum Action
            {
                Idle
            }

            public MainMenuControllerFSM()
            {
                AddTransitionInfo(Action.Idle, State.Initialising, State.Idling);
            }
        }

        #endregion

        #region constants

        /// <summary>
        /// Button icons are loaded by theme name (StartInitialisingState), while backgrounds use
        /// the theme's separate image name (OnThemeSelected).
        /// </summary>
        private const string k_imagePathFormat = "Images/ThemeButtonIcons/{0}";
        private const string k_themeBGImagePathFormat = "Images/Backgrounds/{0}";
        private const string k_supportEmail = "gamesupport@publisher.example";
        /// <summary>
        /// Mailto template filled with the address, then an already URL-formatted subject and body.
        /// </summary>
        private const string k_supportURLFormat = "mailto:{0}?subject={1}&body={2}";
        /// <summary>
        /// Filled in the support handler with the game name, Application.version and the login
        /// service's player ID.
        /// </summary>
        private const string k_supportSubjectFormat = "{0} Support - Version: {1} - UserID: {2}";
        private const string k_themeButtonPrefab = "Prefabs/ThemeButton";
        /// <summary>
        /// Localisation key for a theme's display name; for example, theme name Ocean looks up
        /// Theme_Ocean.
        /// </summary>
        private const string k_themeNameFormat = "Theme_{0}";
        #endregion

        #region members

        private ThemeDataLoader m_themeDataLoader = null;
        private LocalisationService m_localisationService = null;
        /// <summary>
        /// Set by SetOnLanguageChange and read by OnOverlayClosed; nothing in this class clears it.
        /// </summary>
        private bool m_languageChanged = false;
        private FSM<MainMenuControllerFSM> m_fsm = null;
        private AudioService m_audioService = null;
        private UserMessageService m_userMessageService = null;
        private ConnectionService m_connectionService = null;
        private SceneService m_sceneService = null;
        private GameProgressService m_gameProgressService = null;
        private TransactionService m_transactionService = null;
        private MainMenuView m_mainMenuView = null;
        private PopupService m_popupService = null;
        private BankService m_bankService = null;
        private IAPService m_iapService = null;
        private PuzzleDataLoader m_puzzleDataLoader = null;
        /// <summary>
        /// Static, so it outlives this controller instance. Once an intro has finished, later
        /// constructions skip the intro and play the idle animation instead.
        /// </summary>
        private static bool s_playedIntro = false;
        private MetricsService m_metricsService = null;
        #endregion

        public MainMenuController(LocalDirector localDirector, MainMenuView mainView)
           : base(localDirector)
        {
            m_mainMenuView = mainView;
            m_themeDataLoader = GlobalDirector.Service<MetadataService>().GetLoader<ThemeData>() as ThemeDataLoader;
            m_bankService = GlobalDirector.Service<BankService>();
            m_iapService = GlobalDirector.Service<IAPService>();
            m_puzzleDataLoader = GlobalDirector.Service<MetadataService>().GetLoader<PuzzleData>() as PuzzleDataLoader;
            m_audioService = GlobalDirector.Service<AudioService>();
            // Menu music starts at once, before the connection wait below.
            m_audioService.PlayMusic(AudioIdentifiers.k_musicMainMenu, true);
            m_userMessageService = GlobalDirector.Service<UserMessageService>();
            m_connectionService = GlobalDirector.Service<ConnectionService>();
            m_popupService = GlobalDirector.Service<PopupService>();
            m_transactionService = GlobalDirector.Service<TransactionService>();
            m_gameProgressService = GlobalDirector.Service<GameProgressService>();
            m_sceneService = GlobalDirector.Service<SceneService>();
            m_fsm = new FSM<MainMenuControllerFSM>();
            // Bindings must be added before m_fsm.Start so that entering Initialising runs
            // StartInitialisingState. Idling's enter and exit hooks have empty bodies.
            m_fsm.AddStateBinding(MainMenuControllerFSM.State.Initialising, StartInitialisingState, null, null);
            m_fsm.AddStateBinding(MainMenuControllerFSM.State.Idling, StartIdlingState, null, EndIdlingState);
			
            // All view wiring and the state machine start wait until the progress service is
            // connected, because initialisation reads completion counts and unlock state from it.
            m_gameProgressService.CallWhenConnected(()=>
            {
				m_mainMenuView.OnOverlayRequested += OnOverlayRequested;
				m_mainMenuView.OnOptionsRequested += OnOptionsRequested;
				m_mainMenuView.OnStoreRequested += OnStoreRequested;
				if (!s_playedIntro)
				{
					// The flag is set and the machine started only in the intro's completion
					// callback, so theme buttons are built after the intro animation ends.
					m_mainMenuView.PlayIntro(() =>
					{
						s_playedIntro = true;
						m_fsm.Start(MainMenuControllerFSM.State.Initialising);
					});
				}
				else
				{
					m_mainMenuView.PlayIdle();
					m_fsm.Start(MainMenuControllerFSM.State.Initialising);
				}
			});
		}

        public override void Update()
        {
            m_fsm.Update();
        }

        /// <summary>
        /// Detaches the overlay and options handlers subscribed in the constructor's connected
        /// callback.
        /// </summary>
        public override void OnDispose()
        {
            m_mainMenuView.OnOverlayRequested -= OnOverlayRequested;
            m_mainMenuView.OnOptionsRequested -= OnOptionsRequested;
        }

        /// <summary>
        /// Entry action for Initialising. It fetches the localisation and metrics services here, so
        /// the handlers wired below depend on this state having run.
        /// </summary>
        private void StartInitialisingState()
        {
            m_localisationService = GlobalDirector.Service<LocalisationService>();
            m_metricsService = GlobalDirector.Service<MetricsService>();
            // Paired with the unsubscribes in LoadTheme and OnOverlayClosed, which run before a
            // scene switch.
            m_localisationService.OnLanguageChanged += SetOnLanguageChange;

            m_mainMenuView.Initialise();
            m_mainMenuView.SetSaleObjectsVisible(false);
            // A recorded purchase disables ads and hides the ad-removal info. Otherwise, including
            // when the progression service is absent, the banner is shown.
            var ps = GlobalDirector.Service<FrameworkOverlay.PlayerProgressionService>();
            if (ps != null && ps.PurchaseMade)
            {
                GlobalDirector.Service<AdService>().DisableAds();
                m_mainMenuView.m_adPurchaseInfo.SafeSetActive(false);
            }
            else
            {
                GlobalDirector.Service<AdService>().ShowBanner();
            }

            List<ThemeData> allThemes = m_themeDataLoader.GetAllItems();
            int numCompleteLevels = m_gameProgressService.CountPuzzleComplete();

            // Create the theme buttons
            for (int themeIndex = 0; themeIndex < allThemes.Count; themeIndex++)
            {
                //Loop through every theme button and slot it in the correct position based on the theme Index
                for (int i = 0; i < allThemes.Count; i++)
                {
                    // The outer index walks 0..Count-1 and this inner scan adds every theme whose
                    // m_themeIndex equals it, so buttons appear in m_themeIndex order whatever the
                    // list order; for example, indices [2,0,1] give buttons 0,1,2. A theme whose
                    // index lies outside 0..Count-1 gets no button, and two themes sharing an
                    // index both get one.
                    ThemeData thisTheme = allThemes[i];

                    if (thisTheme.m_themeIndex == themeIndex)
                    {
                        GameObject themeButtonObj = ResourceUtils.LoadAndInstantiateGameObject(k_themeButtonPrefab, thisTheme.m_id);

                        var buttonView = themeButtonObj.GetComponent<ThemeButtonView>();
                        buttonView.m_background.color = thisTheme.m_themeButtonColour;
                        buttonView.m_themeData = thisTheme;
                        buttonView.m_themeName.text = m_localisationService.GetGameText(string.Format(k_themeNameFormat, thisTheme.m_themeName));
                        int numPuzzles = m_puzzleDataLoader.GetAllItemsWithTheme(thisTheme.m_themeName).Count;
                        // The format receives the theme's total puzzle count first, then its
                        // completed count.
                        buttonView.m_themeProgress.text = string.Format(m_localisationService.GetGameText("ThemeButtonProgress"), numPuzzles, m_gameProgressService.CountPuzzlesCompleteWithTheme(thisTheme.m_themeName));
                        var imageResPath = string.Format(k_imagePathFormat, thisTheme.m_themeName);
                        buttonView.m_themeImage.sprite = Resources.Load<Sprite>(imageResPath);

                        m_mainMenuView.AddThemeButton(buttonView);

                        //check if we have locked content that needs to be unlocked
                        if (!m_gameProgressService.IsThemeUnlocked(buttonView.m_themeData.m_themeName))
                        {
                            // A theme not yet unlocked in saved progress stays locked while its
                            // unlock value exceeds total completed puzzles. For example, unlock
                            // value 12 with 5 completed shows the lock, asks for 12 - 5 = 7 more
                            // and disables the button. Once completions reach the unlock value,
                            // the button is left usable even though IsThemeUnlocked is still
                            // false.
                            if (buttonView.m_themeData.m_unlockValue > numCompleteLevels)
                            {
                                //also check if this level should be locked, and if it should, update the progress number and text to tell the user what is to be unlocked later
                                buttonView.m_lockedImage.SafeSetActive(true);
                                buttonView.m_themeProgress.text = string.Format(m_localisationService.GetGameText("CompletePuzzlesText"), buttonView.m_themeData.m_unlockValue - numCompleteLevels);
                                buttonView.m_button.interactable = false;
                            }

                        }
                    }
                }
            }

            //setup the strings for the purchase buttons
            m_mainMenuView.m_hintPurchaseText[0].text = string.Format(m_localisationService.GetGameText("BuyHintsButton"), 10, 15);
            // Each argument pair is reward then cost and must match OnHintPurchaseRequested:
            // button 0 is 10 hints for 15 credits, button 1 is 100 for 100.
            m_mainMenuView.m_hintPurchaseText[1].text = string.Format(m_localisationService.GetGameText("BuyHintsButton"), 100, 100);

            m_mainMenuView.PlayThemePanelIntro();
            UpdateBankText();

            // Exit closes the whole options menu; Prev goes back from a sub-menu to the options
            // list.
            m_mainMenuView.OnExitOptionsRequested += () => {
                m_audioService.PlaySFX(AudioIdentifiers.k_exitMenu);
                m_mainMenuView.CloseMenu(); };
            m_mainMenuView.OnPrevOptionsRequested += () => {
                m_audioService.PlaySFX(AudioIdentifiers.k_exitMenu);
                m_mainMenuView.PreviousMenu();
            };

            // Nothing is deposited here; after a successful watch the controller only refreshes
            // the displayed balances.
            m_mainMenuView.m_rewardedAd.OnAdWatched += (bool success) => {
                if (success)
                {
                    UpdateBankText();
                }
            };
            m_mainMenuView.m_hintRewardedAd.OnAdWatched += (bool success) => {
                if (success)
                {
                    UpdateBankText();
                }
            };

            // Balances are refreshed before the credits and powerup menus open, so they show any
            // change since the last refresh.
            m_mainMenuView.OnCreditsRequested += () =>
            {
                m_audioService.PlaySFX(AudioIdentifiers.k_enterMenu);
                UpdateBankText();
                m_mainMenuView.ShowCreditsMenu(); };
            m_mainMenuView.OnPowerupRequested += () =>
            {
                m_audioService.PlaySFX(AudioIdentifiers.k_enterMenu);
                UpdateBankText();
                m_mainMenuView.ShowPowerupMenu();
            };
            m_mainMenuView.OnSettingsRequested += () =>
            {
                m_audioService.PlaySFX(AudioIdentifiers.k_enterMenu);
                m_mainMenuView.ShowSettingsMenu();
            };
            // The view starts with the audio-on label (see Initialise), so one SwitchAudio call
            // lines it up with a muted SFX setting.
            if (m_audioService.SFXMuted)
            {
                m_mainMenuView.SwitchAudio();
            }
            // Flips the label, then flips SFX and music mute separately, each from its own current
            // value.
            m_mainMenuView.OnAudioChangeRequested += () =>
            {
                m_audioService.PlaySFX(AudioIdentifiers.k_enterMenu);
                m_mainMenuView.SwitchAudio();
                m_audioService.SetSFXMuted(!m_audioService.SFXMuted);
                m_audioService.SetMusicMuted(!m_audioService.MusicMuted);
            };
            m_mainMenuView.OnIAPPurchaseRequested += (string productId) =>
            {
                m_audioService.PlaySFX(AudioIdentifiers.k_enterMenu);

                // A question popup is queued whatever the outcome. Success also disables ads and
                // hides the banner, InvalidReceipt reports a failure, and any other status reports
                // a failure with no charge. The bank text is refreshed afterwards in every case.
                m_iapService.BuyProductID(productId, (PurchaseStatus status) =>
                {
                    var thisPopup = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion, true);
                    if (status == PurchaseStatus.Success)
                    {
                        thisPopup.SetLocalisedHeaderText("IAPSuccessHeader");
                        thisPopup.SetLocalisedBodyText("IAPSuccessBody");

                        GlobalDirector.Service<AdService>().DisableAds();
                        GlobalDirector.Service<AdService>().HideBanner();
                    }
                    else if (status == PurchaseStatus.InvalidReceipt)
                    {
                        thisPopup.SetLocalisedHeaderText("IAPFailedHeader");
                        thisPopup.SetLocalisedBodyText("IAPFailedBody");
                    }
                    else
                    {
                        thisPopup.SetLocalisedHeaderText("IAPFailedHeader");
                        thisPopup.SetLocalisedBodyText("IAPFailedNoCharge");

                    }
                    UpdateBankText();
                });
            };
            // Index 1 picks the 100-for-100 pack; any other index falls back to 10 hints for 15
            // credits.
            m_mainMenuView.OnHintPurchaseRequested += (int hintButtonIndex) =>
            {
                m_audioService.PlaySFX(AudioIdentifiers.k_enterMenu);
                int cost = 15;
                int reward = 10;
                if (hintButtonIndex == 1)
                {
                    cost = 100;
                    reward = 100;
                }

                // The plural key is used whenever reward exceeds 1, which is true for both current
                // packs.
                var rewardName = m_localisationService.GetGameText("PowerupName");
                if (reward > 1)
                {
                    rewardName = m_localisationService.GetGameText("PowerupNamePlural");
                }

                // Credits leave the bank only after the user confirms. The withdraw, the deposit
                // of hints under the PowerupType.Hint name, the metrics sink event and the refresh
                // all run together in the confirm callback.
                if (m_bankService.CanAfford("credits", cost))
                {
                    ShowConfirmPopup(rewardName, cost, reward, () =>
                    {
                        m_bankService.Withdraw("credits", cost);
                        m_bankService.Deposit(PowerupType.Hint.ToString(), reward);
                        m_metricsService.LogSinkCreditsEvent(cost, MetricsIdentifiers.k_typePurchase, "Hints");
                        UpdateBankText();
                    },
                   () =>
                   {
                       //cancel
                   });
                }
                else
                {
                    // When credits fall short, a yes/no popup shows the current balance, and
                    // answering yes opens the credits store menu.
                    var popupYesNoView = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion, true) as PopupYesNoView;


                    popupYesNoView.SetHeaderText(m_localisationService.GetGameText("GoToCreditsStoreHeader"));
                    popupYesNoView.SetBodyText(m_localisationService.GetGameText("GoToCreditsStoreBody"), m_bankService.GetBalance("credits"));

                    popupYesNoView.OnPopupDecided += (bool confirmed) =>
                    {
                        if (confirmed)
                        {
                            m_mainMenuView.ShowCreditsMenu();
                        }
                    };
                }
            };
            // Builds a mailto link whose subject carries the game name, app version and player ID
            // and whose body is empty. Both go through StringExtension.FormatURL before entering
            // the template.
            m_mainMenuView.OnSupportRequested += () =>
            {                
                m_audioService.PlaySFX(AudioIdentifiers.k_enterMenu);
                var playFabID = GlobalDirector.Service<FrameworkOverlay.LoginService>().m_playFabID;
                var gameName = "TelmeLor";
                var urlSubject = StringExtension.FormatURL(string.Format(k_supportSubjectFormat, gameName, Application.version, playFabID));
                var urlBody = StringExtension.FormatURL(string.Empty);
                var url = string.Format(k_supportURLFormat, k_supportEmail, urlSubject, urlBody);
                Application.OpenURL(url);
            };
            m_mainMenuView.OnLegalRequested += () =>
            {
                m_audioService.PlaySFX(AudioIdentifiers.k_enterMenu);
                Application.OpenURL("https://www.publisher.example/gamespublishingEULA");
            };

            // Buttons added above pass taps through the view's OnThemeSelected, and they reach
            // OnThemeSelected here only once this subscription exists.
            m_mainMenuView.OnThemeSelected += OnThemeSelected;
        }

        private void StartIdlingState()
        {
        }

        /// <summary>
        /// Queues a yes/no popup describing a hint purchase. Body format arguments are the reward
        /// count, the item name and a cost string such as 15 followed by the localised credits
        /// word. Yes runs callbackConfirmed and no runs callbackCancelled, which defaults to null.
        /// </summary>
        private void ShowConfirmPopup(string itemName, int cost, int reward, Action callbackConfirmed, Action callbackCancelled = null)
        {
            var popupYesNoView = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion, true) as PopupYesNoView;

            popupYesNoView.SetHeaderText(m_localisationService.GetGameText("ConfirmHintPurchaseHeader"));
            var costStr = string.Format("{0} {1}", cost, m_localisationService.GetGameText("CreditsText"));
            var bodyText = string.Format(m_localisationService.GetGameText("ConfirmHintPurchaseBody"), reward, itemName, costStr);
            popupYesNoView.SetBodyText(bodyText);

            popupYesNoView.OnPopupDecided += (bool confirmed) =>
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

        /// <summary>
        /// Writes the credits balance to the credit label, and the hint balance plus the credits
        /// balance to both the hint label and the settings balance label, using the same format
        /// key.
        /// </summary>
        private void UpdateBankText()
        {
            m_mainMenuView.m_creditAmountText.text = string.Format(m_localisationService.GetGameText("NumCreditsDisplay"), m_bankService.GetBalance("credits"));
            m_mainMenuView.m_hintAmountText.text = string.Format(m_localisationService.GetGameText("NumHintsDisplay"), m_bankService.GetBalance(PowerupType.Hint.ToString()), m_bankService.GetBalance("credits"));
            m_mainMenuView.m_settingsBalanceText.text = string.Format(m_localisationService.GetGameText("NumHintsDisplay"), m_bankService.GetBalance(PowerupType.Hint.ToString()), m_bankService.GetBalance("credits"));
        }

        #region input handling
        /// <summary>
        /// Options opens the settings menu; store opens the root options menu.
        /// </summary>
        private void OnOptionsRequested()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_enterMenu);
            m_mainMenuView.ShowSettingsMenu();
        }

        private void OnStoreRequested()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_enterMenu);
            m_mainMenuView.ShowRootOptions();
        }

        /// <summary>
        /// A button with no theme data is ignored. The background sprite is loaded by the theme's
        /// image name and also stored statically for the theme scene, and the scene switch waits
        /// for the outro animation to finish.
        /// </summary>
        private void OnThemeSelected(ThemeButtonView themeButtonView)
        {
            if (themeButtonView.m_themeData == null)
            {
                return;
            }

            m_audioService.PlaySFX(AudioIdentifiers.k_enterMenu);

            var imageResPath = string.Format(k_themeBGImagePathFormat, themeButtonView.m_themeData.m_imageName);
            m_mainMenuView.m_themeBackgroundImage.sprite = Resources.Load<Sprite>(imageResPath);
            ThemeLocalDirector.s_themeSprite = m_mainMenuView.m_themeBackgroundImage.sprite;
			m_mainMenuView.PlayOutro(() =>
            {
                LoadTheme(themeButtonView.m_themeData);
            });
        }

        /// <summary>
        /// Passes the theme to the next scene through a static field and switches scene, then drops
        /// the language subscription and hides the banner.
        /// </summary>
        private void LoadTheme(ThemeData themeData)
        {
            Debug.Log("Load Theme");
            ThemeLocalDirector.s_themeData = themeData;
            m_sceneService.SwitchToScene(SceneIdentifiers.k_theme);
            m_localisationService.OnLanguageChanged -= SetOnLanguageChange;
            GlobalDirector.Service<AdService>().HideBanner();
        }

        /// <summary>
        /// OnOverlayClosed is the close callback, so a language change made inside the overlay is
        /// acted on when it closes.
        /// </summary>
        private void OnOverlayRequested()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            OverlayLocalDirector.ShowOverlay(OnOverlayClosed);
        }

        private void EndIdlingState()
        {
        }
        #endregion

        #region helper methods

        /// <summary>
        /// Only records the change; the reload waits for OnOverlayClosed.
        /// </summary>
        private void SetOnLanguageChange()
        {
            m_languageChanged = true;
        }

        /// <summary>
        /// With no language change this does nothing. Otherwise it unsubscribes and then reloads
        /// the main menu scene, which rebuilds all localised text in the new language.
        /// </summary>
        private void OnOverlayClosed()
        {
            if (m_languageChanged)
            {
                var localisationService = GlobalDirector.Service<LocalisationService>();
                localisationService.OnLanguageChanged -= SetOnLanguageChange;
                m_sceneService.SwitchToScene(SceneIdentifiers.k_mainMenu);
            }
        }

        #endregion
    }
}
