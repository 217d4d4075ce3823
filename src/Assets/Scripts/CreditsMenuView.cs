/*
 * Drives the credits shop screen. A tap on a purchase button passes a product id to the IAP
 * service, and the purchase callback queues a result popup and refreshes the shown credit balance.
 * UpdateIAPText fills the three purchase buttons from the service's product list, and
 * UpdateBankText writes a given balance into the info label. Closing the screen hides this object,
 * then raises OnExitRequested so a listener can react.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using FrameworkOverlay;
using TMPro;
using UnityEngine;

namespace LinkPix
{
    public sealed class CreditsMenuView : MonoBehaviour
    {
        /// <summary>
        /// Raised after the view has already deactivated itself in OnExitTapped.
        /// </summary>
        public event Action OnExitRequested;

        [SerializeField] TextMeshProUGUI m_creditsInfoText;
        /// <summary>
        /// Purchase button labels in product-list order: entries 0, 1 and 2 pair with products 0, 1
        /// and 2 and the amounts 100, 500 and 2000.
        /// </summary>
        [SerializeField] public List<TextMeshProUGUI> m_creditPurchaseText;

        public void OnExitTapped()
        {	
            // Hiding comes before the event, so listeners already see the view as inactive.
            gameObject.SafeSetActive(false);
			OnExitRequested.SafeInvoke();
        }

        public void OnIAPPurchaseTapped(string productId)
        {
            // The callback runs once the service reports a status; every outcome, failures
            // included, shows a popup and re-reads the balance.
            GlobalDirector.Service<IAPService>().BuyProductID(productId, status =>
            {
                PopupView popup = GlobalDirector.Service<PopupService>().QueuePopup(PopupIdentifiers.k_popupGameQuestion, true);

                if (status == PurchaseStatus.Success)
                {
                    popup.SetLocalisedHeaderText("IAPSuccessHeader");
                    popup.SetLocalisedBodyText("IAPSuccessBody");
                }
                else if (status == PurchaseStatus.InvalidReceipt)
                {
                    popup.SetLocalisedHeaderText("IAPFailedHeader");
                    popup.SetLocalisedBodyText("IAPFailedBody");
                }
                else
                {
                    // Any status other than Success or InvalidReceipt gets the no-charge body,
                    // while InvalidReceipt gets the generic failure body.
                    popup.SetLocalisedHeaderText("IAPFailedHeader");
                    popup.SetLocalisedBodyText("IAPFailedNoCharge");
                }

                // The balance is read back from the bank under the "credits" key rather than
                // computed here, so the label shows whatever the bank now holds.
                UpdateBankText(GlobalDirector.Service<BankService>().GetBalance("credits"));
            });
        }

        public void UpdateIAPText()
        {
            LocalisationService localisationService = GlobalDirector.Service<LocalisationService>();
            List<IAPProductData> products = GlobalDirector.Service<IAPService>().GetProducts();

            // With a null or empty list the labels keep their current text.
            if (products != null && products.Count > 0)
            {
                // The same localised template is filled with the credit amount and the product's
                // localised price string.
                m_creditPurchaseText[0].text = string.Format(localisationService.GetGameText("BuyCreditsButton"), "100", products[0].m_localisedPriceString);
                m_creditPurchaseText[1].text = string.Format(localisationService.GetGameText("BuyCreditsButton"), "500", products[1].m_localisedPriceString);
                m_creditPurchaseText[2].text = string.Format(localisationService.GetGameText("BuyCreditsButton"), "2000", products[2].m_localisedPriceString);
            }
        }

        public void UpdateBankText(int currencyBalance)
        {
            LocalisationService localisationService = GlobalDirector.Service<LocalisationService>();
            m_creditsInfoText.text = string.Format(localisationService.GetGameText("NumCreditsDisplay"), currencyBalance);
        }
    }
}
