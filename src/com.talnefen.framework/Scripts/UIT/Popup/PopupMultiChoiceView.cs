/*
 * Popup with a set of choice buttons. A press records the button's ID, plays a click and requests
 * dismissal, and once the popup is dismissed OnPopupDecided reports the recorded ID. The back
 * button counts as a press with an empty ID.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;


namespace FrameworkOverlay
{
    public sealed class PopupMultiChoiceView : PopupView
    {
        public event Action<string> OnPopupDecided;

        [UnityEngine.SerializeField]
        private List<PopupChoiceButton> m_buttons = null;

        /// <summary>
        /// Stays empty if the popup is dismissed without a press.
        /// </summary>
        private string m_choice = string.Empty;

        protected override void InitialiseInternal()
        {
            foreach (PopupChoiceButton button in m_buttons)
            {
                button.OnPressed += OnButtonPressed;
            }
        }

        protected override void DisableInternal()
        {
            // Disables each button so no further choice can be recorded.
            foreach (PopupChoiceButton button in m_buttons)
            {
                button.Disable();
            }
        }

        protected override void OnDismissedInternal()
        {
            OnPopupDecided.SafeInvoke(m_choice);
        }

        protected override void OnBackPressed()
        {
            OnButtonPressed(string.Empty);
        }

        public void SetButtonText(string id, string text)
        {
            // Every button with a matching ID is updated, and an unknown ID changes nothing.
            foreach (PopupChoiceButton button in m_buttons)
            {
                if (button.ID == id)
                {
                    button.SafeText(text);
                }
            }
        }

        public void SetLocalisedButtonText(string id, string textID)
        {
            SetButtonText(id, m_localisationService.GetText(textID));
        }

        public void OnButtonPressed(string buttonID)
        {
            m_choice = buttonID;
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            RequestDismiss();
        }
    }
}
