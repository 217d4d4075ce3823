using System.Collections.Generic;

using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
    /// <summary>
    /// Loads game data from a json file
    /// </summary>
    public sealed class GameDataLoader : MetadataDownloader<GameData>
    {
        // Constants
        private const string k_jsonFileID = "Games.json";
        private const string k_jsonFilePath = "Cache/Games.json";

        #region Initialisation

        protected override void Init()
        {
            // Each file is a collection of data
            // When downloaded, the json file is parsed and each field is a key 
            // with the specific JSON object as the value
            m_resourceID = k_jsonFileID;
            m_dataPath = k_jsonFilePath;
            m_loaderBehaviour = LoaderBehaviour.LoadAllDelayed;
            m_fileType = FileType.SingleFile;
            base.Init();
        }

        #endregion

        #region Public Methods

        public List<string> GetVisibleGameIDs()
        {
            var ids = new List<string>();
            var visibleGames = GetVisibleGames();
            foreach (var game in visibleGames)
            {
                if (game.m_visible)
                {
                    ids.Add(game.m_id);
                }
            }
            return ids;
        }

        public List<GameData> GetVisibleGames()
        {
            return GetAllItems().FindAll(gameData => gameData.m_visible == true);
        }

        public List<GameData> GetCrossPromoGames()
        {
            return GetAllItems().FindAll(gameData => gameData.m_crossPromo == true);
        }

        #endregion
    }
}
