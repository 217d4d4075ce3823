/*
 * Runs the startup scene. It first registers the cell factory. After the intro animation it queues
 * a connecting popup and runs the base startup, then waits for a connection before it preloads
 * cell objects and loads the main menu. A PlayerPrefs key, written after the first successful
 * connection, lets later launches allow offline mode. The popup is queued before the base startup
 * runs, so OnLanguageLoaded can set its text whenever it runs after that point.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using FrameworkOverlay;
using CoreFramework;
using LinkPix;

namespace TelmeLor
{
    public class GameStartupLocalDirector : StartupLocalDirector
    {

        /// <summary>
        /// Plays the intro. Its completion callback drives the rest of the startup.
        /// </summary>
        [SerializeField] private Animator m_animator;
        [SerializeField] private GameObject m_cellPrefab;
        [SerializeField] private CellPoolView m_cellPoolView;

        
        private LocalNotificationService m_localNotificationService;
        private PopupService m_popupService;

        private PopupConnecting m_popupConnecting;
        private CellFactory m_cellFactory;

        private const string k_animationIntro = "Intro";
        /// <summary>
        /// Only the presence of this key is checked. The value 1 stored under it is never read.
        /// </summary>
        private const string k_keyLoggedIn = "k_keyLoggedIn";

        protected override void OnRegisteringLocalServices()
        {
           // The factory registered here is used once a connection exists, to pair pooled cells
           // with controllers.
           m_cellFactory = m_factorySupplier.RegisterFactory<CellFactory>();
        }

        protected override void StartInitialisedState()
        {
            Application.targetFrameRate = 60;
            
            m_connectionService = GlobalDirector.Service<ConnectionService>();
            // Offline play is allowed only if an earlier launch reached a connection and wrote the
            // key.
            m_connectionService.m_allowOffline = PlayerPrefs.HasKey(k_keyLoggedIn);

            m_popupService = GlobalDirector.Service<PopupService>();
            m_localNotificationService = GlobalDirector.Service<LocalNotificationService>();

            Debug.LogWarning("StartInitialisedState");
            
            
            GlobalDirector.Service<MetadataService>().GetLoader<PuzzleData>();
            
            Debug.LogWarning("PuzzleData Loaded");
            
            
            

            m_animator.PlayAnimation(k_animationIntro, () =>
            {
                Debug.LogWarning("Intro Animation Finished");
                // The popup is cast with as, so the field is null if the queued popup is not a
                // PopupConnecting.
                m_popupConnecting = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameConnecting, true) as PopupConnecting;

                base.StartInitialisedState();
                Debug.LogWarning("Waiting for Connection");

                CallWhenConnected(() =>
                {
                    
                    // The key is written only after a connection succeeds. That is what makes the
                    // offline check above pass on later launches.
                    PlayerPrefs.SetInt(k_keyLoggedIn, 1);
                    PlayerPrefs.Save();
                    
                    Debug.LogWarning("Connected. Initialising Cells");

                    // 15 × 15 × 10 × 2 = 4500 instances. This matches the count that
                    // CellFactory.PreloadCells spawns.
                    GlobalDirector.Service<PoolService>().Preload(m_cellPrefab, 15 * 15 * 10 * 2);
                    
                    // Spawns 4500 cells, records a controller for each one under the object's
                    // name, then returns them all to the pool.
                    m_cellFactory.PreloadCells(m_cellPrefab);

                    // The connecting popup stays up until every cell has been preloaded.
                    m_popupConnecting.RequestDismiss();
                    
                    Debug.LogWarning("Cells Initialised - go to main menu");
                    TransitionToMainMenu();

                });
            });


        }

        protected override void OnLanguageLoaded()
        {
            base.OnLanguageLoaded();
            // A retention notification is scheduled every time language data loads.
            m_localNotificationService.ScheduleAppRetention();
            
            m_popupConnecting.SetBodyText(m_localisationService.GetFrameworkText("PopupConnecting"));
        }



        private void TransitionToMainMenu()
        {
            SceneManager.LoadScene(SceneIdentifiers.k_mainMenu);
        }



    }
}
