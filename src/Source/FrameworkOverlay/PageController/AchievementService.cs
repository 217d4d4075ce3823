/*
 * Keeps the in-memory achievement list for the current game and keeps it in step with the server.
 * Models are built once the achievement metadata loads, and on each connection the account info
 * and stored repetition counts are fetched and applied to them. The Log* methods pick the
 * not-yet-unlocked, current-game models that match an event and pass them to RecordProgress, which
 * clamps, unlocks, queues toasts, saves per-index progress and pays out rewards. Unlocks made
 * outside that path only raise a flag, and ServiceUpdate pushes the unlocked index list to global
 * data on the next tick.
 */
using System;
using System.Collections.Generic;

using CoreFramework;
using CoreFramework.Json;

using FrameworkOverlay;

namespace FrameworkOverlay
{
    public sealed class AchievementService : Service
    {
        /// <summary>
        /// Key used both for the per-player progress record in user data and for the unlocked index
        /// array in global data.
        /// </summary>
        private const string k_keyAchievements = "Achievements";

        private AchievementDataLoader m_achievementLoader;
        private ServerDataService m_serverDataService;
        private LoginService m_loginService;
        private MetricsService m_metricsService;
        private ConnectionService m_connectionService;
        private ProfileService m_profileService;
        private PopupService m_popupService;

        /// <summary>
        /// Filled once by OnAchievementsLoaded. Every lookup below filters this list by game ID, so
        /// it can hold models for several games.
        /// </summary>
        private List<AchievementModel> m_achievementModels = new List<AchievementModel>();

        /// <summary>
        /// Set by SetAchievementUnlocked and consumed by ServiceUpdate. Several unlocks in one
        /// frame therefore cause a single global-data upload.
        /// </summary>
        private bool m_unlockAchievementsRequested;

        /// <summary>
        /// Popup identifier passed to QueueToastPopup. The result is cast to ToastAchievement, so
        /// whatever this names must create that type.
        /// </summary>
        public string m_toastID = PopupIdentifiers.k_toastAchievement;
        public bool m_toastsActive = true;

        public event Action OnAchievementsUpdated;
        public event Action<List<AchievementModel>> OnAchievementsChanged;

        /// <summary>
        /// Becomes true only after a refresh has read user data, or after ClearAchievements. The
        /// page controller checks it to decide whether to wait for OnAchievementsUpdated.
        /// </summary>
        public bool m_achievementsUpdated { get; private set; }

        public override void OnCompleteInitialisation()
        {
            m_achievementsUpdated = false;

            m_achievementLoader = GlobalDirector.Service<MetadataService>().GetLoader<AchievementData>() as AchievementDataLoader;
            // Models can only be built after the metadata exists, so construction is deferred to
            // the loader's trigger.
            m_achievementLoader.OnDataLoaded.CallWhenTriggered(OnAchievementsLoaded);
            m_serverDataService = GlobalDirector.Service<ServerDataService>();
            m_loginService = GlobalDirector.Service<LoginService>();
            m_metricsService = GlobalDirector.Service<MetricsService>();
            m_profileService = GlobalDirector.Service<ProfileService>();
            m_popupService = GlobalDirector.Service<PopupService>();
            m_connectionService = GlobalDirector.Service<ConnectionService>();
            // Reloads progress on connection. The parameterless overload raises
            // OnAchievementsUpdated once the load finishes.
            m_connectionService.CallWhenConnected(RefreshAchievements);
        }

        public override void ServiceUpdate()
        {
            // The flag is cleared before the upload so that an unlock made during the upload is
            // picked up on the next tick.
            if (m_unlockAchievementsRequested)
            {
                m_unlockAchievementsRequested = false;
                UpdateUnlockedAchievements();
            }
        }

        public AchievementModel GetAchievement(int index, string gameID = "")
        {
            // An empty or null gameID means the logged-in game. The match needs both index and
            // game, because indices repeat across games.
            string requestedGameID = string.IsNullOrEmpty(gameID) ? m_loginService.m_gameID : gameID;
            return m_achievementModels.Find((item) => { return item.m_achievementData.m_index == index && item.m_achievementData.m_gameID == requestedGameID; });
        }

        public List<AchievementModel> GetAchievementsWithValue(string eventID, string value)
        {
            // Only locked achievements of the logged-in game whose string value matches exactly
            // are returned.
            return m_achievementModels.FindAll((item) => {return item.m_achievementData.m_gameID == m_loginService.m_gameID && !item.m_unlocked && item.m_achievementData.m_event == eventID && item.m_achievementData.m_valueString == value; });
        }

        public List<AchievementModel> GetAchievements()
        {
            // Returns the live list itself, so callers see later progress changes and must not
            // modify it.
            return m_achievementModels;
        }

        public List<AchievementModel> GetUnlockedAchievements(string gameID = "")
        {
            string requestedGameID = string.IsNullOrEmpty(gameID) ? m_loginService.m_gameID : gameID;
            return m_achievementModels.FindAll((item) => { return item.m_unlocked && item.m_achievementData.m_gameID == requestedGameID; });
        }

        public List<AchievementModel> GetAchievementsForGame(string gameID = "")
        {
            string requestedGameID = string.IsNullOrEmpty(gameID) ? m_loginService.m_gameID : gameID;
            return m_achievementModels.FindAll((item) => { return item.m_achievementData.m_gameID == requestedGameID; });
        }

        public int GetAchievementProgress(int index, string gameID = "")
        {
            int progress = 0;
            AchievementModel achievement = GetAchievement(index, gameID);
            if (achievement != null)
            {
                progress = achievement.m_currentRepetitions;
            }
            return progress;
        }

        public float GetAchievementProgressPercentage(int index, string gameID = "")
        {
            float progressPercentage = 0.0f;
            AchievementModel achievement = GetAchievement(index, gameID);
            if (achievement != null)
            {
                progressPercentage = achievement.GetProgressPercentage();
            }
            return progressPercentage;
        }

        public bool IsAchievementUnlocked(int index, string gameID = "")
        {
            bool unlocked = false;
            AchievementModel achievement = GetAchievement(index, gameID);
            if (achievement != null)
            {
                unlocked = achievement.m_unlocked;
            }
            return unlocked;
        }

        /// <summary>
        /// Adds repetitions to every locked achievement of the current game tied to eventID. For
        /// example, logging an event twice against one needing 3 repetitions with 2 already done
        /// reaches 4, which is clamped to 3 and unlocked.
        /// </summary>
        public void LogEvent(string eventID, int repetitions = 1)
        {
            List<AchievementModel> matchingAchievements = m_achievementModels.FindAll((item) => {return item.m_achievementData.m_gameID == m_loginService.m_gameID && !item.m_unlocked && item.m_achievementData.m_event == eventID; });
            AddProgress(matchingAchievements, repetitions);
        }

        public void LogEventWithProgress(string eventID, int repetitions)
        {
            // Unlike LogEvent, this overwrites the count with an absolute value. It suits events
            // that report a running total.
            List<AchievementModel> matchingAchievements = m_achievementModels.FindAll((item) => {return item.m_achievementData.m_gameID == m_loginService.m_gameID && !item.m_unlocked && item.m_achievementData.m_event == eventID; });
            SetProgress(matchingAchievements, repetitions);
        }

        public void LogEventWithValue(string eventID, int value, int repetitions = 1)
        {
            // Matches every achievement whose threshold is at or below value. A value of 120
            // advances achievements with thresholds 50 and 100 but not 150.
            List<AchievementModel> matchingAchievements = m_achievementModels.FindAll((item) => {return item.m_achievementData.m_gameID == m_loginService.m_gameID && !item.m_unlocked && item.m_achievementData.m_event == eventID && item.m_achievementData.m_valueInt <= value; });
            AddProgress(matchingAchievements, repetitions);
        }

        public void LogEventWithValue(string eventID, string value, int repetitions = 1)
        {
            List<AchievementModel> matchingAchievements = m_achievementModels.FindAll((item) => {return item.m_achievementData.m_gameID == m_loginService.m_gameID && !item.m_unlocked && item.m_achievementData.m_event == eventID && item.m_achievementData.m_valueString == value; });
            AddProgress(matchingAchievements, repetitions);
        }

        /// <summary>
        /// Loads account info first, then the player's stored progress. Counts are applied before
        /// the profile's unlocked lists, so profile unlocks win over partial counts.
        /// </summary>
        public void RefreshAchievements(Action callback)
        {
            m_profileService.RetrieveAccountInfo((ProfileData profileData) =>
            {
                m_serverDataService.RetrievePlayerUserData(k_keyAchievements, (Dictionary<string, object> dictionary) =>
                {
                    foreach (KeyValuePair<string, object> pair in dictionary)
                    {
                        // Keys are achievement indices written as strings by
                        // RequestAchievementsProgressed. A non-numeric key makes int.Parse throw.
                        int index = int.Parse(pair.Key);
                        int repetitions = JsonWrapper.AsInt(pair.Value);
                        SetAchievementRepetition(index, repetitions);
                    }

                    // Covers every game in the profile, not just the current one, so models for
                    // other games get their unlocked state too.
                    foreach (GameDetailData gameDetail in profileData.m_gamesDetail)
                    {
                        foreach (int index in gameDetail.m_achievementsUnlocked)
                        {
                            SetAchievementUnlocked(index, gameDetail.m_gameID);
                        }
                    }

                    // The unlocks above came from the server. Clearing the flag stops
                    // ServiceUpdate from uploading them straight back.
                    m_unlockAchievementsRequested = false;
                    m_achievementsUpdated = true;
                    callback.SafeInvoke();
                },
                () =>
                {
                    // On failure the callback still runs, but m_achievementsUpdated is left
                    // unchanged.
                    callback.SafeInvoke();
                });
            }, false);
        }

        /// <summary>
        /// Applies a stored count to a current-game achievement. Reaching the target clamps the
        /// count and marks the achievement unlocked without toasts, rewards or a progress save.
        /// </summary>
        public void SetAchievementRepetition(int index, int repetition)
        {
            AchievementModel achievement = GetAchievement(index, m_loginService.m_gameID);
            if (achievement != null)
            {
                achievement.m_currentRepetitions = repetition;

                if (achievement.m_currentRepetitions >= achievement.m_achievementData.m_repetition)
                {
                    achievement.m_currentRepetitions = achievement.m_achievementData.m_repetition;
                    SetAchievementUnlocked(index, m_loginService.m_gameID);
                }
            }
        }

        /// <summary>
        /// Records a value for a locked achievement. It unlocks only single-repetition achievements
        /// whose threshold is reached, with the stored value clamped to that threshold; nothing is
        /// saved here.
        /// </summary>
        public void SetAchievementIntValue(int index, int intValue)
        {
            AchievementModel achievement = GetAchievement(index, m_loginService.m_gameID);
            if (achievement != null && !achievement.m_unlocked)
            {
                achievement.m_currentValue = intValue;
                if (achievement.m_achievementData.m_repetition == 1 && intValue >= achievement.m_achievementData.m_valueInt)
                {
                    achievement.m_currentValue = achievement.m_achievementData.m_valueInt;
                    SetAchievementUnlocked(index, m_loginService.m_gameID);
                }
            }
        }

        /// <summary>
        /// Resets achievements belonging to GameSettings' game, not the login game. It then pushes
        /// the now-smaller unlocked list and the zeroed progress to the server.
        /// </summary>
        public void ClearAchievements()
        {
            for (int i = 0; i < m_achievementModels.Count; i++)
            {
                if (m_achievementModels[i].m_achievementData.m_gameID == GameSettings.Instance().m_gameID)
                {
                    m_achievementModels[i].m_unlocked = false;
                    m_achievementModels[i].m_currentRepetitions = 0;
                    m_achievementModels[i].m_currentValue = 0;
                }
            }

            UpdateUnlockedAchievements();
            RequestAchievementsProgressed();
            m_achievementsUpdated = true;
        }

        /// <summary>
        /// Each AchievementData becomes a model. The list is then sorted by AchievementModel's own
        /// ordering, which GetAchievements callers see.
        /// </summary>
        private void OnAchievementsLoaded()
        {
            List<AchievementData> databaseModels = m_achievementLoader.GetAllItems();
            foreach (AchievementData databaseModel in databaseModels)
            {
                AchievementModel achievementModel = new AchievementModel();
                achievementModel.SetData(databaseModel);
                m_achievementModels.Add(achievementModel);
            }
            m_achievementModels.Sort();
        }

        private string GetAchievementID(int index)
        {
            return GetAchievementID(m_loginService.m_gameID, index);
        }

        private string GetAchievementID(string gameID, int index)
        {
            return gameID + index;
        }

        /// <summary>
        /// The connection callback: runs the full refresh, then notifies listeners such as the page
        /// controller waiting to initialise.
        /// </summary>
        private void RefreshAchievements()
        {
            RefreshAchievements(() =>
            {
                OnAchievementsUpdated.SafeInvoke();
            });
        }

        /// <summary>
        /// Forces the count to the target so progress reads as complete. The flag defers the
        /// global-data upload to ServiceUpdate.
        /// </summary>
        private void SetAchievementUnlocked(int index, string gameID)
        {
            AchievementModel achievement = GetAchievement(index, gameID);
            if (achievement != null)
            {
                achievement.m_currentRepetitions = achievement.m_achievementData.m_repetition;
                achievement.m_unlocked = true;

                m_unlockAchievementsRequested = true;
            }
        }

        /// <summary>
        /// Writes every current-game achievement's count, keyed by index string, under one
        /// user-data key. RefreshAchievements reads back the same format.
        /// </summary>
        private void RequestAchievementsProgressed()
        {
            JsonDictionary achievementData = new JsonDictionary();
            List<AchievementModel> achievements = GetAchievementsForGame(string.Empty);
            foreach (AchievementModel achievement in achievements)
            {
                achievementData.Add(achievement.m_achievementData.m_index.ToString(), achievement.m_currentRepetitions);
            }

            m_serverDataService.UpdateUserData(k_keyAchievements, achievementData, null);
        }

        /// <summary>
        /// Pays out for a batch of fresh unlocks. With rewards of 10, 0 and 25 it logs two metrics
        /// events and makes one AP deposit of 35.
        /// </summary>
        private void RequestAchievementsUnlocked(List<AchievementModel> achievements)
        {
            int rewardAmount = 0;
            foreach (AchievementModel achievement in achievements)
            {
                rewardAmount += achievement.m_achievementData.m_rewardAmount;

                if (achievement.m_achievementData.m_rewardAmount > 0)
                {
                    m_metricsService.LogSourceAPEvent(achievement.m_achievementData.m_rewardAmount, MetricsIdentifiers.k_typeAchievement, achievement.m_achievementData.m_id);
                }
            }

            if (rewardAmount > 0)
            {
                GlobalDirector.Service<BankService>().Deposit("AP", rewardAmount);
            }

            // Runs immediately here instead of via the ServiceUpdate flag, so the unlocked list is
            // pushed before listeners react.
            UpdateUnlockedAchievements();
            OnAchievementsChanged.SafeInvoke(achievements);
        }

        /// <summary>
        /// Builds {"Achievements": [index, ...]} for GameSettings' game and stores it in global
        /// data under that game's ID.
        /// </summary>
        private void UpdateUnlockedAchievements()
        {
            string gameID = GameSettings.Instance().m_gameID;
            JsonDictionary gameData = new JsonDictionary();
            List<AchievementModel> achievements = GetUnlockedAchievements(gameID);
            object[] achievementArray = JsonWrapper.CreateJsonArray(achievements.Count);
            for (int i = 0; i < achievements.Count; ++i)
            {
                achievementArray[i] = achievements[i].m_achievementData.m_index;
            }
            gameData.Add(k_keyAchievements, achievementArray);

            m_serverDataService.UpdateGlobalData(gameID, gameData, null);
        }

        /// <summary>
        /// Adds to the current count; SetProgress below replaces it. Both share the clamping and
        /// unlock handling in RecordProgress.
        /// </summary>
        private void AddProgress(List<AchievementModel> achievements, int repetitions = 1)
        {
            RecordProgress(achievements, (AchievementModel achievement) =>
            {
                return achievement.m_currentRepetitions + repetitions;
            });
        }

        private void SetProgress(List<AchievementModel> achievements, int repetitions)
        {
            RecordProgress(achievements, (AchievementModel achievement) =>
            {
                return repetitions;
            });
        }

        /// <summary>
        /// Applies modifyProgress to each model. A model reaching its target is clamped, unlocked,
        /// toasted when enabled and collected for rewards. Any non-empty input triggers a progress
        /// save, even when a count is unchanged.
        /// </summary>
        private void RecordProgress(List<AchievementModel> achievements, Func<AchievementModel, int> modifyProgress)
        {
            bool achievementsProgressed = false;
            List<AchievementModel> achievementsUnlocked = new List<AchievementModel>();
            foreach (AchievementModel achievement in achievements)
            {
                achievement.m_currentRepetitions = modifyProgress.Invoke(achievement);
                if (achievement.m_currentRepetitions >= achievement.m_achievementData.m_repetition)
                {
                    achievement.m_currentRepetitions = achievement.m_achievementData.m_repetition;
                    achievement.m_unlocked = true;
                    achievementsUnlocked.Add(achievement);

                    if (m_toastsActive)
                    {
                        ToastAchievement achievementPopup = m_popupService.QueueToastPopup(m_toastID) as ToastAchievement;
                        achievementPopup.Initialise(achievement.m_achievementData);
                    }
                }

                achievementsProgressed = true;
            }

            // Progress is saved before rewards and unlock notifications are handled.
            if (achievementsProgressed)
            {
                RequestAchievementsProgressed();
            }

            if (achievementsUnlocked.Count > 0)
            {
                RequestAchievementsUnlocked(achievementsUnlocked);
            }
        }
    }
}
