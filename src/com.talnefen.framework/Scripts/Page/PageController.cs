/*
 * Drives a page through a state machine that goes from None to Initialising to Refreshing to
 * Idling, and each later show request loops Idling back through Refreshing. Subclasses supply
 * InitialiseInternal and RefreshInternal, and each must call its callback, because that callback
 * fires the next FSM action. Entering Idling applies the requested visibility, adds the back
 * button listener, marks the page ready and raises OnPageReady; leaving Idling removes the
 * listener again.
 */
using System;
using CoreFramework;

namespace FrameworkOverlay
{
    public abstract class PageController : Controller
    {
        /// <summary>
        /// Built in the constructor and started in None, so no state work runs until the first
        /// RequestShow.
        /// </summary>
        private FSM<PageControllerFSM> m_fsm;

        protected OverlayLocalDirector m_overlayDirector;
        protected PopupService m_popupService;
        protected AudioService m_audioService;
        protected InputService m_inputService;

        private PageView m_pageView;
        private bool m_visible;

        /// <summary>
        /// Raised each time the page enters Idling, after the view's active state has been set.
        /// </summary>
        public event Action<PageController> OnPageReady;

        /// <summary>
        /// Cleared when a refresh starts and set on entering Idling; RequestHide does not reset it.
        /// </summary>
        public bool m_ready { get; private set; }

        /// <summary>
        /// Refreshing can only be left by Idle, so a refresh cannot restart itself; that is why
        /// RequestShow fires actions only in None or Idling.
        /// </summary>
        protected sealed class PageControllerFSM : FSMData
        {
            public enum State { None, Initialising, Refreshing, Idling }
            public enum Action { Initialise, Refresh, Idle }

            public PageControllerFSM()
            {
                AddTransitionInfo(Action.Initialise, State.None, State.Initialising);
                AddTransitionInfo(Action.Refresh, State.Initialising, State.Refreshing);
                AddTransitionInfo(Action.Refresh, State.Idling, State.Refreshing);
                AddTransitionInfo(Action.Idle, State.Refreshing, State.Idling);
                AddTransitionInfo(Action.Idle, State.Idling, State.Idling);   //Re-entrance due to event triggering refreshes
            }
        };

        public PageController(LocalDirector localDirector, PageView pageView)
            : base(localDirector)
        {
            m_overlayDirector = localDirector as OverlayLocalDirector;

            m_pageView = pageView;
            m_ready = false;

            m_popupService = GlobalDirector.Service<PopupService>();
            m_audioService = GlobalDirector.Service<AudioService>();
            m_inputService = GlobalDirector.Service<InputService>();

            m_fsm = new FSM<PageControllerFSM>();

            m_fsm.AddStateBinding(PageControllerFSM.State.None);
            m_fsm.AddStateBinding(PageControllerFSM.State.Initialising, StartInitialisingState);
            m_fsm.AddStateBinding(PageControllerFSM.State.Refreshing, StartRefreshingState);
            m_fsm.AddStateBinding(PageControllerFSM.State.Idling,
                StartIdlingState, UpdateIdlingState, EndIdlingState);

            m_fsm.Start(PageControllerFSM.State.None);
        }

        public override void Update()
        {
            // Ticking the FSM each frame is what runs UpdateIdlingState while the page is idle.
            m_fsm.Update();
        }

        public override void OnDispose()
        {
            // Covers disposal while idle, when EndIdlingState has not removed the listener.
            m_inputService.RemoveBackButtonListener(OnBackButtonRequest);
        }

        public void RequestShow()
        {
            // Recorded first so that StartIdlingState applies it whenever it runs; a show during
            // Initialising or Refreshing only sets this flag.
            m_visible = true;

            if (m_fsm.GetCurrentState() == (int)PageControllerFSM.State.None)
            {
                m_fsm.ExecuteAction(PageControllerFSM.Action.Initialise);
            }
            else if (m_fsm.GetCurrentState() == (int)PageControllerFSM.State.Idling)
            {
                // Showing a page that is already idle reruns the refresh before the page becomes
                // ready again.
                m_fsm.ExecuteAction(PageControllerFSM.Action.Refresh);
            }
        }

        public void RequestHide()
        {
            //This is needed since the RequestHide and RequestShow overlap by 1 frame.
            m_inputService.RemoveBackButtonListener(OnBackButtonRequest);

            // The FSM state is kept, so a later RequestShow from Idling goes straight to a
            // refresh.
            m_pageView.gameObject.SetActive(false);
            m_visible = false;
        }

        public virtual void SetPageData(object data)
        {
        }

        protected abstract void InitialiseInternal(Action callback);

        /// <summary>
        /// The default refresh finishes at once, which moves the page straight to Idling.
        /// </summary>
        protected virtual void RefreshInternal(Action callback)
        {
            callback.SafeInvoke();
        }

        protected virtual void OnBackButtonPressed()
        {
        }

        /// <summary>
        /// The callback fires Refresh, the only way out of Initialising, so a subclass that never
        /// calls it leaves the page stuck and never ready.
        /// </summary>
        private void StartInitialisingState()
        {
            // Initialising state, kick-off initial state change.
            InitialiseInternal(() => { m_fsm.ExecuteAction(PageControllerFSM.Action.Refresh); });
        }

        private void StartRefreshingState()
        {
            m_ready = false;
            // Ready is cleared before the refresh, so readers of m_ready see the page as busy
            // until Idle is reached.
            RefreshInternal(() => { m_fsm.ExecuteAction(PageControllerFSM.Action.Idle); });
        }

        protected virtual void StartIdlingState()
        {
            m_inputService.AddBackButtonListener(OnBackButtonRequest);

            // A page that was hidden during its refresh stays inactive here, because m_visible was
            // cleared.
            m_pageView.gameObject.SetActive(m_visible);
            m_ready = true;
            OnPageReady.SafeInvoke(this);
        }

        private void OnBackButtonRequest()
        {
            // Back presses are ignored while the overlay director is loading or a popup is
            // displayed; otherwise a click sound plays before the subclass handler runs.
            if (!m_overlayDirector.IsLoading() && !m_popupService.HasPopupDisplayed())
            {
                m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
                OnBackButtonPressed();
            }
        }

        protected virtual void UpdateIdlingState()
        {
        }

        protected virtual void EndIdlingState()
        {
            // Pairs with the listener added in StartIdlingState, so back presses are not handled
            // during a refresh.
            m_inputService.RemoveBackButtonListener(OnBackButtonRequest);
        }
    }
}
