using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CoreFramework;

namespace FrameworkOverlay
{
    /// <summary>
    /// The button to read the player's messages: shows how many wait, and can be pressed when any does
    /// </summary>
    public class MessageButtonComponent : MonoBehaviour
    {
        [SerializeField]    Button              m_button            = null;
        [SerializeField]    TextMeshProUGUI     m_amountText        = null;

        public void Initialise(int messageAmount) {
            m_amountText.SafeText(messageAmount.ToString());
            m_button.interactable = messageAmount > 0;
        }
    }
}
