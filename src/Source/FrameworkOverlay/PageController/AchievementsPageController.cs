/*
 * Drives the achievements page. It waits for the service's first refresh before initialising the
 * view, rebuilds the item list and AP balance on refresh, and converts AP at a retrieved rate
 * after a confirmation popup. Unlock events and finished conversions only set m_refreshRequest,
 * and the rebuild runs later in UpdateIdlingState. A currency listener registered only while
 * idling keeps the shown balance current.
 */
using System;
using System.Collections.Generic;

using CoreFramework;

namespace FrameworkOverlay
{
    public sealed class AchievementsPageController : PageController
    {
        private AchievementsPageView m_achievementsPageView;
        private AchievementService m_achievementService;
        private BankService m_bankService;
        private GlobalBankService m_globalBankService;

        /// <summary>
        /// Deferred rebuild flag. It is set from service and conversion callbacks and consumed in
        /// UpdateIdlingState, so the view is rebuilt on the page's own update.
        /// </summary>
        private bool m_refreshRequest;

        public AchievementsPageController(LocalDirector localDirector, PageView pageView) : base(localDirector, pageView)
        {
            m_achievementsPageView = pageView as AchievementsPageView;
            m_achievementsPageView.OnAchievementPressed += OnAchievementSelected;
            m_achievementsPageView.OnPointsConverted += OnAchievementPointsConverted;
            m_achievementService = GlobalDirector.Service<AchievementService>();
            // Subscribed for the controller's lifetime; OnAchievementsChanged only marks a
            // refresh.
            m_achievementService.OnAchievementsChanged += OnAchievementsChanged;
            m_bankService = GlobalDirector.Service<BankService>();
            m_globalBankService = GlobalDirector.Service<GlobalBankService>();
        }

        protected override void InitialiseInternal(Action callback)
        {
            // When the service has not yet finished a refresh, view initialisation waits for
            // OnAchievementsUpdated, which the connection-time refresh raises.
            if (m_achievementService.m_achievementsUpdated)
            {
                m_achievementsPageView.Initialise(callback);
            }
            else
            {
                m_achievementService.OnAchievementsUpdated += () =>
                {
                    m_achievementsPageView.Initialise(callback);
                };
            }
        }

        protected override void RefreshInternal(Action callback)
        {
            // Re-fetches from the server before redrawing. The page callback is handed to
            // RefreshCurrency, so it fires once the currency update runs.
            m_achievementService.RefreshAchievements(() =>
            {
                List<AchievementModel> achievements = m_achievementService.GetAchievements();
                m_achievementsPageView.RefreshAchievements(achievements);

                int balance = m_bankService.GetBalance("AP");
                m_achievementsPageView.RefreshCurrency(balance, callback);
            });
        }

        protected override void StartIdlingState()
        {
            base.StartIdlingState();

            // Listener lifetime matches the idling state; EndIdlingState removes the same handler.
            m_bankService.AddCurrencyListener("AP", OnAchievementPointsChanged);
        }

        protected override void UpdateIdlingState()
        {
            base.UpdateIdlingState();

            // Same rebuild as RefreshInternal but without a server fetch or callback, using the
            // service's current in-memory list.
            if (m_refreshRequest)
            {
                List<AchievementModel> achievements = m_achievementService.GetAchievements();
                m_achievementsPageView.RefreshAchievements(achievements);

                int balance = m_bankService.GetBalance("AP");
                m_achievementsPageView.RefreshCurrency(balance);

                m_refreshRequest = false;
            }
        }

        protected override void EndIdlingState()
        {
            base.EndIdlingState();

            m_bankService.RemoveCurrencyListener("AP", OnAchievementPointsChanged);
        }

        private void OnAchievementSelected(AchievementModel achievementModel)
        {
            m_overlayDirector.RequestPageChange(PageType.AchievementDetail, achievementModel);
        }

        /// <summary>
        /// Ignores amounts the player cannot afford. Otherwise it shows loading, which every branch
        /// below hides again: zero rate, declined, or after the conversion result.
        /// </summary>
        private void OnAchievementPointsConverted(int amount)
        {
            if (m_bankService.CanAfford("AP", amount))
            {
                m_overlayDirector.ShowLoading(this, true);
                m_globalBankService.RetrieveConversionRate("AP", (float conversionRate) =>
                {
                    // A rate of 0 means the lookup gave nothing usable, so the flow ends with no
                    // popup.
                    if (conversionRate != 0)
                    {
                        // Floors the result, so 150 AP at a rate of 0.1 becomes 15 and fractional
                        // remainders are dropped.
                        int amountConverted = UnityEngine.Mathf.FloorToInt(amount * conversionRate);

                        string confirmHeaderText = LocalisationExtension.LocaliseFramework("ConversionConfirmHeader");
                        string confirmBodyText = LocalisationExtension.LocaliseFramework("ConversionConfirmBodyFormat");
                        confirmBodyText = string.Format(confirmBodyText, amount, amountConverted);

                        PopupYesNoView popup = m_popupService.QueuePopup(PopupIdentifiers.k_popupQuestion, true) as PopupYesNoView;
                        popup.SetHeaderText(confirmHeaderText);
                        popup.SetBodyText(confirmBodyText);
                        popup.OnPopupDecided += (bool confirmed) =>
                        {
                            if (confirmed)
                            {
                                m_globalBankService.ConvertGlobalToLocalCurrency("AP", amount, amountConverted, (bool success) =>
                                {
                                    // Set whether or not the conversion succeeded, so the page
                                    // redraws the balance either way.
                                    m_refreshRequest = true;

                                    if (success)
                                    {
                                        string successHeaderText = LocalisationExtension.LocaliseFramework("ConversionSuccessHeader");
                                        string successBodyText = LocalisationExtension.LocaliseFramework("ConversionSuccessBodyFormat");
                                        successBodyText = string.Format(successBodyText, amount, amountConverted);

                                        PopupView successPopup = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo, true);
                                        successPopup.SetHeaderText(successHeaderText);
                                        successPopup.SetBodyText(successBodyText);
                                    }
                                    else
                                    {
                                        PopupView errorPopup = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo, true);
                                        errorPopup.SetHeaderText(LocalisationExtension.LocaliseFramework("ErrorHeader"));
                                        errorPopup.SetBodyText(LocalisationExtension.LocaliseFramework("ErrorBody"));
                                    }

                                    m_overlayDirector.HideLoading(this, true);
                                });
                            }
                            else
                            {
                                m_overlayDirector.HideLoading(this, true);
                            }
                        };
                    }
                    else
                    {
                        m_overlayDirector.HideLoading(this, true);
                    }
                });
            }
        }

        /// <summary>
        /// The balance event updates only the currency figures, not the item list.
        /// </summary>
        private void OnAchievementPointsChanged(string currencyID, BankService.Balance balance)
        {
            m_achievementsPageView.RefreshCurrency(balance.m_current);
        }

        private void OnAchievementsChanged(List<AchievementModel> achievements)
        {
            m_refreshRequest = true;
        }
    }
}
