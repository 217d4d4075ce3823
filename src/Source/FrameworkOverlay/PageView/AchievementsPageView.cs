/*
 * Lays out the achievements page, with one instantiated item per model and a currency panel whose
 * visibility is animated. Item presses and panel conversions are forwarded as this view's own
 * events. UpdateCurrency decides whether the conversion panel shows, tweening the scroll area's
 * top anchor and the panel's alpha together. It hides the panel when conversion is off, the rate
 * lookup fails or the balance is zero. Initialise must run before RefreshCurrency, because it sets
 * up the panel's services and the conversion flag.
 */
using System;
using System.Collections.Generic;

using CoreFramework;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

namespace FrameworkOverlay
{
    public sealed class AchievementsPageView : PageView
    {
        /// <summary>
        /// anchorMax.y of the scroll area when the conversion panel is shown; k_anchorNoConversion
        /// is used when it is hidden.
        /// </summary>
        private const float k_anchorConversion = 0.675f;
        private const float k_anchorNoConversion = 0.825f;
        private const float k_tweenDuration = 1.0f;

        [SerializeField]
        private CurrencyConversionPanel m_currencyPanel = null;

        [SerializeField]
        private Transform m_achievementsHolder = null;

        [SerializeField]
        private RectTransform m_scrollableGroups = null;

        [SerializeField]
        private GameObject m_achievementItemPrefab = null;

        [SerializeField]
        private GameObject m_conversionPanel = null;

        [SerializeField]
        private CanvasGroup m_conversionPanelCanvasGroup = null;

        [SerializeField]
        private InfoButtonComponent m_infoButtonComponent = null;

        private List<AchievementItemView> m_achievementItems = new List<AchievementItemView>();
        private Tweener m_anchorTween;
        private Tweener m_alphaTween;
        private bool m_conversionEnabled = true;

        public event Action<AchievementModel> OnAchievementPressed;
        public event Action<int> OnPointsConverted;

        private void Awake()
        {
            m_currencyPanel.OnConverted += OnConverted;
        }

        private void OnDestroy()
        {
            m_anchorTween.Stop(false);
            m_alphaTween.Stop(false);
        }

        public void Initialise(Action callback)
        {
            m_currencyPanel.Initialise();

            // Read once here. RefreshCurrency relies on it to skip the rate lookup.
            m_conversionEnabled = GameSettings.Instance().APConversionEnabled;

            // A duration of 0 snaps the layout, and an amount of 0 starts with the conversion
            // panel hidden.
            UpdateCurrency(m_conversionEnabled, 0, 0.0f);

            if (!m_conversionEnabled)
            {
                // With conversion off, the info button shows only the no-conversion tutorial text.
                m_infoButtonComponent.m_infoBodies.Clear();
                m_infoButtonComponent.m_infoBodies.Add("FrameworkTutorialAPNoConversion");
            }

            GameDataLoader loader = GlobalDirector.Service<MetadataService>().GetLoader<GameData>() as GameDataLoader;
            // Completion waits for the game metadata, not just the panel setup.
            loader.OnDataLoaded.CallWhenTriggered(() =>
            {
                callback.SafeInvoke();
            });
        }

        public void RefreshCurrency(int currentAmount, Action callback = null)
        {
            if (m_conversionEnabled)
            {
                // A failed or zero rate lookup hides the conversion panel even when conversion is
                // enabled.
                m_currencyPanel.RefreshRate((bool success) =>
                {
                    UpdateCurrency(success, currentAmount, k_tweenDuration, callback);
                });
            }
            else
            {
                UpdateCurrency(m_conversionEnabled, currentAmount, k_tweenDuration, callback);
            }
        }

        public void RefreshAchievements(List<AchievementModel> achievements)
        {
            List<AchievementModel> achievementsUnlocked = achievements.FindAll((item) => { return item.m_unlocked; });
            m_currencyPanel.SetAchievementsAmount(achievementsUnlocked.Count, achievements.Count);

            // Handlers are removed before destroying so old items cannot raise
            // OnAchievementPressed. The list is then rebuilt in the order given.
            foreach (AchievementItemView achievementItem in m_achievementItems)
            {
                achievementItem.OnSelected -= OnAchievementPressed;
                Destroy(achievementItem.gameObject);
            }
            m_achievementItems.Clear();

            foreach (AchievementModel achievement in achievements)
            {
                AchievementItemView achievementItem = CreateAchievementItem(achievement);
                m_achievementItems.Add(achievementItem);
            }
        }

        private void OnConverted(int amount)
        {
            // Zero amounts are not forwarded to the controller.
            if (amount > 0)
            {
                OnPointsConverted.SafeInvoke(amount);
            }
        }

        private AchievementItemView CreateAchievementItem(AchievementModel achievement)
        {
            GameObject achievementObject = Instantiate(m_achievementItemPrefab, m_achievementsHolder);
            achievementObject.name = achievement.m_achievementData.m_id;

            AchievementItemView achievementItem = achievementObject.GetComponent<AchievementItemView>();
            achievementItem.Initialise(achievement);
            achievementItem.OnSelected += OnAchievementPressed;

            return achievementItem;
        }

        private void UpdateCurrency(bool showConversion, int currentAmount, float duration, Action callback = null)
        {
            m_currencyPanel.SetCurrencyAmount(currentAmount);

            if (m_conversionPanel != null)
            {
                // Activated before fading, so the alpha tween is visible whether fading in or out.
                // OnComplete then leaves it inactive when hidden.
                m_conversionPanel.SetActive(true);

                float value = k_anchorConversion;
                float alpha = 1.0f;
                if (!showConversion || currentAmount == 0)
                {
                    value = k_anchorNoConversion;
                    alpha = 0.0f;
                    showConversion = false;
                }

                Vector2 anchorMax = new Vector2(m_scrollableGroups.anchorMax.x, value);
                // The previous tweens are stopped first so that quick refreshes do not fight over
                // the anchor and alpha.
                m_anchorTween.Stop(false);
                m_anchorTween = m_scrollableGroups.DOAnchorMax(anchorMax, duration);

                m_alphaTween.Stop(false);
                m_alphaTween = DOTween.To(()=> m_conversionPanelCanvasGroup.alpha, (newAlpha) => m_conversionPanelCanvasGroup.alpha = newAlpha, alpha, duration).OnComplete(() => m_conversionPanel.SetActive(showConversion));
            }

            // Called immediately, not when the tweens finish.
            callback.SafeInvoke();
        }
    }
}
