/*
 * Yes/no popup that shows the current account and the clashing account side by side, each as a
 * display name header and an account info body filled by Initialise.
 */
using CoreFramework;
using TMPro;
using UnityEngine;



namespace FrameworkOverlay
{
    public sealed class PopupAccountClashView : PopupYesNoView
    {
        [SerializeField]
        private TextMeshProUGUI m_currentAccountHeader = null;

        [SerializeField]
        private TextMeshProUGUI m_currentAccountBody = null;

        [SerializeField]
        private TextMeshProUGUI m_otherAccountHeader = null;

        [SerializeField]
        private TextMeshProUGUI m_otherAccountBody = null;

        public void Initialise(AccountClashData currentAccount, AccountClashData otherAccount)
        {
            m_currentAccountHeader.text = currentAccount.m_displayName;
            m_currentAccountBody.text = currentAccount.m_accountInfo;

            m_otherAccountHeader.text = otherAccount.m_displayName;
            m_otherAccountBody.text = otherAccount.m_accountInfo;
        }

        /// <summary>
        /// The back button does nothing on this popup, so only its yes/no buttons can answer it.
        /// </summary>
        protected override void OnBackPressed()
        {
        }
    }
}
