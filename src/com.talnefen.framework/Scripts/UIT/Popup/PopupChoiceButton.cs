/*
 * Wraps one Button and its label as a choice with a string ID, and a click raises OnPressed with
 * that ID. Awake fills a missing ID from the GameObject name and missing references from child
 * components, and then hooks the click.
 */
using System;
using CoreFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace FrameworkOverlay
{
    public sealed class PopupChoiceButton : MonoBehaviour
    {
        public event Action<string> OnPressed;

        [SerializeField]
        private Button m_button = null;

        [SerializeField]
        private TextMeshProUGUI m_text = null;

        [SerializeField]
        private string m_id = string.Empty;

        public string ID { get { return m_id; } }

        public void Awake()
        {
            // A GameObject named "Retry" with no ID set reports "Retry".
            if (m_id == string.Empty)
            {
                m_id = name;
            }

            if (m_button == null)
            {
                m_button = GetComponentInChildren<Button>();
            }

            if (m_text == null)
            {
                m_text = GetComponentInChildren<TextMeshProUGUI>();
            }

            // Without a Button no listener is added, so OnPressed never fires.
            if (m_button != null)
            {
                m_button.onClick.AddListener(OnSelected);
            }
        }

        public void Enable()
        {
            if (m_button != null)
            {
                m_button.interactable = true;
            }
        }

        public void Disable()
        {
            if (m_button != null)
            {
                m_button.interactable = false;
            }
        }

        /// <summary>
        /// Show and Hide toggle the Button's GameObject, which may be a child rather than this
        /// object.
        /// </summary>
        public void Show()
        {
            if (m_button != null)
            {
                m_button.gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            if (m_button != null)
            {
                m_button.gameObject.SetActive(false);
            }
        }

        public void SafeText(string text)
        {
            m_text.SafeText(text);
        }

        private void OnSelected()
        {
            OnPressed.SafeInvoke(m_id);
        }
    }
}
