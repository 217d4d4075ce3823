using CoreFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FrameworkOverlay
{
    /// <summary>
    /// The button to read the player's messages: shows how many wait, and can be pressed when any does
    /// </summary>
    public class MessageButtonComponent : MonoBehaviour
    {
        [SerializeField]
        private Button m_button = null;

        [SerializeField]
        private TextMeshProUGUI m_amountText = null;

        public void Initialise(int messageAmount)
        {
            m_amountText.SafeText(messageAmount.ToString());
            m_button.interactable = messageAmount > 0;
        }
    }
}
