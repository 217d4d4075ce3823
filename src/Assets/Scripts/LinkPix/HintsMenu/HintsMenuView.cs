/*
 * Raises exit and hint-purchase events when its buttons are tapped, and UpdateText fills the
 * localized hint and credit balances and the two purchase-button labels.
 */
using CoreFramework;
using TelmeLor;
using TMPro;
using UnityEngine;

namespace LinkPix
{
    public sealed class HintsMenuView : MonoBehaviour {

        [SerializeField]
        private TextMeshProUGUI m_hintsInfoText;

        [SerializeField]
        private TextMeshProUGUI[] m_hintPurchaseText;

        public event System.Action OnExitRequested;
        public event System.Action<int> OnHintPurchaseRequested;

        public void OnExitTapped()
        {
            OnExitRequested.SafeInvoke();
        }

        public void OnHintTapped(int hintButtonIndex)
        {
            OnHintPurchaseRequested.SafeInvoke(hintButtonIndex);
        }

        public void UpdateText()
        {
            var localisationService = GlobalDirector.Service<FrameworkOverlay.LocalisationService>();
            var bankService = GlobalDirector.Service<BankService>();
            m_hintsInfoText.text = string.Format(localisationService.GetGameText("NumHintsDisplay"), bankService.GetBalance(PowerupType.Hint.ToString()), bankService.GetBalance("credits"));

            // Both buttons use the same localized format with their own two fixed figures, so
            // m_hintPurchaseText needs at least two entries.
            m_hintPurchaseText[0].text = string.Format(localisationService.GetGameText("BuyHintsButton"), "10", "15");
            m_hintPurchaseText[1].text = string.Format(localisationService.GetGameText("BuyHintsButton"), "100", "100");
        }
    }
}
