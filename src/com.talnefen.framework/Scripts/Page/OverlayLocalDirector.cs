/*
 * Runs the overlay scene. A static ShowOverlay call records the scene to return to, the start page
 * with its data and the close callback, then switches scenes. Once initialised, the director
 * builds one controller per PageType, hides them all and shows the start page. Each page change
 * hides the old page and removes the exit listener, which OnPageReady adds back only while the
 * games page is current. Loading lasts while any requester holds it, and the blocker appears after
 * a short delay. Leaving the overlay switches back to the recorded scene and passes it the close
 * callback.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using UnityEngine;

namespace FrameworkOverlay
{
    /// <summary>
    /// Root of the overlay scene: one page per PageType, the page changes, the loading blocker and the way back to the
    /// scene that opened the overlay
    /// </summary>
    public sealed class OverlayLocalDirector : LocalDirector
    {
        public const string k_overlayScene = "Overlay";
        /// <summary>
        /// Seconds a non-immediate loading request waits before the blocker appears, so short loads
        /// do not flash it.
        /// </summary>
        private const float k_loadingDelay = 0.5f;

        /// <summary>
        /// These statics outlive the scene switch: they are written before the overlay scene loads
        /// and read by its director once it starts.
        /// </summary>
        private static OverlayLocalDirector s_instance;
        private static string s_exitScene;
        private static Action s_onClosed;
        private static PageType s_startPage;
        private static object s_startData;

        [SerializeField]
        private GamesPageView m_gamesPageView = null;
        [SerializeField]
        private GameDetailPageView m_gameDetailPageView = null;
        [SerializeField]
        private FriendsPageView m_friendsPageView = null;
        [SerializeField]
        private FriendProfilePageView m_friendProfilePageView = null;
        [SerializeField]
        private ProfilePageView m_profilePageView = null;
        [SerializeField]
        private AchievementsPageView m_achievementsPageView = null;
        [SerializeField]
        private AchievementDetailPageView m_achievementDetailPageView = null;
        [SerializeField]
        private GameObject m_loadingBlocker = null;

        private readonly Dictionary<PageType, PageController> m_pages = new Dictionary<PageType, PageController>();
        /// <summary>
        /// Each requester counts once, so loading ends on its first HideLoading, however many
        /// ShowLoading calls it made.
        /// </summary>
        private readonly HashSet<object> m_loadingRequesters = new HashSet<object>();
        private PageController m_currentPage;
        private float m_loadingShownTime;
        private InputService m_inputService;

        public static void ShowOverlay(Action onClosed)
        {
            Open(PageType.Games, null, onClosed);
        }

        /// <summary>
        /// If the overlay is already open, only the page changes and the stored exit scene and
        /// close callback stay. Otherwise the overlay opens with no close callback.
        /// </summary>
        public static void ShowOverlay(PageType pageType, object data = null)
        {
            if (s_instance != null)
            {
                s_instance.RequestPageChange(pageType, data);
            }
            else
            {
                Open(pageType, data, null);
            }
        }

        private static void Open(PageType pageType, object data, Action onClosed)
        {
            SceneService sceneService = GlobalDirector.Service<SceneService>();
            // Read before the switch, so this is the scene the overlay returns to.
            s_exitScene = sceneService.GetActiveScene();
            s_onClosed = onClosed;
            s_startPage = pageType;
            s_startData = data;
            sceneService.SwitchToScene(k_overlayScene);
        }

        protected override void Awake()
        {
            // Set before base.Awake so anything started there can already reach the instance.
            s_instance = this;
            m_loadingBlocker.SetActive(false);
            base.Awake();
        }

        protected override void StartInitialisedState()
        {
            m_inputService = GlobalDirector.Service<InputService>();

            m_pages[PageType.Games] = new GamesPageController(this, m_gamesPageView);
            m_pages[PageType.GameDetail] = new GameDetailPageController(this, m_gameDetailPageView);
            m_pages[PageType.Friends] = new FriendsPageController(this, m_friendsPageView);
            m_pages[PageType.FriendProfile] = new FriendProfilePageController(this, m_friendProfilePageView);
            m_pages[PageType.Profile] = new ProfilePageController(this, m_profilePageView);
            m_pages[PageType.Achievements] = new AchievementsPageController(this, m_achievementsPageView);
            m_pages[PageType.AchievementDetail] = new AchievementDetailPageController(this, m_achievementDetailPageView);

            foreach (PageController page in m_pages.Values)
            {
                page.RequestHide();
                page.OnPageReady += OnPageReady;
            }

            // Runs after every page is hidden and subscribed, so the start page's OnPageReady is
            // heard.
            RequestPageChange(s_startPage, s_startData);
        }

        protected override void Update()
        {
            base.Update();
            // Example: a ShowLoading at 10 s without immediate keeps the blocker off until 10.5 s,
            // and it never shows if every requester has released by then.
            m_loadingBlocker.SetActive(IsLoading() && Time.time >= m_loadingShownTime);
        }

        protected override void OnDestroy()
        {
            // The input service is only fetched in StartInitialisedState, so it can still be null
            // here.
            m_inputService?.RemoveBackButtonListener(OnExitRequest);
            s_instance = null;
            base.OnDestroy();
        }

        public void RequestPageChange(PageType pageType, object data = null)
        {
            PageController page = m_pages[pageType];
            if (m_currentPage != null && m_currentPage != page)
            {
                m_currentPage.RequestHide();
            }
            // Removed on each change and added back only by OnPageReady for the games page, so
            // from other pages the device back button does not leave the overlay.
            m_inputService.RemoveBackButtonListener(OnExitRequest);
            m_currentPage = page;
            page.SetPageData(data);
            page.RequestShow();
        }

        public void ShowLoading(object requester, bool immediate = false)
        {
            if (m_loadingRequesters.Count == 0)
            {
                // Only the first requester sets the show time; later ones, even immediate ones, do
                // not move it.
                m_loadingShownTime = Time.time + (immediate ? 0.0f : k_loadingDelay);
            }
            m_loadingRequesters.Add(requester);
        }

        public void HideLoading(object requester, bool immediate = false)
        {
            // The immediate flag has no effect here; the blocker goes away on the next Update once
            // no requester remains.
            m_loadingRequesters.Remove(requester);
        }

        public bool IsLoading()
        {
            return m_loadingRequesters.Count > 0;
        }

        public void OnExitOverlay()
        {
            Action onClosed = s_onClosed;
            // Cleared first so a later exit cannot run the same callback again.
            s_onClosed = null;
            GlobalDirector.Service<SceneService>().SwitchToScene(s_exitScene, onClosed);
        }

        private void OnPageReady(PageController page)
        {
            // From the first page the back button leaves the overlay
            if (page == m_currentPage && page == m_pages[PageType.Games])
            {
                m_inputService.RemoveBackButtonListener(OnExitRequest);
                // Removing first keeps a single registration when the games page becomes ready
                // more than once.
                m_inputService.AddBackButtonListener(OnExitRequest);
            }
        }

        private void OnExitRequest()
        {
            // A back press asking to exit is ignored while anything is loading.
            if (!IsLoading())
            {
                OnExitOverlay();
            }
        }
    }
}
