/*
 * Drives the profile page by resolving its services, subscribing to the view's events, and turning
 * each user action into service calls. Those actions cover name, picture, Facebook, Google,
 * messages and language, and their callbacks update the view. Initialisation waits for the
 * profile-pictures manifest request before building the picture grid, syncs messages if already
 * online, and only then completes the base initialisation. RefreshProfile is the common end point:
 * it locks the view, reloads account data through ProfileService, pushes it through
 * UpdateProfileData and unlocks the view. Most asynchronous handlers show the loading overlay for
 * this controller and release it in their last callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

#pragma warning disable 0649

namespace FrameworkOverlay
{
    /// <summary>
    /// m_overlayDirector, m_popupService and m_profileData are not declared here, so they come from
    /// BaseProfilePageController.
    /// </summary>
    public sealed class ProfilePageController: BaseProfilePageController
    {
        /// <summary>
        /// State names chosen in UpdateProfileData and forwarded unchanged by the view to its
        /// Facebook and Google state components.
        /// </summary>
        const           string              k_stateNone                         = "none";
        const           string              k_stateFacebook                     = "facebook";
        const           string              k_stateRegular                      = "regular";
        const           string              k_stateGoogleSignedIn               = "signedin";
        const           string              k_stateGoogleSignedOut              = "signedout";

        /// <summary>
        /// The manifest is requested before picture IDs are listed; IDs that start with
        /// k_profilePicturesPattern are treated as selectable pictures.
        /// </summary>
        const           string              k_profilePicturesFile               = "ProfilePicturesManifest.json";
        const           string              k_profilePicturesPattern            = "ProfilePictures/";
        /// <summary>
        /// Localisation key for the name field's placeholder, used only while the stored display
        /// name is empty.
        /// </summary>
        const           string              k_enterName                         = "EnterName";

        LoginService                        m_loginService;
        GooglePlayService                   m_googleService;
        FacebookService                     m_facebookService;
        ProfileService                      m_profileService;
        ConnectionService                   m_connectionService;
        CoreFramework.ResourceDownloaderService       m_resourceDownloaderService;
        UserMessageService                  m_userMessageService;
        LocalisationService                 m_localisationService;
        CoreFramework.ProfanityCheckerService         m_profanityCheckerService;

        // View
        ProfilePageView                     m_profilePageView;

        /// <summary>
        /// pageView must be a ProfilePageView, because the "as" cast otherwise leaves
        /// m_profilePageView null and every later view call throws.
        /// </summary>
        public ProfilePageController(CoreFramework.LocalDirector localDirector, PageView pageView) : base(localDirector, pageView) {
            // Grab view
            m_profilePageView = pageView as ProfilePageView;
        }

        /// <summary>
        /// Services are resolved here rather than in the constructor, and the caller's callback is
        /// only passed on to the base once the manifest request has answered.
        /// </summary>
        protected override void InitialiseInternal(Action callback) {
            // Each handler below relies on these fields, so view events must not fire before this
            // point.
            m_localisationService       = CoreFramework.GlobalDirector.Service<LocalisationService>();
            m_loginService              = CoreFramework.GlobalDirector.Service<LoginService>();
            m_googleService             = CoreFramework.GlobalDirector.Service<GooglePlayService>();
            m_facebookService           = CoreFramework.GlobalDirector.Service<FacebookService>();
            m_profileService            = CoreFramework.GlobalDirector.Service<ProfileService>();
            m_connectionService         = CoreFramework.GlobalDirector.Service<ConnectionService>();
            m_userMessageService        = CoreFramework.GlobalDirector.Service<UserMessageService>();
            m_resourceDownloaderService = CoreFramework.GlobalDirector.Service<CoreFramework.ResourceDownloaderService>();
            m_profanityCheckerService   = CoreFramework.GlobalDirector.Service<CoreFramework.ProfanityCheckerService>();

            // Register events
            m_profilePageView.OnPictureSelected                     += OnPictureChanged;
            // Each view event is mapped to one handler here; the languages panel raises its own
            // event separately.
            m_profilePageView.OnDisplayNameChanged                  += OnNameChanged;
            m_profilePageView.OnFBConnectPressed                    += OnFacebookConnect;
            m_profilePageView.OnFBLogoutPressed                     += OnFacebookLogout;
            m_profilePageView.OnGoogleConnectPressed                += OnGoogleConnect;
            m_profilePageView.OnGoogleLogoutPressed                 += OnGoogleLogout;
            m_profilePageView.OnReadMessage                         += OnReadMessages;
            m_profilePageView.OnSyncMessages                        += OnSyncMessages;
            m_profilePageView.m_languagesPanel.OnLanguageChangeRequested    += OnLanguageChangeRequested;

            // Initialise Components
            m_profilePageView.m_languagesPanel.CreateLanguages();

            // Load Text Asynchronously
            m_resourceDownloaderService.RequestJsonDictionary(k_profilePicturesFile, (jsonData) => {
                // Build Multiple Profile Pictures
                List<string> profilePictures = GetAvailableProfilePictures();
                // The grid is built inside the manifest callback so the resource ID lookup runs
                // after the manifest request completes.
                m_profilePageView.CreateProfilePictures(profilePictures);

                // Messages are synced only if a connection already exists; no connection is
                // requested here.
                if(m_connectionService.m_isOnline) {
                    OnSyncMessages();
                }

                // Complete Initialisation
                base.InitialiseInternal(callback);
            });
        }

        /// <summary>
        /// Locks input and closes both panels before reloading, so nothing can be edited while
        /// account data is in flight. The optional callback runs after the view has been updated.
        /// </summary>
        protected override void RefreshProfile(Action callback = null) {
            // Busy Refreshing Profile
            m_profilePageView.SetInteractable(false);
            // Closing the picture panel here also closes it after every picture or name change,
            // because those handlers end in RefreshProfile.
            m_profilePageView.SetPicturePanelVisible(false);
            m_profilePageView.m_languagesPanel.SetLanguagesPanelVisible(false);

            // Refresh Language
            RefreshLanguage();

            // Refresh Profile Data
            m_profileService.RetrieveAccountInfo((ProfileData profileData) => {
                // The server copy replaces whatever the user typed or picked, which is how failed
                // or rejected edits are reverted.
                UpdateProfileData(profileData);

                // Interactable Profile
                m_profilePageView.SetInteractable(!m_loginService.IsFacebookLogin());

                // Input has already been re-enabled, except for Facebook logins, where the page
                // stays read-only. The callback is where RefreshProfileAndHide releases the
                // loading overlay.
                callback.SafeInvoke();
            });
        }

        /// <summary>
        /// Back only closes the two pop-out panels; navigation itself is left to the base class.
        /// </summary>
        protected override void OnBackButtonPressed() {
            m_profilePageView.SetPicturePanelVisible(false);
            m_profilePageView.m_languagesPanel.SetLanguagesPanelVisible(false);
        }

        /// <summary>
        /// The Facebook button visibility uses the profileData argument, while the state checks
        /// below read m_profileData as set after the base call.
        /// </summary>
        protected override void UpdateProfileData(ProfileData profileData) {
            base.UpdateProfileData(profileData);

            // Initialise View
            m_profilePageView.Initialise(profileData);

            // Connection Panel
            m_profilePageView.EnableFacebookLogin(profileData.m_isPlayer && !m_loginService.IsFacebookLogin());

            // Add Connection States
            if(m_profileData.m_isPlayer) {
                // Facebook
                string facebookState = k_stateNone;
                // Example: a player on a device where Facebook is not supported gets "none"; if it
                // is supported, they get "facebook" when logged in through Facebook and "regular"
                // otherwise.
                if(m_facebookService != null && m_facebookService.Supported()) {
                    facebookState = m_loginService.IsFacebookLogin() ? k_stateFacebook : k_stateRegular;
                }
                m_profilePageView.SetFacebookState(facebookState);

                // Google
                string googleState = k_stateNone;
                // Google only needs the service to exist. An authenticated user maps to "signedin"
                // and any other user to "signedout".
                if(m_googleService != null) {
                    googleState = m_googleService.IsAuthenticated() ? k_stateGoogleSignedIn : k_stateGoogleSignedOut;
                }
                m_profilePageView.SetGoogleState(googleState);
            } else {
                m_profilePageView.SetFacebookState(k_stateNone);
                m_profilePageView.SetGoogleState(k_stateNone);
            }

            // Display Name
            RefreshDisplayName();
        }

        /// <summary>
        /// An empty name shows no loading overlay and just reloads the stored name into the field.
        /// Every non-empty path hides the overlay, either directly when offline or when the
        /// feedback popup is dismissed.
        /// </summary>
        void OnNameChanged(string newName) {
            if(newName != string.Empty) {
                // Busy
                m_overlayDirector.ShowLoading(this);

                // Check Online
                m_connectionService.RequestConnect(() => {
                    if(m_connectionService.m_isOnline) {
                        // Check Decorum
                        bool isDecentName = (newName.Length >= 3) && m_profanityCheckerService.IsDecent(newName);
                        if(isDecentName) {
                            // Server Update
                            m_profilePageView.SetInteractable(false);
                            // Input stays locked during the server call, and the RefreshProfile in
                            // the result callback re-enables it.
                            m_profileService.SetDisplayName(newName, (DisplayNameResult result) => {
                                // Runs for every result, so the field always ends up showing the
                                // name the server holds.
                                RefreshProfile();

                                if(result == DisplayNameResult.Success) {
                                    // User Feedback
                                    CoreFramework.PopupView popupView = m_popupService.QueuePopup(CoreFramework.PopupIdentifiers.k_popupInfo);
                                    popupView.SetHeaderText(m_localisationService.GetFrameworkText("ChangeNameSuccessHeader"));
                                    popupView.SetBodyText(m_localisationService.GetFrameworkText("ChangeNameSuccessBodyFormat"), newName);
                                    popupView.OnPopupDismissed += (CoreFramework.PopupView popup) => {
                                        m_overlayDirector.HideLoading(this);
                                    };
                                } else {
                                    // Any result other than Success shows the offline popup text.
                                    CoreFramework.PopupView popupView = m_popupService.QueuePopup(CoreFramework.PopupIdentifiers.k_popupInfo);
                                    popupView.SetHeaderText(m_localisationService.GetFrameworkText("OfflineHeader"));
                                    popupView.SetBodyText(m_localisationService.GetFrameworkText("OfflineBody"));
                                    popupView.OnPopupDismissed += (CoreFramework.PopupView popup) => {
                                        m_overlayDirector.HideLoading(this);
                                    };
                                }
                            });
                        } else {
                            // A rejected name is reverted by reloading the stored one before the
                            // failure popup is shown.
                            RefreshProfile();

                            // User Feedback
                            CoreFramework.PopupView popupView = m_popupService.QueuePopup(CoreFramework.PopupIdentifiers.k_popupInfo);
                            popupView.SetHeaderText(m_localisationService.GetFrameworkText("ChangeNameFailHeader"));
                            popupView.SetBodyText(m_localisationService.GetFrameworkText("ChangeNameFailProfanityBodyFormat"), newName);
                            popupView.OnPopupDismissed += (CoreFramework.PopupView popup) => {
                                m_overlayDirector.HideLoading(this);
                            };
                        }
                    } else {
                        // Offline
                        RefreshProfile();
                        // Offline: the stored name is restored and the overlay is released at
                        // once, without a popup.
                        m_overlayDirector.HideLoading(this);
                    }
                });
            } else {
                // Restore Old
                RefreshProfile();
                return;
            }
        }

        /// <summary>
        /// Picking the current picture only closes the panel. Otherwise the view is locked until
        /// the update result arrives.
        /// </summary>
        void OnPictureChanged(string pictureID) {
            if(m_profileData.m_pictureID != pictureID) {
                // Busy
                m_profilePageView.SetInteractable(false);
                m_overlayDirector.ShowLoading(this);

                // Check Online
                m_connectionService.RequestConnect(() => {
                    if(m_connectionService.m_isOnline) {
                        // Server Update
                        m_profileService.SetProfilePicID(pictureID, (ProfilePictureResult result) => {
                            // The result value is not checked; RefreshProfile reloads whichever
                            // picture the server holds and closes the panel.
                            m_overlayDirector.HideLoading(this);

                            RefreshProfile();
                        });
                    } else {
                        // Offline
                        RefreshProfile();
                        m_overlayDirector.HideLoading(this);
                    }
                });
            } else {
                // No server call is made, so input was never locked and needs no refresh.
                m_profilePageView.SetPicturePanelVisible(false);
            }
        }

        List<string> GetAvailableProfilePictures() {
            // Lists every downloadable resource whose ID starts with "ProfilePictures/", so
            // anything added under that prefix becomes selectable.
            return m_resourceDownloaderService.GetResourceIDs(k_profilePicturesPattern, CoreFramework.StringComparator.StartsWith);
        }

        void RefreshDisplayName() {
            string placeholderText = string.Empty;

            // A non-empty name passes an empty placeholder, which clears any earlier prompt.
            if(m_profileData.m_displayName == string.Empty) {
                placeholderText = m_localisationService.GetFrameworkText(k_enterName);
            }

            m_profilePageView.SetPlaceholderText(placeholderText);
            m_profilePageView.RefreshDisplayName();
        }

        /// <summary>
        /// A successful link refreshes and then hides the overlay, and a clash is first handed to
        /// the connection service. Any other result only hides the overlay.
        /// </summary>
        void OnFacebookConnect() {
            m_overlayDirector.ShowLoading(this);

            // Facebook Login
            m_loginService.LoginAndLinkFacebook((FacebookLinkAccountResult result) => {
                if(result == FacebookLinkAccountResult.Success) {
                    RefreshProfileAndHide();
                } else if(result == FacebookLinkAccountResult.Clash) {
                    m_overlayDirector.ShowLoading(this);
                    // The page refreshes only once the connection service calls back after
                    // handling the clash.
                    m_connectionService.OnAccountClash(() => {
                        RefreshProfileAndHide();
                    });
                } else {
                    m_overlayDirector.HideLoading(this);
                }
            });
        }

        /// <summary>
        /// Facebook is logged out before the guest login so that login does not use the Facebook
        /// session. The refresh runs whatever the login result.
        /// </summary>
        void OnFacebookLogout() {
            m_overlayDirector.ShowLoading(this);
            m_loginService.LogoutFacebook();

            // Guest Login
            m_loginService.Login((LoginAccountResult result) => {
                RefreshProfileAndHide();
            });
        }

        /// <summary>
        /// Does nothing without a Google service. Google sign-in comes first and then the account
        /// login. DifferentAccount routes to clash handling, and any other result tries to link
        /// Google.
        /// </summary>
        void OnGoogleConnect() {
            if(m_googleService != null) {
                m_overlayDirector.ShowLoading(this);
                m_googleService.Login((bool success) => {
                    if(success) {
                        m_loginService.Login((LoginAccountResult result) => {
                            if(result == LoginAccountResult.DifferentAccount) {
                                m_connectionService.OnAccountClash(() => {
                                    RefreshProfileAndHide();
                                });
                            } else {
                                // The link result is ignored; the refresh shows the resulting
                                // Google state.
                                m_loginService.LinkGoogleAccount((bool linked) => {
                                    RefreshProfileAndHide();
                                });
                            }
                        });
                    } else {
                        // A failed Google sign-in still goes through RefreshProfileAndHide, so the
                        // overlay is released.
                        RefreshProfileAndHide();
                    }
                });
            }
        }

        /// <summary>
        /// Signs out of Google locally before unlinking on the server, and refreshes whatever the
        /// unlink result.
        /// </summary>
        void OnGoogleLogout() {
            if(m_googleService != null) {
                m_overlayDirector.ShowLoading(this);
                m_googleService.Logout();

                m_loginService.UnlinkGoogle((bool success) => {
                    RefreshProfileAndHide();
                });
            }
        }

        /// <summary>
        /// Common ending for the account handlers, which hides the overlay only after the refreshed
        /// data is on screen.
        /// </summary>
        void RefreshProfileAndHide() {
            RefreshProfile(() => {
                m_overlayDirector.HideLoading(this);
            });
        }

        /// <summary>
        /// Also called from initialisation. The message count the service returns drives the
        /// message button.
        /// </summary>
        void OnSyncMessages() {
            m_overlayDirector.ShowLoading(this);

            m_userMessageService.CheckNewMessages((int messageAmount) => {
                m_overlayDirector.HideLoading(this);
                m_profilePageView.InitialiseMessages(messageAmount);
            });
        }

        void OnReadMessages() {
            m_overlayDirector.ShowLoading(this);

            // After a message is shown, the returned count updates the button, so its number
            // reflects what remains.
            m_userMessageService.DisplayFirstMessage((int messageAmount) => {
                m_overlayDirector.HideLoading(this);
                m_profilePageView.InitialiseMessages(messageAmount);
            });
        }

        /// <summary>
        /// The panel is closed first. If the language has to be fetched and no connection is
        /// available, the request is dropped without showing the overlay.
        /// </summary>
        void OnLanguageChangeRequested(SystemLanguage language) {
            m_profilePageView.m_languagesPanel.SetLanguagesPanelVisible(false);

            // Language not available locally
            if(!m_localisationService.HasLocalLanguage(language)) {
                m_connectionService.RequestConnect(() => {
                    // Connected?
                    if(m_connectionService.m_isOnline) {
                        ChangeLanguage(language);
                    }
                });
            } else {
                ChangeLanguage(language);
            }
        }

        /// <summary>
        /// The handler is subscribed before SetLanguage so the change event is not missed. On
        /// success the selector updates immediately, but the overlay stays until OnLanguageChanged
        /// fires.
        /// </summary>
        void ChangeLanguage(SystemLanguage language) {
            m_overlayDirector.ShowLoading(this);

            m_localisationService.OnLanguageChanged += OnLanguageChanged;
            m_localisationService.SetLanguage(language, (bool success) => {
                if(success) {
                    RefreshLanguage();
                } else {
                    // Oh dear, that didn't work :(
                    m_localisationService.OnLanguageChanged -= OnLanguageChanged;
                    m_overlayDirector.HideLoading(this);
                }
            });
        }

        void OnLanguageChanged() {
            // Unsubscribes itself first, so it handles exactly one change per ChangeLanguage call.
            m_localisationService.OnLanguageChanged -= OnLanguageChanged;

            m_overlayDirector.HideLoading(this);
            RefreshLanguage();
        }

        void RefreshLanguage() {
            // Syncs the selector with the service's current language, whether or not a change
            // succeeded.
            SystemLanguage language = m_localisationService.m_language;
            m_profilePageView.m_languagesPanel.SetLanguage(language);
        }
    }
}
#pragma warning restore 0649
