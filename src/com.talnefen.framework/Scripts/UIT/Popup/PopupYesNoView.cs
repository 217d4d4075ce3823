/*
 * Popup that asks yes or no: confirm, cancel and the back action each record the answer in
 * m_confirmed and then go through the base class to dismiss. OnDismissedInternal then reports the
 * answer, giving it to OnPopupDecided and raising OnPopupConfirmed only on yes. The answer is only
 * written while m_dismissRequested is false, so a press made after a dismissal was requested keeps
 * the first answer.
 */
using System;
using FrameworkOverlay;
using TMPro;
using UnityEngine;

namespace CoreFramework
{
    public class PopupYesNoView : PopupView
    {
        public event Action<bool> OnPopupDecided;
        public event Action OnPopupConfirmed;

        [SerializeField]
        protected TextMeshProUGUI m_cancelButtonText = null;

        /// <summary>
        /// False until a yes, so any other dismissal reports no.
        /// </summary>
        private bool m_confirmed = false;

        public void SetCancelButtonText(string text)
        {
            m_cancelButtonText.SafeText(text);
        }

        /// <summary>The confirm button's handler: decides yes, then dismisses.</summary>
        public override void OnConfirmPressed()
        {
            if (!m_dismissRequested)
            {
                m_confirmed = true;
            }
            base.OnConfirmPressed();
        }

        /// <summary>The cancel button's handler: decides no, then dismisses.</summary>
        public void OnCancelPressed()
        {
            if (!m_dismissRequested)
            {
                m_confirmed = false;
            }
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            RequestDismiss();
        }

        protected override void OnBackPressed()
        {
            OnCancelPressed();
        }

        protected override void OnDismissedInternal()
        {
            OnPopupDecided.SafeInvoke(m_confirmed);
            if (m_confirmed)
            {
                OnPopupConfirmed.SafeInvoke();
            }
        }
    }
}
