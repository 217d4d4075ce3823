/*
 * Builds and manages the language picker. CreateLanguages creates one item per supported language
 * from the prefab, takes each flag from the atlas, and passes each item's selection on as
 * OnLanguageChangeRequested. The flags panel is shown or toggled separately, and SetLanguage shows
 * the current language's flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using CoreFramework;

namespace FrameworkOverlay
{
    public sealed class LanguagePanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_languagesPanel = null;

        [SerializeField]
        private Transform m_languagesHolder = null;

        [SerializeField]
        private GameObject m_languageItemPrefab = null;

        [SerializeField]
        private SpriteAtlas m_languagesAtlas = null;

        [SerializeField]
        private Image m_languageImage = null;

        /// <summary>
        /// The flags are created in the holder in this list's order.
        /// </summary>
        private readonly List<SystemLanguage> k_flagOrder = new List<SystemLanguage>
        {
            SystemLanguage.English,
            SystemLanguage.French,
            SystemLanguage.Italian,
            SystemLanguage.German,
            SystemLanguage.Spanish,
            SystemLanguage.Portuguese,
            SystemLanguage.Polish,
            SystemLanguage.Russian
        };

        public event Action<SystemLanguage> OnLanguageChangeRequested;

        /// <summary>
        /// Nothing removes earlier items, so each call adds another full set.
        /// </summary>
        public void CreateLanguages()
        {
            foreach (SystemLanguage language in k_flagOrder)
            {
                // Sprites are looked up by the enum name, so SystemLanguage.Polish uses the sprite
                // named "Polish". A language missing from the atlas gets no item, only a warning.
                Sprite flagSprite = m_languagesAtlas.GetSprite(language.ToString());
                if(flagSprite != null)
                {
                    GameObject languageItemGameObject = Instantiate(m_languageItemPrefab, m_languagesHolder);
                    languageItemGameObject.name = flagSprite.name;
                    LanguageItem languageItem = languageItemGameObject.GetComponent<LanguageItem>();
                    languageItem.Initialise(flagSprite, language);
                    languageItem.OnLanguageSelected += OnLanguageSelected;
                }
                else
                {
                    Debug.LogWarningFormat("Could not find {0} flag", language);
                }
            }
        }

        public void SetLanguagesPanelVisible(bool visible)
        {
            m_languagesPanel.SetActive(visible);
        }

        public void OnLanguagePressed()
        {
            SetLanguagesPanelVisible(!m_languagesPanel.activeSelf);
        }

        public void SetLanguage(SystemLanguage language)
        {
            // The atlas returns null for a missing name, which leaves the image without a sprite.
            m_languageImage.sprite = m_languagesAtlas.GetSprite(language.ToString());
        }

        private void OnLanguageSelected(SystemLanguage language)
        {
            OnLanguageChangeRequested.SafeInvoke(language);
        }
    }
}
