/*
 * Slider-driven panel for choosing how many AP to convert. RefreshRate stores the rate,
 * SetCurrencyAmount sets the slider range to the balance, and OnSliderValueChanged clamps, rounds
 * and snaps the chosen amount and rewrites the texts. OnConvertPressed raises OnConverted with
 * that amount. Initialise must be called first, because the other methods use the services it
 * fetches.
 */
using System;

using CoreFramework;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace FrameworkOverlay
{
    public sealed class CurrencyConversionPanel : MonoBehaviour
    {
        private const string k_keyConversion = "Conversion";

        [SerializeField]
        private Slider m_slider = null;

        [SerializeField]
        private Button m_convertButton = null;

        [SerializeField]
        private TextMeshProUGUI m_convertText = null;

        [SerializeField]
        private TextMeshProUGUI m_totalText = null;

        [SerializeField]
        private TextMeshProUGUI m_currentText = null;

        private BankService m_bankService;
        private GlobalBankService m_globalBank;
        private LocalisationService m_localisationService;

        /// <summary>
        /// Zero until RefreshRate succeeds. While it is zero, every converted value is 0 and
        /// OnConvertPressed raises nothing.
        /// </summary>
        private float m_conversionRate;
        private int m_currentAmount;
        /// <summary>
        /// Kept across balance changes so that SetCurrencyAmount can re-clamp the previous choice
        /// into the new range.
        /// </summary>
        private int m_amountToConvert;

        public event Action<int> OnConverted;

        public void Initialise()
        {
            m_bankService = GlobalDirector.Service<BankService>();
            m_globalBank = GlobalDirector.Service<GlobalBankService>();
            m_localisationService = GlobalDirector.Service<LocalisationService>();
        }

        public void RefreshRate(Action<bool> callback)
        {
            m_globalBank.RetrieveConversionRate("AP", (float conversionRate) =>
            {
                m_conversionRate = conversionRate;

                // A rate of 0 is reported as failure to the caller.
                callback.SafeInvoke(conversionRate != 0);
            });
        }

        public void SetCurrencyAmount(int currentAmount)
        {
            m_slider.minValue = 0;
            // The slider range follows the balance; the current choice is then re-validated
            // against it.
            m_slider.maxValue = m_currentAmount = currentAmount;

            string currentFormat = m_localisationService.GetFrameworkText("InBankTextFormat");
            m_currentText.SafeText(string.Format(currentFormat, currentAmount));

            OnSliderValueChanged(m_amountToConvert);
        }

        public void SetAchievementsAmount(int achievementsUnlocked, int achievementsAmount)
        {
            string totalFormat = m_localisationService.GetFrameworkText("TrophiesUnlockedTextFormat");
            m_totalText.SafeText(string.Format(totalFormat, achievementsUnlocked, achievementsAmount));
        }

        public void OnSliderValueChanged(float amount)
        {
            // Clamps to the slider range and rounds to whole points before conversion.
            m_amountToConvert = Mathf.RoundToInt(Mathf.Clamp(amount, m_slider.minValue, m_slider.maxValue));
            int convertedValue = Mathf.FloorToInt(m_amountToConvert * m_conversionRate);

            // For rates below 1, the amount is snapped down to what the whole converted result
            // costs. At a rate of 0.25, choosing 10 gives floor(2.5) = 2, and the amount becomes
            // 8.
            if (m_conversionRate > 0 && m_conversionRate < 1)
            {
                m_amountToConvert = Mathf.FloorToInt(convertedValue / m_conversionRate);
            }

            if (m_convertButton != null)
            {
                m_convertButton.interactable = m_amountToConvert > 0;
            }

            if (m_currentAmount > 0)
            {
                // Moves the slider to the snapped amount. With a zero balance it is left alone to
                // avoid dividing by zero.
                m_slider.normalizedValue = m_amountToConvert / (float)m_currentAmount;
            }

            // The conversion text also shows the player's current "credits" balance.
            int balance = m_bankService.GetBalance("credits");

            string conversionFormat = m_localisationService.GetFrameworkText("ConvertTextFormat");
            m_convertText.SafeText(string.Format(conversionFormat, m_amountToConvert, convertedValue, balance));
        }

        public void OnConvertPressed()
        {
            GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);
            // The event carries the AP amount, not the converted value, and fires only when at
            // least one unit results.
            int convertedValue = Mathf.FloorToInt(m_amountToConvert * m_conversionRate);
            if (convertedValue > 0)
            {
                OnConverted.SafeInvoke(m_amountToConvert);
            }
        }
    }
}
