/*
 * Startup scene base that, in Awake, registers the core, presentation, server and economy services
 * and the user message factory with GlobalDirector. It then calls CompleteInitialisation, looks up
 * the connection and localisation services and only then runs base.Awake. On reaching its
 * initialised state it starts the connection with the game's ID from GameSettings and calls
 * OnLanguageLoaded straight away so subclasses can continue startup. CallWhenConnected forwards a
 * callback to the connection service.
 */
using System;
using CoreFramework;
using LinkPix;

namespace FrameworkOverlay
{
    /// <summary>
    /// Root of the startup scene: registers every global service once, then starts the connection with the game's ID
    /// </summary>
    public abstract class StartupLocalDirector : LocalDirector
    {
        protected ConnectionService m_connectionService;
        protected LocalisationService m_localisationService;

        protected override void Awake()
        {
            // Core
            GlobalDirector.RegisterService<SaveService>();
            // Its queue only advances through ServiceUpdate, one request at a time.
            GlobalDirector.RegisterService<WebRequestService>();
            GlobalDirector.RegisterService<ServerTimeService>();
            GlobalDirector.RegisterService<ResourceDownloaderService>();
            GlobalDirector.RegisterService<MetadataService>();
            GlobalDirector.RegisterService<VersionControlService>();
            GlobalDirector.RegisterService<MessageService>();
            GlobalDirector.RegisterService<SceneService>();
            GlobalDirector.RegisterService<InputService>();
            GlobalDirector.RegisterService<ProfanityCheckerService>();

            // Presentation
            GlobalDirector.RegisterService<LocalisationService>();
            GlobalDirector.RegisterService<AudioService>();
            GlobalDirector.RegisterService<PopupService>();
            GlobalDirector.RegisterService<PoolService>();
            GlobalDirector.RegisterService<FirstEncounterService>();

            // Server
            GlobalDirector.RegisterService<TelmeLor.GameSettingsService>();
            // Reads its saved login type in OnCompleteInitialisation, so the type is known before
            // any Login call.
            GlobalDirector.RegisterService<LoginService>();
            GlobalDirector.RegisterService<FacebookService>();
            GlobalDirector.RegisterService<CloudScriptService>();
            GlobalDirector.RegisterService<ServerDataService>();
            GlobalDirector.RegisterService<ProfileService>();
            GlobalDirector.RegisterService<LegalService>();
            GlobalDirector.RegisterService<ConnectionService>();
            GlobalDirector.RegisterService<MetricsService>();
            GlobalDirector.RegisterService<LocalNotificationService>();
            GlobalDirector.RegisterService<UserMessageService>();
            GlobalDirector.RegisterFactory<UserMessageFactory>();
            GlobalDirector.RegisterService<FriendsService>();
            GlobalDirector.RegisterService<AchievementService>();
            GlobalDirector.RegisterService<GooglePlayService>();
            GlobalDirector.RegisterService<MultiplayerService>();

            // Economy
            GlobalDirector.RegisterService<BankService>();
            // GlobalBankService fetches ServerDataService and BankService in
            // OnCompleteInitialisation, and both are registered before CompleteInitialisation
            // runs.
            GlobalDirector.RegisterService<GlobalBankService>();
            GlobalDirector.RegisterService<TransactionService>();
            GlobalDirector.RegisterService<IAPService>();
            GlobalDirector.RegisterService<AdService>();
            GlobalDirector.RegisterService<AttributionService>();
            GlobalDirector.RegisterService<TelmeLor.GameProgressService>();
            GlobalDirector.RegisterService<PushService>();
            GlobalDirector.RegisterService<InventoryService>();
            GlobalDirector.RegisterService<PowerupService>();
            GlobalDirector.RegisterService<TelmeLor.TutorialService>();
            // RatingService fetches PlayerProgressionService and PopupService in its
            // initialisation.
            GlobalDirector.RegisterService<RatingService>();

            // Must follow every registration, because services such as GlobalBankService,
            // TransactionService and UserMessageService fetch each other in
            // OnCompleteInitialisation.
            GlobalDirector.CompleteInitialisation();

            // Looked up only after CompleteInitialisation, once every service is registered.
            m_connectionService = GlobalDirector.Service<ConnectionService>();
            m_localisationService = GlobalDirector.Service<LocalisationService>();

            // Runs last, with all services ready; StartInitialisedState then relies on
            // m_connectionService being set.
            base.Awake();
        }

        protected override void StartInitialisedState()
        {
            // The connection is only started here; OnLanguageLoaded below does not wait for it.
            m_connectionService.Initialise(GameSettings.Instance().m_gameID);

            // The texts of the player's language are loaded with the LocalisationService
            OnLanguageLoaded();
        }

        /// <summary>
        /// Override point for subclasses. It runs before any connection completes, so
        /// connection-dependent work should go through CallWhenConnected.
        /// </summary>
        protected virtual void OnLanguageLoaded()
        {
        }

        protected void CallWhenConnected(Action callback)
        {
            m_connectionService.CallWhenConnected(callback);
        }
    }
}
