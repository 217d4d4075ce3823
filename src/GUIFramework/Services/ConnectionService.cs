/*
 * Drives the startup connection sequence as a state machine stepped from ServiceUpdate. It
 * initialises the resource downloader, logs in, downloads the title and publisher manifests,
 * checks the app version, loads cached data, initialises global player data, retrieves the
 * profile, shows legal screens and finishes in Done. Each state's start method runs asynchronous
 * service calls whose callbacks feed Continue, Retry or Skip back into the machine, and failures
 * queue popups whose answers choose the next action. Online status is m_loggedIn combined with the
 * server-time connection flag, and callbacks queued through CallWhenOnline run once the Done state
 * finds the service online.
 */
using CoreFramework;
using CoreFramework.Json;
using CommonEvents;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkOverlay
{
	public sealed class ConnectionService : ConnectedService
	{
		#region Variables

		private const string k_keyMasterManifest = "MasterManifest";
		private const string k_keyGameManifest = "GameManifest";
		private const string k_keyPolicySet = "PolicySet";
		/// <summary>
		/// Facebook login failures allowed before the Facebook session is logged out and the
		/// counter resets.
		/// </summary>
		private const int k_facebookAttempts = 3;
		/// <summary>
		/// Login timeouts tolerated before StartLoggingIn gives up; with a 15 second timeout, three
		/// attempts give up after about 45 seconds of pending login.
		/// </summary>
		private const int k_loginAttempts = 3;
		/// <summary>
		/// Seconds a pending login may wait in UpdateLoggingIn before it counts as a failed attempt
		/// and login starts again.
		/// </summary>
		private const float k_loginTimeout = 15.0f;

		/// <summary>
		/// When true, StartLoggingIn skips straight to LoadingData without logging in; choosing
		/// retry in the offline popup clears it.
		/// </summary>
		public bool m_forceOffline;
		/// <summary>
		/// Chooses between a forced retry popup (false) and skipping to offline play or offering
		/// the choice (true) when login or connection fails.
		/// </summary>
		public bool m_allowOffline = true;
		
		private FSM<ConnectionFSM> m_fsm;
		private LoginService m_loginService;
		private SaveService m_saveService;
		private ProfileService m_profileService;
		private LocalisationService m_localisationService;
		private ResourceDownloaderService m_resourceDownloaderService;
		private PopupService m_popupService;
		private ServerDataService m_serverDataService;
		private ServerTimeService m_serverTimeService;
		private VersionControlService m_versionControlService;
		private MessageService m_messageService;
		private LegalService m_legalService;
		private int m_facebookAttempts = 0;
		/// <summary>
		/// Last value reported by the server-time service; combined with m_loggedIn to give
		/// m_isOnline.
		/// </summary>
		private bool m_serverTimeOnline;
		private float m_loginTimer = 0.0f;
		/// <summary>
		/// True only while a Login call awaits its result, so UpdateLoggingIn counts time only
		/// then.
		/// </summary>
		private bool m_loginPending = false;
		/// <summary>
		/// Number of login timeouts so far; compared with k_loginAttempts on each entry to
		/// StartLoggingIn.
		/// </summary>
		private int m_loginAttempts = 0;

		public bool m_initialised
		{
			get;
			private set;
		}

		public bool m_isOnline
		{
			get;
			private set;
		}

		public bool m_loggedIn
		{
			get;
			private set;
		}

		public event Action OnConnectionEstablished;
		/// <summary>
		/// Callbacks from CallWhenOnline, fired and then cleared in StartDone so each runs at most
		/// once.
		/// </summary>
		private event Action OnLoggedIn;
		
		#endregion

		#region Public

		/// <summary>
		/// Caches the other services, subscribes to server-time connection changes and binds each
		/// state to its start method; LoggingIn alone also gets a per-frame update for its timeout.
		/// Must run before Initialise, since that starts the machine using these bindings.
		/// </summary>
		public override void OnCompleteInitialisation()
		{
			m_initialised = false;
			m_isOnline = false;
			m_loggedIn = false;
			
			// Cache other services
			m_resourceDownloaderService = GlobalDirector.Service<ResourceDownloaderService>();
			m_loginService = GlobalDirector.Service<LoginService>();
			m_saveService = GlobalDirector.Service<SaveService>();
			m_profileService = GlobalDirector.Service<ProfileService>();
			m_localisationService = GlobalDirector.Service<LocalisationService>();
			m_popupService = GlobalDirector.Service<PopupService>();
			m_serverDataService = GlobalDirector.Service<ServerDataService>();
			m_versionControlService = GlobalDirector.Service<VersionControlService>();
			m_messageService = GlobalDirector.Service<MessageService>();
			m_legalService = GlobalDirector.Service<LegalService>();
			m_serverTimeService = GlobalDirector.Service<ServerTimeService>();

			// Register events
			m_serverTimeService.OnConnectionChanged += OnConnectionChanged;

			// Define state machine
			m_fsm = new FSM<ConnectionFSM>();
			m_fsm.AddStateBinding(ConnectionFSM.State.InitialisingManifest, StartInitialisingManifests);
			m_fsm.AddStateBinding(ConnectionFSM.State.LoggingIn, StartLoggingIn, UpdateLoggingIn);
			m_fsm.AddStateBinding(ConnectionFSM.State.DownloadingManifests, StartDownloadingManifests);
			m_fsm.AddStateBinding(ConnectionFSM.State.VersionChecking, StartVersionChecking);
			m_fsm.AddStateBinding(ConnectionFSM.State.LoadingData, StartLoadingData);
			m_fsm.AddStateBinding(ConnectionFSM.State.InitialisingData, StartInitialisingData);
			m_fsm.AddStateBinding(ConnectionFSM.State.RetrievingData, StartRetrievingData);
			m_fsm.AddStateBinding(ConnectionFSM.State.ShowLegal, StartShowLegal);
			m_fsm.AddStateBinding(ConnectionFSM.State.Done, StartDone);
		}

		public override void ServiceUpdate()
		{
			// Only the machine's update is forwarded, which drives UpdateLoggingIn while in
			// LoggingIn.
			m_fsm.Update();
		}
		
		public void Initialise(string gameID)
		{
			// The guard makes repeat calls do nothing, so the machine starts only once; Restart is
			// the way to run login again.
			if (!m_initialised)
			{
				m_initialised = true;
				
				// Log in and start machine
				m_loginService.SetGameID(gameID);
				m_fsm.Start(ConnectionFSM.State.InitialisingManifest);
			}
		}
		
		/// <summary>
		/// Runs the callback straight away if already logged in and online, otherwise holds it
		/// until StartDone finds the service online.
		/// </summary>
		public void CallWhenOnline(Action callback)
		{
			// Call now if online
			if (m_isOnline && m_loggedIn)
			{
				callback.SafeInvoke();
			}
			else
			{
				OnLoggedIn += callback;
			}
		}
		
		/// <summary>
		/// Restart is mapped only from Done to LoggingIn, so it re-runs login and every later step
		/// but not the manifest initialisation.
		/// </summary>
		public void Restart()
		{
			if (m_initialised)
			{
				m_connected = false;
				m_fsm.ExecuteAction(ConnectionFSM.Action.Restart);
			}
		}

		/// <summary>
		/// When offline, clears the connected flag and queues either a forced retry popup or a
		/// retry-or-stay-offline question depending on m_allowOffline; the callback is handed to
		/// CallWhenConnected in either case.
		/// </summary>
		public void RequestConnect(Action callback = null)
		{
			// Ask for retry if offline
			if (m_isOnline == false)
			{
				m_connected = false;

				// Ask if we want to continue offline
				if (!m_allowOffline)
				{
					PopupView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
					popupView.SetHeaderText(m_localisationService.GetFrameworkText("OfflineHeader"));
					popupView.SetBodyText(m_localisationService.GetFrameworkText("OfflineBody"));
					popupView.SetConfirmButtonText(m_localisationService.GetFrameworkText("Retry"));
					popupView.OnPopupDismissed += OnRetry;
				}
				else
				{
					PopupYesNoView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupQuestion) as PopupYesNoView;
					popupView.SetHeaderText(m_localisationService.GetFrameworkText("OfflineHeader"));
					popupView.SetBodyText(m_localisationService.GetFrameworkText("OfflineBodyRetry"));
					popupView.SetCancelButtonText(m_localisationService.GetFrameworkText("OfflineCancel"));
					popupView.SetConfirmButtonText(m_localisationService.GetFrameworkText("Retry"));
					popupView.OnPopupDecided += OnRetryDecided;
				}
			}
			
			// Done
			CallWhenConnected(callback);
		}

		public void OnAccountClash(Action callback)
		{
			ResolveAccountClash(callback);
		}

		#endregion

		#region Manifest Management

		/// <summary>
		/// First state: the machine continues to LoggingIn only when the resource downloader
		/// reports it has finished initialising.
		/// </summary>
		private void StartInitialisingManifests()
		{
			Debug.LogWarning("StartInitialisingManifests");
			
			// Initialise ResourceDownloaderService
			m_resourceDownloaderService.Initialise(() => 
			{
				Debug.LogWarning("StartInitialisingManifests Continue");
				m_fsm.ExecuteAction(ConnectionFSM.Action.Continue);
			});
		}
		
		/// <summary>
		/// Fetches the title manifest and then the publisher manifest in sequence; a failure of
		/// either raises Retry, which maps this state onto itself so both are requested again.
		/// </summary>
		private void StartDownloadingManifests()
		{
			Debug.LogWarning("StartDownloadingManifests");
			
			// Download title manifest
			RetrieveTitleManifest(
				() => // Title manifest found
				{
					// Download publisher manifest
					RetrievePublisherManifest(
						() => // Publisher manifest found
						{
							Debug.LogWarning("StartDownloadingManifests Complete");
							m_fsm.ExecuteAction(ConnectionFSM.Action.Continue);
						}, 
						() => // Publisher manifest not found
						{
							Debug.LogWarning("StartDownloadingManifests Retry Publisher");
							m_fsm.ExecuteAction(ConnectionFSM.Action.Retry);
						});
				}, 
				() => // Title manifest not found
				{
					Debug.LogWarning("StartDownloadingManifests Retry Title");
					m_fsm.ExecuteAction(ConnectionFSM.Action.Retry);
				});
		}

		/// <summary>
		/// An empty title manifest key means there is nothing to fetch, so the success callback
		/// runs at once without a request.
		/// </summary>
		private void RetrieveTitleManifest(Action callback, Action callbackError)
		{
			// Don't need masterManifest
			string gameManifestKey = GameSettings.Instance().GetTitleManifestKey();
			if (gameManifestKey != string.Empty)
			{
				Debug.LogWarning("Get Title Manifest: " + gameManifestKey);
				
				// Get game manifest
				m_serverDataService.SetTitleCacheDirty();
				DownloadManifest(gameManifestKey, m_serverDataService.RetrieveTitleData, 
					() => 
					{
						Debug.LogWarning("Got Title Manifest: " + gameManifestKey);
						callback.SafeInvoke();
					},
					() => 
					{
						Debug.LogWarning("Failed to get Title Manifest: " + gameManifestKey);
						callbackError.SafeInvoke();
					});
			}
			else
			{
				Debug.LogWarning("Already have Title Manifest: " + gameManifestKey);
				callback.SafeInvoke();
			}
		}

		/// <summary>
		/// Same pattern as RetrieveTitleManifest, using the publisher key and publisher retrieval;
		/// an empty key counts as success.
		/// </summary>
		private void RetrievePublisherManifest(Action callback, Action callbackError)
		{
			// Get publisher manifest
			string masterManifestKey = GameSettings.Instance().GetPublisherManifestKey();
			if (masterManifestKey != string.Empty)
			{
				Debug.LogWarning("Get Publisher Manifest: " + masterManifestKey);
				
				// Get master manifest
				m_serverDataService.SetPublisherCacheDirty();
				DownloadManifest(masterManifestKey, m_serverDataService.RetrievePublisherData, 
					() => 
					{
						Debug.LogWarning("Got Publisher Manifest: " + masterManifestKey);
						callback.SafeInvoke();
					},
					() => 
					{
						Debug.LogWarning("Failed to get Publisher Manifest: " + masterManifestKey);
						callbackError.SafeInvoke();
					});
			}
			else
			{
				Debug.LogWarning("Already have Publisher Manifest: " + masterManifestKey);
				callback.SafeInvoke();
			}
		}
		
		/// <summary>
		/// Calls the given retrieval function with the key; a response holding the manifests key is
		/// passed to the resource downloader before success is reported, while a null response or
		/// one without that key still reports success and keeps the previously saved manifest. Only
		/// the retrieval's own error callback reports failure.
		/// </summary>
		private void DownloadManifest(string key, Action<string, Action<Dictionary<string, System.Object>>, Action> functionRetrieveData, Action callback, Action callbackError)
		{
			functionRetrieveData.SafeInvoke(key, 
				(Dictionary<string, System.Object> data) => 
				{
					// Queue for download
					if (data != null && data.ContainsKey(ResourceDownloaderService.k_keyManifests))
					{
						m_resourceDownloaderService.LoadManifest(data,
							() => 
							{
								// Pass through new manifest saved in preferences
								callback.SafeInvoke();
							});
					}
					else
					{
						// Stay with old manifest saved in preferences
						callback.SafeInvoke();
					}
				},
				() =>
				{
					callbackError.SafeInvoke();
				});
		}

		#endregion
		
		#region Login
		
		/// <summary>
		/// Entry for LoggingIn, also re-entered directly by UpdateLoggingIn after a timeout, so it
		/// resets the timer and pending flag each time. Order matters: an existing login continues,
		/// then the attempt limit is checked, then forced offline skips, and only then is Login
		/// called.
		/// </summary>
		private void StartLoggingIn()
		{
			Debug.LogWarning("StartLoggingIn");
			m_loginTimer = 0.0f;
			m_loginPending = false;
			
			// Don't log in again
			if (m_loggedIn)			{ m_fsm.ExecuteAction(ConnectionFSM.Action.Continue); return; }

			// Abort if we've timed out
			if (m_loginAttempts >= k_loginAttempts)
			{
				// With offline play disallowed, the attempt counter is reset so the retry from the
				// popup gets a fresh three attempts.
				if (!m_allowOffline)
				{
					PopupView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
					popupView.SetHeaderText("Offline");
					popupView.SetBodyText("You need an Internet connection the first time you launch this game. Please connect and retry.");
					popupView.SetConfirmButtonText("Retry");
					popupView.OnPopupDismissed += OnRetry;
					m_loginAttempts = 0;
				}
				else
				{
					// Skip from LoggingIn jumps to LoadingData, bypassing manifest download and
					// version checking.
					m_fsm.ExecuteAction(ConnectionFSM.Action.Skip);
				}
				return;
			}
			
			// Skip
			if (m_forceOffline)
			{
				m_fsm.ExecuteAction(ConnectionFSM.Action.Skip);
				return;
			}
			
			// Log in
			m_loginPending = true;
			m_loginService.Login((LoginAccountResult result) => 
			{
				Debug.LogWarning("Login result - " + result);
				// The pending flag is cleared first so the timeout stops counting even when this
				// result is then ignored.
				m_loginPending = false;
				// A result arriving after login has already succeeded, for example from an attempt
				// that timed out and was restarted, is ignored so it cannot drive the machine a
				// second time.
				if (m_loggedIn)
				{
					Debug.LogWarning("Already logged in");
					return;
				}
					
				switch(result)
				{
					case LoginAccountResult.NewAccount:
					case LoginAccountResult.ExistingAccount:
					{
						m_loggedIn = true;
						// Server-time listening starts only after a successful login, so
						// m_serverTimeOnline is updated only from here on.
						m_serverTimeService.StartListening();
						m_fsm.ExecuteAction(ConnectionFSM.Action.Continue);
						break;
					}
					case LoginAccountResult.FacebookFailed:
					{
						Debug.LogError("result = " + result.ToString());
						// Counts consecutive Facebook failures; for example the third failure
						// reaches k_facebookAttempts, logs Facebook out, resets the count and
						// shows a plain retry popup instead of the question.
						m_facebookAttempts++;
						if (m_facebookAttempts >= k_facebookAttempts)
						{
							m_facebookAttempts = 0;
							m_loginService.LogoutFacebook();
							
							PopupView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
							popupView.SetHeaderText(m_localisationService.GetFrameworkText("FBLogin"));
							popupView.SetBodyText(m_localisationService.GetFrameworkText("FBDisconnected"));
							popupView.SetConfirmButtonText(m_localisationService.GetFrameworkText("Retry"));
							popupView.OnPopupDismissed += OnRetry;
						}
						else
						{
							PopupYesNoView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupQuestion) as PopupYesNoView;
							popupView.SetHeaderText(m_localisationService.GetFrameworkText("FBLogin"));
							popupView.SetBodyText(m_localisationService.GetFrameworkText("FBFailed"));
							popupView.SetCancelButtonText(m_localisationService.GetFrameworkText("FBLogoutButton"));
							popupView.SetConfirmButtonText(m_localisationService.GetFrameworkText("Retry"));
							popupView.OnPopupDecided += (bool confirmed) => 
							{
								// Declining means logging Facebook out; both answers then retry
								// LoggingIn, through OnRetry, which ignores its popup argument.
								if (confirmed == false)
								{
									m_facebookAttempts = 0;
									m_loginService.LogoutFacebook();
								}
								OnRetry(popupView);
							};
						}
						break;
					}
					case LoginAccountResult.NoConnection:
					{
						if (!m_allowOffline)
						{
							PopupView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
							popupView.SetHeaderText("Offline");
							popupView.SetBodyText("You need an Internet connection the first time you launch this game. Please connect and retry.");
							popupView.SetConfirmButtonText("Retry");
							popupView.OnPopupDismissed += OnRetry;
						}
						else
						{
							m_fsm.ExecuteAction(ConnectionFSM.Action.Skip);
						}
						break;
					}
					case LoginAccountResult.DifferentAccount:
					{
						// After the clash is resolved by keeping the current account, login is
						// retried; choosing the other account quits instead.
						OnAccountClash(() => 
						{
							m_fsm.ExecuteAction(ConnectionFSM.Action.Retry);
						});
						break;
					}
					case LoginAccountResult.WrongGameID:
					{
						PopupView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
						popupView.SetHeaderText(m_localisationService.GetFrameworkText("ErrorHeader"));
						popupView.SetBodyText(m_localisationService.GetFrameworkText("ErrorBody"));
						popupView.SetConfirmButtonText(m_localisationService.GetFrameworkText("Retry"));
						popupView.OnPopupDismissed += OnRetry;
						break;
					}
				}
			});
		}
		
		/// <summary>
		/// Per-frame update for LoggingIn; for example at 60 frames per second the timer reaches 15
		/// seconds after about 900 frames, then counts an attempt and restarts login.
		/// </summary>
		private void UpdateLoggingIn()
		{
			// Update counter while a login waits for its result
			if (!m_loginPending)	{ return; }
			m_loginTimer += Time.deltaTime;
			if (m_loginTimer >= k_loginTimeout)
			{
				m_loginTimer = 0.0f;
				m_loginAttempts++;
				StartLoggingIn();
			}
		}
		
		#endregion

		#region Funcs
		
		/// <summary>
		/// Recomputes online status on every server-time change, so losing the server connection
		/// makes m_isOnline false even while logged in.
		/// </summary>
		private void OnConnectionChanged(bool online)
		{
			m_serverTimeOnline = online;
			m_isOnline = m_loggedIn && m_serverTimeOnline;
		}
		
		/// <summary>
		/// Answer to the offline question from RequestConnect: retry clears forced offline and
		/// raises Retry (from Done this re-enters LoggingIn), while declining raises Skip.
		/// </summary>
		private void OnRetryDecided(bool retry)
		{
			if (retry)
			{
				m_forceOffline = false;
				m_fsm.ExecuteAction(ConnectionFSM.Action.Retry);
			}
			else
			{
				m_fsm.ExecuteAction(ConnectionFSM.Action.Skip);
			}
		}
		
		private void OnRetry(PopupView popupView)
		{
			m_fsm.ExecuteAction(ConnectionFSM.Action.Retry);
		}
		
		/// <summary>
		/// Without a version control service the machine skips straight to LoadingData.
		/// </summary>
		private void StartVersionChecking()
		{
			Debug.LogWarning("StartVersionChecking");
			if (m_versionControlService == null)
			{
				m_fsm.ExecuteAction(ConnectionFSM.Action.Skip);
				return;
			}
			
			m_versionControlService.CheckVersion((VersionCheckResult result) => 
			{
				Debug.LogWarning("CheckVersion result - " + result);
				switch (result)
				{
					// No version info and no update both let startup continue normally.
					case VersionCheckResult.NoVersionFound:
					case VersionCheckResult.NoUpdateAvailable:
					{
						m_fsm.ExecuteAction(ConnectionFSM.Action.Continue);
						break;
					}
					case VersionCheckResult.UpdateSuggested:
					{
						PopupYesNoView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupQuestion) as PopupYesNoView;
						popupView.SetHeaderText(m_localisationService.GetFrameworkText("UpdateHeader"));
						popupView.SetBodyText(m_localisationService.GetFrameworkText("UpdateBody"));
						popupView.SetConfirmButtonText(m_localisationService.GetFrameworkText("UpdateConfirm"));
						popupView.SetCancelButtonText(m_localisationService.GetFrameworkText("UpdateCancel"));
						popupView.OnPopupDecided += (bool confirmed) => 
						{
							if (confirmed)
							{
								// Accepting an optional update opens the store and retries the
								// version check; declining continues startup.
								OnDownloadNewVersion(null);
							}
							else
							{
								m_fsm.ExecuteAction(ConnectionFSM.Action.Continue);
							}
						};
						break;
					}
					case VersionCheckResult.UpdateNeeded:
					{
						PopupView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
						popupView.SetHeaderText(m_localisationService.GetFrameworkText("UpdateHeader"));
						popupView.SetBodyText(m_localisationService.GetFrameworkText("UpdateForcedBody"));
						popupView.SetConfirmButtonText(m_localisationService.GetFrameworkText("UpdateConfirm"));
						// A forced update offers only the confirm button, so startup stays in
						// VersionChecking, reopening the store and retrying after each dismissal.
						popupView.OnPopupDismissed += OnDownloadNewVersion;
						break;
					}
				}
			});
		}
		
		private void OnDownloadNewVersion(PopupView popupView)
		{
			Application.OpenURL(m_versionControlService.m_storeURL);
			// Retry maps VersionChecking onto itself, so the check runs again after the store
			// opens.
			m_fsm.ExecuteAction(ConnectionFSM.Action.Retry);
		}
		
		/// <summary>
		/// Loading cached data is synchronous here, so the machine continues immediately; every
		/// Skip from the login and download states lands here, making it the entry point for
		/// offline play.
		/// </summary>
		private void StartLoadingData()
		{
			Debug.LogWarning("StartLoadingData");
			
			// Load cache from disk
			m_saveService.LoadCachedData();
			Debug.LogWarning("StartLoadingData - Loaded");
			m_fsm.ExecuteAction(ConnectionFSM.Action.Continue);
		}
		
		private void StartInitialisingData()
		{
			Debug.LogWarning("StartInitialisingData");

			// Initialise our global data
			m_serverDataService.RetrievePlayerGlobalData((Dictionary<string, System.Object> dictionary) => 
			{
				Debug.LogWarning("RetrievePlayerGlobalData received");
				
				// Initialise policy if needed
				if (!PlayerPrefs.HasKey(k_keyPolicySet))
				{
					m_serverDataService.InitialisePolicy((bool success) => 
					{
						if (success)
						{
							PlayerPrefs.SetString(k_keyPolicySet, "done");
						}
					});
				}
				
				// Create gameDetailData if not there
				string gameID = GameSettings.Instance().m_gameID;
				// A default GameDetailData entry is written under the game ID only when logged in
				// and the global data lacks that key; the machine continues once the update
				// returns, whatever its success value.
				if (m_loggedIn && !dictionary.ContainsKey(gameID))
				{
					GameDetailData gameDetailData = new GameDetailData();
					Dictionary<string, System.Object> data = JsonWrapper.AsDictionary(gameDetailData.Serialize(), true);
					
					Debug.LogWarning("UpdateGlobalData");
					m_serverDataService.UpdateGlobalData(gameID, data, (bool success) => 
					{
						Debug.LogWarning("UpdateGlobalData finished");
						m_fsm.ExecuteAction(ConnectionFSM.Action.Continue);
					});
				}
				else
				{
					Debug.LogWarning("UpdateGlobalData finished");
					m_fsm.ExecuteAction(ConnectionFSM.Action.Continue);
				}
			},
			() =>
			{
				Debug.LogWarning("Skipping UpdateGlobalData");
				m_fsm.ExecuteAction(ConnectionFSM.Action.Continue);
			});
		}
		
		/// <summary>
		/// Retrieves account info and continues on success; the false argument is passed through to
		/// the profile service unchanged.
		/// </summary>
		private void StartRetrievingData()
		{
			Debug.LogWarning("StartRetrievingData");
			
			// Load and refresh ProfileService
			m_profileService.RetrieveAccountInfo((ProfileData profileData) => 
			{
				Debug.LogWarning("RetrieveAccountInfo success");
				m_fsm.ExecuteAction(ConnectionFSM.Action.Continue);
			}, false);
		}

		/// <summary>
		/// Subscribes to the legal service's completion before beginning the legal flow so the
		/// Continue to Done is in place before legal completes.
		/// </summary>
		private void StartShowLegal()
		{
			Debug.LogWarning("StartShowLegal");
			m_legalService.OnCompleteLegal += () => 
			{
				m_fsm.ExecuteAction(ConnectionFSM.Action.Continue);
			};
			
			m_legalService.BeginLegal();
		}
		
		/// <summary>
		/// Final state: recomputes online status, notifies listeners and the base class, and only
		/// when online flushes and clears the callbacks queued by CallWhenOnline; offline, they
		/// stay queued for a later Done.
		/// </summary>
		private void StartDone()
		{
			Debug.LogWarning("StartDone");
			
			// Are we online?
			m_isOnline = m_loggedIn && m_serverTimeOnline;
			
			// Send completed
			OnConnectionEstablished.SafeInvoke();

			// Handle connection established
			OnConnected();
			
			// Handle already logged in
			if (m_isOnline)
			{
				OnLoggedIn.SafeInvoke();
				OnLoggedIn = null;
			}
		}

		/// <summary>
		/// Asks the server for both clashing accounts and shows a choice popup with the same label
		/// on both buttons. Choosing the other account wipes PlayerPrefs and cached data, resets
		/// the stored ID, switches login to Facebook and posts Quit, so the callback is not called.
		/// Keeping the current account links it to Facebook and then calls the callback. If the
		/// lookup fails, an error popup is shown and the callback runs on dismissal.
		/// </summary>
		private void ResolveAccountClash(Action callback)
		{
			// Look up the clashing data
			m_serverDataService.RequestClashingAccountsData(
				(AccountClashData currentAccount, AccountClashData otherAccount) => 
				{
					// Show choice to the player
					string text = "AccountClashChooseButton".LocaliseFramework();
					PopupAccountClashView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupAccountClash) as PopupAccountClashView;
					popupView.SetConfirmButtonText(text);
					popupView.SetCancelButtonText(text);
					popupView.Initialise(currentAccount, otherAccount);
					popupView.OnPopupDecided += (bool otherAccountChosen) => 
					{
						// Load in other account?
						if (otherAccountChosen)
						{	
							// Clear data cache
							PlayerPrefs.DeleteAll();
							PlayerPrefs.Save();
							m_serverDataService.ClearCachedData();
							
							// Setup login to use Facebook next time
							m_loginService.ResetPlayFabID();
							m_loginService.SetLoginType(LoginType.Facebook);

							// Quit
							m_messageService.PostMessage(Message.Quit);
						}
						else
						{
							// Continue with our current account, link it to Facebook
							m_loginService.LinkFacebookAccount((FacebookLinkAccountResult result) => 
							{
								callback.SafeInvoke();
							}, true);
						}
					};
				}, 
				() => 
				{
					// Show failed message
					PopupView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
					popupView.SetHeaderText(m_localisationService.GetFrameworkText("ErrorHeader"));
					popupView.SetBodyText(m_localisationService.GetFrameworkText("ErrorBody"));
					popupView.OnPopupDismissed += (PopupView popup) => 
					{
						callback.SafeInvoke();
					};
				});
		}
		
		#endregion
		
		/// <summary>
		/// Transition table: Continue walks the happy path in order, Retry repeats the current
		/// state except from Done where it returns to LoggingIn, Skip jumps from the login and
		/// download states to LoadingData, and Restart exists only from Done.
		/// </summary>
		private class ConnectionFSM : FSMData
		{
			public enum State // State machine
			{
				InitialisingManifest,
				LoggingIn,
				DownloadingManifests,
				VersionChecking,
				LoadingData,
				InitialisingData,
				RetrievingData,
				ShowLegal,
				Done
			}
			
			public enum Action // Inputs into state machine
			{
				Continue,
				Retry,
				Skip,
				Restart
			}

			public ConnectionFSM()
			{
				// Happy Path
				AddTransitionInfo(Action.Continue, State.InitialisingManifest, State.LoggingIn);
				AddTransitionInfo(Action.Continue, State.LoggingIn, State.DownloadingManifests);
				AddTransitionInfo(Action.Continue, State.DownloadingManifests, State.VersionChecking);
				AddTransitionInfo(Action.Continue, State.VersionChecking, State.LoadingData);
				AddTransitionInfo(Action.Continue, State.LoadingData, State.InitialisingData);
				AddTransitionInfo(Action.Continue, State.InitialisingData, State.RetrievingData);
				AddTransitionInfo(Action.Continue, State.RetrievingData, State.ShowLegal);
				AddTransitionInfo(Action.Continue, State.ShowLegal, State.Done);
				// Continue in Done stays in Done.
				AddTransitionInfo(Action.Continue, State.Done, State.Done);
				
				// Retry
				AddTransitionInfo(Action.Retry, State.InitialisingManifest, State.InitialisingManifest);
				AddTransitionInfo(Action.Retry, State.LoggingIn, State.LoggingIn);
				AddTransitionInfo(Action.Retry, State.DownloadingManifests, State.DownloadingManifests);
				AddTransitionInfo(Action.Retry, State.VersionChecking, State.VersionChecking);
				AddTransitionInfo(Action.Retry, State.LoadingData, State.LoadingData);
				AddTransitionInfo(Action.Retry, State.InitialisingData, State.InitialisingData);
				AddTransitionInfo(Action.Retry, State.RetrievingData, State.RetrievingData);
				AddTransitionInfo(Action.Retry, State.ShowLegal, State.ShowLegal);
				// From Done, Retry restarts at LoggingIn rather than repeating Done;
				// RequestConnect's retry relies on this.
				AddTransitionInfo(Action.Retry, State.Done, State.LoggingIn);

				// Offline
				AddTransitionInfo(Action.Skip, State.LoggingIn, State.LoadingData);
				AddTransitionInfo(Action.Skip, State.DownloadingManifests, State.LoadingData);
				AddTransitionInfo(Action.Skip, State.VersionChecking, State.LoadingData);
				AddTransitionInfo(Action.Skip, State.InitialisingData, State.LoadingData);
				AddTransitionInfo(Action.Skip, State.RetrievingData, State.LoadingData);
				AddTransitionInfo(Action.Skip, State.Done, State.Done);

				// Restart
				AddTransitionInfo(Action.Restart, State.Done, State.LoggingIn);
			}
		}
	}
}
