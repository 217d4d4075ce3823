/*
 * Connecting popup that shows the app version, fills in the login service's player ID once
 * connected, and animates the body text by cycling from zero to three trailing dots every half
 * second. The undotted text is kept separately, so each tick redraws it from scratch.
 */
using CoreFramework;
using TMPro;
using UnityEngine;



namespace FrameworkOverlay
{
    public sealed class PopupConnecting : PopupView
    {
        [SerializeField]
        private TextMeshProUGUI m_versionNumber = null;

        [SerializeField]
        private TextMeshProUGUI m_playfabID = null;

        private const float k_dotInterval = 0.5f;

        private LoginService m_loginService;

        private float m_timer;
        private int m_dots;
        /// <summary>
        /// Indexed by m_dots; each string wraps the base text with that many dots.
        /// </summary>
        private readonly string[] k_dottedStrings = { "{0}", "{0}.", "{0}..", "{0}..." };

        private string m_bodyBaseText = string.Empty;

        public void Start()
        {
            m_loginService = GlobalDirector.Service<LoginService>();
            m_loginService.CallWhenConnected(() => { m_playfabID.text = m_loginService.m_playFabID; });

            m_versionNumber.text = Application.version;
        }

        public void Update()
        {
            if (m_bodyText != null)
            {
                // Picks up body text that was set without SetBodyText, on the first frame it is
                // non-empty.
                if (m_bodyBaseText == string.Empty && m_bodyText.text != string.Empty)
                {
                    m_bodyBaseText = m_bodyText.text;
                    UpdateBodyText();
                }

                m_timer += Time.deltaTime;

                if (m_timer >= k_dotInterval)
                {
                    // The timer resets to zero instead of subtracting the interval, so leftover
                    // frame time is dropped.
                    m_timer = 0.0f;
                    // Wraps after the last string: with four strings, m_dots 3 becomes (3 + 1) % 4
                    // = 0, so "Connecting..." returns to "Connecting".
                    m_dots = (m_dots + 1) % k_dottedStrings.Length;
                    UpdateBodyText();
                }
            }
        }

        public override void SetBodyText(string text)
        {
            // Only the undotted text is stored, so the dots are reapplied rather than appended
            // again on each tick.
            m_bodyBaseText = text;

            UpdateBodyText();
        }

        private void UpdateBodyText()
        {
            string displayText = string.Format(k_dottedStrings[m_dots], m_bodyBaseText);
            m_bodyText.SafeText(displayText);
        }
    }
}
