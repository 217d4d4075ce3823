/*
 * One flag button in the language list: Initialise sets its flag sprite and language, and a press
 * raises OnLanguageSelected with that language, which stays Unknown until Initialise runs.
 */
using UnityEngine;

using UnityEngine.UI;

using CoreFramework;

using System;

namespace FrameworkOverlay
{
    public class LanguageItem : MonoBehaviour
    {
        [SerializeField]
        private Image m_picture = null;

        private SystemLanguage m_language = SystemLanguage.Unknown;

        public event Action<SystemLanguage> OnLanguageSelected;

        public void Initialise(Sprite languageSprite, SystemLanguage languageID)
        {
            m_picture.sprite = languageSprite;
            m_language = languageID;
        }

        public void OnPressed()
        {
            OnLanguageSelected.SafeInvoke(m_language);
        }
    }
}
