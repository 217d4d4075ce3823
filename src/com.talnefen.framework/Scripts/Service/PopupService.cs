/*
 * Loads popup prefabs under a root object kept across scenes. Each popup is created inactive and
 * its view is returned, so the caller can fill it before it appears. Displayed popups form a stack
 * in which only the top is active and listening to the back button, and displaying a new one hides
 * the current top. A dismissal removes the popup from every list and destroys it, then shows the
 * next queued popup or brings back the new top. Toasts keep their own list; its first entry is the
 * one shown, and finishing it starts the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrameworkOverlay;
using UnityEngine;

namespace CoreFramework
{
    /// <summary>
    /// Shows the popups, one at a time: a popup is a prefab under Resources/Popups/ named by its PopupIdentifiers id.
    /// A popup queued with priority is shown at once, above the others; any other popup waits, in order, while another
    /// such popup is displayed. Only the top popup is active; the ones under it come back when it is dismissed.
    /// Toasts are shown one at a time, in order, beside the popups.
    /// </summary>
    public sealed class PopupService : Service
    {
        /// <summary>
        /// PopupInfo resolves to the Resources path Popups/PopupInfo.
        /// </summary>
        private const string k_popupPathFormat = "Popups/{0}";
        private const string k_popupRootName = "Popups";

        // The view each popup prefab carries
        private static readonly Dictionary<string, Func<GameObject, PopupView>> s_popupViews = new Dictionary<string, Func<GameObject, PopupView>>
        {
            { PopupIdentifiers.k_popupInfo, popup => popup.GetComponent<PopupView>() },
            { PopupIdentifiers.k_popupQuestion, popup => popup.GetComponent<PopupYesNoView>() },
            { PopupIdentifiers.k_popupGameQuestion, popup => popup.GetComponent<PopupYesNoView>() },
            { PopupIdentifiers.k_popupAccountClash, popup => popup.GetComponent<PopupAccountClashView>() },
            { PopupIdentifiers.k_popupPrivacyNotice, popup => popup.GetComponent<PopupPrivacyNoticeView>() },
            { PopupIdentifiers.k_popupGameConnecting, popup => popup.GetComponent<PopupConnecting>() },
            { PopupIdentifiers.k_popupMultiChoice, popup => popup.GetComponent<PopupMultiChoiceView>() },
            { PopupIdentifiers.k_popupMultiPanel, popup => popup.GetComponent<PopupMultiPanel>() },
            { PopupIdentifiers.k_toastAchievement, popup => popup.GetComponent<ToastAchievement>() },
        };

        /// <summary>
        /// Parent of every popup and toast; DontDestroyOnLoad keeps open popups alive through scene
        /// changes.
        /// </summary>
        private Transform m_popupRoot;

        private readonly List<PopupView> m_displayedPopups = new List<PopupView>();    // bottom to top
        /// <summary>
        /// Waiting non-priority popups, first in, first out.
        /// </summary>
        private readonly List<PopupView> m_queuedPopups = new List<PopupView>();
        /// <summary>
        /// Membership here decides, in HasQueuedPopupDisplayed, that a displayed popup does not
        /// make the queue wait.
        /// </summary>
        private readonly HashSet<PopupView> m_priorityPopups = new HashSet<PopupView>();
        private readonly List<PopupView> m_toasts = new List<PopupView>();

        public override void OnCompleteInitialisation()
        {
            GameObject popupRoot = new GameObject(k_popupRootName);
            UnityEngine.Object.DontDestroyOnLoad(popupRoot);
            m_popupRoot = popupRoot.transform;
        }

        public PopupView QueuePopup(string popupID, bool priority = false)
        {
            PopupView popup = CreatePopup(popupID);

            if (priority)
            {
                m_priorityPopups.Add(popup);
            }

            // Example: with a normal popup A on screen, a normal popup B goes to the queue, while
            // a priority popup C is shown over A at once and A is hidden.
            if (priority || !HasQueuedPopupDisplayed())
            {
                Display(popup);
            }
            else
            {
                m_queuedPopups.Add(popup);
            }

            return popup;
        }

        public PopupView QueueToastPopup(string popupID)
        {
            PopupView toast = CreatePopup(popupID);

            m_toasts.Add(toast);
            // Only the first toast in the list is on screen; later ones start when it is
            // dismissed.
            if (m_toasts.Count == 1)
            {
                ShowToast(toast);
            }

            return toast;
        }

        public bool HasPopupDisplayed()
        {
            return m_displayedPopups.Count > 0;
        }

        internal void Dismiss(PopupView popup)
        {
            GlobalDirector.ExecuteCoroutine(Dismissing(popup));
        }

        private PopupView CreatePopup(string popupID)
        {
            GameObject prefab = Resources.Load<GameObject>(string.Format(k_popupPathFormat, popupID));
            GameObject popupObject = UnityEngine.Object.Instantiate(prefab, m_popupRoot);

            Func<GameObject, PopupView> getView;
            // The view's Initialise runs while the new object is still active, before it is
            // hidden.
            PopupView popup = s_popupViews.TryGetValue(popupID, out getView) ? getView(popupObject) : popupObject.GetComponent<PopupView>();
            popup.Initialise();

            // Stays inactive until Display or ShowToast turns it on.
            popupObject.SetActive(false);
            return popup;
        }

        // A popup that waited its turn (not priority) is displayed: later ones wait for it
        private bool HasQueuedPopupDisplayed()
        {
            foreach (PopupView popup in m_displayedPopups)
            {
                if (!m_priorityPopups.Contains(popup))
                {
                    return true;
                }
            }
            return false;
        }

        private void Display(PopupView popup)
        {
            // Only the top popup stays active and listening to the back button.
            if (m_displayedPopups.Count > 0)
            {
                Hide(m_displayedPopups[m_displayedPopups.Count - 1]);
            }

            m_displayedPopups.Add(popup);
            Show(popup);
            GlobalDirector.ExecuteCoroutine(popup.Present());
        }

        private void ShowToast(PopupView toast)
        {
            toast.gameObject.SetActive(true);
            toast.transform.SetAsLastSibling();
            GlobalDirector.ExecuteCoroutine(toast.Present());
        }

        private void Show(PopupView popup)
        {
            popup.gameObject.SetActive(true);
            popup.transform.SetAsLastSibling();
            popup.ListenToBackButton();
        }

        private void Hide(PopupView popup)
        {
            popup.StopListeningToBackButton();
            popup.gameObject.SetActive(false);
        }

        private IEnumerator Dismissing(PopupView popup)
        {
            // Waits for the popup's own Dismissing coroutine before the lists change, so the popup
            // stays in place meanwhile.
            yield return popup.Dismiss();

            // The index is read before removal: 0 means the toast on screen has left and the next
            // one can start.
            int toastIndex = m_toasts.IndexOf(popup);
            m_toasts.Remove(popup);
            m_displayedPopups.Remove(popup);
            m_queuedPopups.Remove(popup);
            m_priorityPopups.Remove(popup);

            // Unity destroys the object at the end of the frame, so CompleteDismiss can still call
            // into the view.
            UnityEngine.Object.Destroy(popup.gameObject);
            popup.CompleteDismiss();

            // A non-toast dismissal moves the stack on, while dismissing a toast other than the
            // first leaves the toast on screen alone.
            if (toastIndex < 0)
            {
                ShowNext();
            }
            else if (toastIndex == 0 && m_toasts.Count > 0)
            {
                ShowToast(m_toasts[0]);
            }
        }

        private void ShowNext()
        {
            // Continuing the example: when C goes, B still waits because A is displayed, so A is
            // shown again; when A goes, B is displayed.
            if (m_queuedPopups.Count > 0 && !HasQueuedPopupDisplayed())
            {
                PopupView next = m_queuedPopups[0];
                m_queuedPopups.RemoveAt(0);
                Display(next);
            }
            else if (m_displayedPopups.Count > 0)
            {
                // Brings back the new top. ListenToBackButton ignores a popup already listening,
                // so a top that was never hidden is not registered twice.
                Show(m_displayedPopups[m_displayedPopups.Count - 1]);
            }
        }
    }
}
