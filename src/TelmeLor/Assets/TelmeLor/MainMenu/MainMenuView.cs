/*
 * Unity component for the main menu screen. It holds serialized references to menus, labels and ad
 * widgets, turns button presses into C# events for the controller, and plays named animator states
 * for the intro, idle, theme panel and outro. Menu navigation works by switching GameObjects on
 * and off, with each Show/Previous/Close method setting a fixed mix of panels and exit or back
 * buttons. Theme buttons are parented under a holder, and their selection is raised again as
 * OnThemeSelected. A private flag tracks which audio label is visible.
 */
using System;
using CoreFramework;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using FrameworkOverlay;
using TMPro;
using System.Collections.Generic;

namespace TelmeLor
{
	public sealed class MainMenuView : MonoBehaviour
	{
        #region serialized fields

		[SerializeField]
		private Animator m_mainMenuAnimator = null;

        [SerializeField]
        private GameObject m_debugHolder = null;
        
        /// <summary>
        /// Public serialized fields are read and written directly by MainMenuController, for
        /// example label text and the theme background sprite.
        /// </summary>
        [SerializeField]
        public Image m_themeBackgroundImage = null;

        [SerializeField]
        public RectTransform m_themeButtonHolder = null;

        [SerializeField]
        private GameObject m_rootOptionsMenu = null;
        [SerializeField]
        private GameObject m_exitOptionsButton = null;
        [SerializeField]
        private GameObject m_prevOptionsButton = null;
        [SerializeField]
        private GameObject m_optionsMenu = null;
        [SerializeField]
        private GameObject m_creditsMenu = null;
        [SerializeField]
        private GameObject m_powerupMenu = null;
        [SerializeField]
        private GameObject m_settingsMenu = null;
        [SerializeField]
        private GameObject m_audioOnText = null;
        [SerializeField]
        private GameObject m_audioOffText = null;
        [SerializeField]
        public TextMeshProUGUI m_settingsBalanceText = null;
        [SerializeField]
        public TextMeshProUGUI m_creditAmountText = null;
        [SerializeField]
        public TextMeshProUGUI m_hintAmountText = null;
        /// <summary>
        /// RefreshIAPText writes indices 0..2 of this list and the controller writes indices 0 and
        /// 1 of m_hintPurchaseText, so each list needs at least that many entries.
        /// </summary>
        [SerializeField]
        public List<TextMeshProUGUI> m_creditPurchaseText = null;
        [SerializeField]
        public List<TextMeshProUGUI> m_hintPurchaseText = null;
        [SerializeField]
        public WatchForRewardView m_rewardedAd = null;
        [SerializeField]
        public WatchForRewardView m_hintRewardedAd = null;
        [SerializeField]
        public GameObject m_adPurchaseInfo = null;

        /// <summary>
        /// Shown or hidden together by SetSaleObjectsVisible.
        /// </summary>
        [SerializeField]
        public GameObject[] m_saleObjects = null;

        #endregion

        /// <summary>
        /// Animator state names passed to PlayAnimation.
        /// </summary>
        private const string k_animationIntro = "Intro";
        private const string k_animationIdle = "Idle";
        /// <summary>
        /// Matches which audio label is visible. It starts true to agree with Initialise, and
        /// SwitchAudio flips it.
        /// </summary>
        private bool m_audioOn = true;

        public event Action<ThemeButtonView> OnThemeSelected = null;
        public event Action OnOverlayRequested = null;
        public event Action OnOptionsRequested = null;
        public event Action OnStoreRequested = null;
        public event Action OnExitOptionsRequested = null;
        public event Action OnPrevOptionsRequested = null;
        public event Action OnCreditsRequested = null;
        public event Action OnPowerupRequested = null;
        public event Action OnSettingsRequested = null;
        public event Action<int> OnHintPurchaseRequested = null;
        public event Action<string> OnIAPPurchaseRequested = null;
        public event Action OnAudioChangeRequested = null;
        public event Action OnSupportRequested = null;
        public event Action OnLegalRequested = null;

        /// <summary>
        /// The debug panel starts hidden and only OnDebugPressed toggles it.
        /// </summary>
        private void Awake()
        {
            m_debugHolder.SafeSetActive(false);
        }

        public void Initialise()
        {
            m_audioOnText.gameObject.SafeSetActive(true);
            m_audioOffText.gameObject.SafeSetActive(false);
        }

		#region input handling
        /// <summary>
        /// Each On...Pressed method just raises its event through SafeInvoke, and the controller
        /// decides what happens. OnHintPurchasePressed forwards the pack index and
        /// OnIAPPurchasePressed the product id.
        /// </summary>
        public void OnOverlayPressed()
        {
            OnOverlayRequested.SafeInvoke();
        }

        public void OnOptionsPressed()
        {
            OnOptionsRequested.SafeInvoke();
        }

        public void OnStorePressed()
        {
            OnStoreRequested.SafeInvoke();
        }

        public void OnCreditsPressed()
        {
            OnCreditsRequested.SafeInvoke();
        }

        public void OnPowerupPressed()
        {
            OnPowerupRequested.SafeInvoke();
        }

        public void OnSettingsPressed()
        {
            OnSettingsRequested.SafeInvoke();
        }

        /// <summary>
        /// Handled inside the view alone; no event is raised.
        /// </summary>
        public void OnDebugPressed()
        {
            m_debugHolder.SafeToggleActive();
        }

        public void OnExitOptionsPressed()
        {
            OnExitOptionsRequested.SafeInvoke();
        }

        public void OnPrevOptionsPressed()
        {
            OnPrevOptionsRequested.SafeInvoke();
        }

        public void OnHintPurchasePressed(int hintButtonIndex)
        {
            OnHintPurchaseRequested.SafeInvoke(hintButtonIndex);
        }

        public void OnIAPPurchasePressed(string productId)
        {
            OnIAPPurchaseRequested.SafeInvoke(productId);
        }

        public void OnAudioChangePressed()
        {
            OnAudioChangeRequested.SafeInvoke();
        }

        public void OnSupportPressed()
        {
            OnSupportRequested.SafeInvoke();
        }

        public void OnLegalPressed()
        {
            OnLegalRequested.SafeInvoke();
        }
        #endregion

        #region outro and intro
		/// <summary>
		/// The callback is handed to PlayAnimation with the state name; on the first visit the
		/// controller starts its state machine from it.
		/// </summary>
		public void PlayIntro(Action callback)
		{
            m_mainMenuAnimator.PlayAnimation(k_animationIntro, callback);
        }

        public void PlayIdle()
        {
            m_mainMenuAnimator.PlayAnimation(k_animationIdle, null);
        }

        public void PlayThemePanelIntro()
        {
            m_mainMenuAnimator.PlayAnimation("ThemePanelIntro", null);
        }

		/// <summary>
		/// The controller passes a callback that loads the selected theme.
		/// </summary>
		public void PlayOutro(Action callback = null)
		{
            m_mainMenuAnimator.PlayAnimation("Outro", callback);
        }
        #endregion
        
        #region public methods

        /// <summary>
        /// Opens the options overlay at its top level, with the exit button showing.
        /// </summary>
        public void ShowRootOptions()
        {
            m_rootOptionsMenu.gameObject.SafeSetActive(true);
            m_optionsMenu.gameObject.SafeSetActive(true);
            m_exitOptionsButton.gameObject.SafeSetActive(true);
        }

        /// <summary>
        /// Hides the root, options, settings and credits panels and the exit button.
        /// </summary>
        public void CloseMenu()
        {
            m_rootOptionsMenu.gameObject.SafeSetActive(false);
            m_optionsMenu.gameObject.SafeSetActive(false);
            m_settingsMenu.gameObject.SafeSetActive(false);
            m_creditsMenu.gameObject.SafeSetActive(false);
            m_exitOptionsButton.gameObject.SafeSetActive(false);
        }
        /// <summary>
        /// Goes from a sub-menu back to the options list: the back button hides and the exit button
        /// shows.
        /// </summary>
        public void PreviousMenu()
        {
            m_exitOptionsButton.gameObject.SafeSetActive(true);
            m_prevOptionsButton.gameObject.SafeSetActive(false);
            m_powerupMenu.gameObject.SafeSetActive(false);
            m_creditsMenu.gameObject.SafeSetActive(false);
            m_settingsMenu.gameObject.SafeSetActive(false);
            m_optionsMenu.gameObject.SafeSetActive(true);
        }

        /// <summary>
        /// Credit pack text is rebuilt from IAP product data each time this menu opens.
        /// </summary>
        public void ShowCreditsMenu()
        {
            m_prevOptionsButton.gameObject.SafeSetActive(true);
            m_exitOptionsButton.gameObject.SafeSetActive(false);
            RefreshIAPText();

            m_optionsMenu.gameObject.SafeSetActive(false);
            m_creditsMenu.gameObject.SafeSetActive(true);
            m_powerupMenu.gameObject.SafeSetActive(false);
        }

        /// <summary>
        /// Fills the three credit pack labels from the first three IAP products, each with the
        /// credits that product rewards and its localised price. With a null or empty product list,
        /// the labels are left as they are.
        /// </summary>
        public void RefreshIAPText()
        {
            var localisationService = GlobalDirector.Service<LocalisationService>();
            List<IAPProductData> products = GlobalDirector.Service<IAPService>().GetProducts();

            if (products != null && products.Count > 0)
            {
                m_creditPurchaseText[0].text = string.Format(localisationService.GetGameText("BuyCreditsButton"), products[0].m_rewards.GetCurrencyAmount("credits"), products[0].m_localisedPriceString);
                m_creditPurchaseText[1].text = string.Format(localisationService.GetGameText("BuyCreditsButton"), products[1].m_rewards.GetCurrencyAmount("credits"), products[1].m_localisedPriceString);
                m_creditPurchaseText[2].text = string.Format(localisationService.GetGameText("BuyCreditsButton"), products[2].m_rewards.GetCurrencyAmount("credits"), products[2].m_localisedPriceString);
            }
        }

        public void ShowPowerupMenu()
        {
            m_prevOptionsButton.gameObject.SafeSetActive(true);
            m_exitOptionsButton.gameObject.SafeSetActive(false);
            m_optionsMenu.gameObject.SafeSetActive(false);
            m_powerupMenu.gameObject.SafeSetActive(true);
        }

        /// <summary>
        /// Turns the root menu on as well and shows the exit button rather than the back button.
        /// </summary>
        public void ShowSettingsMenu()
        {
            m_rootOptionsMenu.gameObject.SafeSetActive(true);
            m_prevOptionsButton.gameObject.SafeSetActive(false);
            m_exitOptionsButton.gameObject.SafeSetActive(true);
            m_optionsMenu.gameObject.SafeSetActive(false);
            m_settingsMenu.gameObject.SafeSetActive(true);
        }

        /// <summary>
        /// Flips the flag and shows exactly one of the on/off labels.
        /// </summary>
        public void SwitchAudio()
        {
            m_audioOn = !m_audioOn;
            m_audioOnText.gameObject.SafeSetActive(m_audioOn);
            m_audioOffText.gameObject.SafeSetActive(!m_audioOn);
        }

        /// <summary>
        /// worldPositionStays false keeps the prefab's local layout values under the holder. A tap
        /// then goes through OnThemeButtonTapped to OnThemeSelected.
        /// </summary>
        public void AddThemeButton(ThemeButtonView buttonView)
        {
            buttonView.transform.SetParent(m_themeButtonHolder, false);
            buttonView.OnSelected += OnThemeButtonTapped;
        }

        public void SetSaleObjectsVisible(bool visible)
        {
            foreach (var saleObj in m_saleObjects)
            {
                saleObj.SafeSetActive(visible);
            }
        }

        /// <summary>
        /// Raises a button's selection again for the controller.
        /// </summary>
        public void OnThemeButtonTapped(ThemeButtonView btnView)
        {
            OnThemeSelected.SafeInvoke(btnView);

        }
        #endregion
    }
}
