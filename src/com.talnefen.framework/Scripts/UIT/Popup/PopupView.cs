/*
 * Base view of every popup, with header, body and confirm texts, a back button handler and hooks
 * for subclasses. PopupService calls Initialise on creation and Present when the popup goes on
 * screen. After RequestDismiss it calls Dismiss, then CompleteDismiss. The popup listens to
 * InputService's back button while it is the top popup. RequestDismiss acts once; after it the
 * back button is ignored and the popup never listens again. Subclasses change presenting and
 * dismissing through Presenting and Dismissing, cleanup through DisableInternal and
 * OnDismissedInternal, and the back behaviour through OnBackPressed.
 */
using System;
using System.Collections;
using FrameworkOverlay;
using TMPro;
using UnityEngine;

namespace CoreFramework
{
    public class PopupView : MonoBehaviour
    {
        public event Action<PopupView> OnPopupDismissed;
        public event Action<PopupView> OnPopupPresented;

        [SerializeField]
        protected TextMeshProUGUI m_headerText = null;

        [SerializeField]
        protected TextMeshProUGUI m_bodyText = null;

        [SerializeField]
        protected TextMeshProUGUI m_confirmButtonText = null;

        protected LocalisationService m_localisationService;
        protected AudioService m_audioService;

        private PopupService m_popupService;
        private InputService m_inputService;
        /// <summary>
        /// Cleared by DisableBackButton; back presses still reach OnBackButtonPressed but do
        /// nothing.
        /// </summary>
        private bool m_backButtonEnabled = true;
        /// <summary>
        /// Keeps a single InputService registration however many times PopupService shows this
        /// popup.
        /// </summary>
        private bool m_listeningToBackButton = false;
        protected bool m_dismissRequested = false;

        protected virtual void Awake()
        {
            m_localisationService = GlobalDirector.Service<LocalisationService>();
            m_audioService = GlobalDirector.Service<AudioService>();
            m_popupService = GlobalDirector.Service<PopupService>();
            m_inputService = GlobalDirector.Service<InputService>();
        }

        public void SetHeaderText(string text)
        {
            m_headerText.SafeText(text);
        }

        public virtual void SetBodyText(string text)
        {
            m_bodyText.SafeText(text);
        }

        /// <summary>
        /// Example: SetBodyText("{0} of {1}", 3, 5) shows 3 of 5. It goes through the virtual
        /// overload, so subclasses see the formatted text.
        /// </summary>
        public void SetBodyText(string format, params object[] args)
        {
            SetBodyText(string.Format(format, args));
        }

        public void SetConfirmButtonText(string text)
        {
            m_confirmButtonText.SafeText(text);
        }

        public void SetLocalisedHeaderText(string textID)
        {
            SetHeaderText(m_localisationService.GetText(textID));
        }

        public void SetLocalisedBodyText(string textID, params object[] args)
        {
            // The localised text is used as the format string for args.
            SetBodyText(m_localisationService.GetText(textID), args);
        }

        public void DisableBackButton()
        {
            m_backButtonEnabled = false;
        }

        public void RequestDismiss()
        {
            if (m_dismissRequested)
            {
                return;
            }

            // Set first so a second request during the dismissal returns at once.
            m_dismissRequested = true;
            // Listening stops before PopupService removes the popup, so back presses during the
            // dismissal do not reach it.
            StopListeningToBackButton();
            DisableInternal();
            m_popupService.Dismiss(this);
        }

        /// <summary>The confirm button's handler (the prefab's button is wired to it).</summary>
        public virtual void OnConfirmPressed()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            RequestDismiss();
        }

        /// <summary>The device's back button while this popup is on top (InputService), or the popup's own back button.</summary>
        public void OnBackButtonPressed()
        {
            if (m_backButtonEnabled && !m_dismissRequested)
            {
                OnBackPressed();
            }
        }

        protected virtual void InitialiseInternal()
        {
        }

        protected virtual void DisableInternal()
        {
        }

        protected virtual void OnDismissedInternal()
        {
        }

        /// <summary>
        /// The default back behaviour dismisses; PopupPrivacyNoticeView overrides it to do nothing.
        /// </summary>
        protected virtual void OnBackPressed()
        {
            RequestDismiss();
        }

        protected virtual IEnumerator Presenting()
        {
            yield break;
        }

        protected virtual IEnumerator Dismissing()
        {
            yield break;
        }

        // --- Called by PopupService ---

        internal void Initialise()
        {
            InitialiseInternal();
        }

        internal IEnumerator Present()
        {
            yield return Presenting();
            // Raised only after the Presenting coroutine ends.
            OnPopupPresented.SafeInvoke(this);
        }

        internal IEnumerator Dismiss()
        {
            yield return Dismissing();
        }

        internal void CompleteDismiss()
        {
            // Called by PopupService after the popup has left every list and its object has been
            // marked for destruction.
            OnDismissedInternal();
            OnPopupDismissed.SafeInvoke(this);
        }

        internal void ListenToBackButton()
        {
            // Refused after RequestDismiss, so a dismissing popup that is shown again as top does
            // not register.
            if (!m_listeningToBackButton && !m_dismissRequested)
            {
                m_listeningToBackButton = true;
                m_inputService.AddBackButtonListener(OnBackButtonPressed);
            }
        }

        internal void StopListeningToBackButton()
        {
            if (m_listeningToBackButton)
            {
                m_listeningToBackButton = false;
                m_inputService.RemoveBackButtonListener(OnBackButtonPressed);
            }
        }
    }
}
