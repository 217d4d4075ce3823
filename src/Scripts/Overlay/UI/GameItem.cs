using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using TMPro;

using CoreFramework;

namespace FrameworkOverlay
{
    /// <summary>
    /// Provides the user interface for a Game Item.
    /// This can be used by a main game, or a crosspromo.
    /// </summary>
    public class GameItem : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_name = null;
        [SerializeField]
        private ImageDownloadComponent m_picture = null;
        [SerializeField]
        private Button m_button = null;
        [SerializeField]
        private TextMeshProUGUI m_score = null;
        [SerializeField]
        private Image m_languageImage = null;
        [SerializeField]
        private SpriteAtlas m_spriteAtlas = null;

        // Members
        private GameDataLoader m_gameDataLoader;
        private LocalisationService m_localisationService;
        private GameData m_gameData;
        private GameDetailData m_gameDetail;
        private bool m_initialised = false;

        // Events
        public event Action<GameData> OnSelected;

        /// <summary>
        /// Initialise the specified gameData.
        /// </summary>
        /// <param name="gameData">Game data.</param>
        public void Initialise(GameData gameData)
        {
            Initialise();
            m_gameData = gameData;

            m_name.SafeText(gameData.m_name);

            if (m_picture != null)
            {
                m_picture.Initialise(m_gameData.m_pictureID);
            }

            if (m_languageImage != null)
            {
                if(m_localisationService.m_language == LocalisationService.k_defaultLanguage)
                {
                    // no need to show the language symbol
                    m_languageImage.gameObject.SetActive(false);
                }
                else
                {
                    var key = LocalisationService.k_defaultLanguage.ToString();
                    m_languageImage.gameObject.SetActive(true);

                    // check if this game supports the current language
                    if(m_gameData.m_supportedLanguages.Contains(m_localisationService.m_language))
                    {
                        key = m_localisationService.m_language.ToString();
                    }

                    m_languageImage.sprite = m_spriteAtlas.GetSprite(key);
                }
            }
        }

        /// <summary>
        /// Alternate initialise for when we're only provided a GameDetail
        /// (used by the PlayersPage)
        /// </summary>
        /// <param name="gameDetail"></param>
        public void Initialise(GameDetailData gameDetail)
        {
            Initialise();
            m_gameDetail = gameDetail;
            m_gameDataLoader.OnDataLoaded.CallWhenTriggered(OnDataLoaded);
        }

        /// <summary>
        /// Turn the interactibity of the button on/off
        /// </summary>
        /// <param name="active"></param>
        public void SetButtonActive(bool active)
        {
            if (m_button != null)
            {
                m_button.interactable = active;
            }
        }

        public void SetButtonVisible(bool visible)
        {
            if (m_button != null)
            {
                m_button.gameObject.SetActive(visible);
            }
        }

        /// <summary>
        /// Button callback.
        /// </summary>
        public void OnPressed()
        {
            OnSelected.SafeInvoke(m_gameData);
        }

        /// <summary>
        /// Standard initialise customised for the boot order of the OverlayController,
        /// which can be called from an Awake() method, rather than a Start() method
        /// </summary>
        public void Initialise()
        {
            if(m_initialised == false)
        {
                m_gameDataLoader = GlobalDirector.Service<MetadataService>().GetLoader<GameData>() as GameDataLoader;
                m_localisationService = GlobalDirector.Service<LocalisationService>();
                m_initialised = true;
            }
        }

        #region Callbacks

        private void OnDataLoaded()
        {
            var gameData = m_gameDataLoader.GetItem(m_gameDetail.m_gameID);
            if (gameData != null)
            {
                Initialise(gameData);
                var scoreFormat = m_localisationService.GetFrameworkText("TrophiesAmount");
                m_score.SafeText(string.Format(scoreFormat, m_gameDetail.m_score));
            }
        }

        #endregion
    }
}
