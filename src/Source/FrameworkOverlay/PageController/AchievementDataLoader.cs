using CoreFramework;

namespace FrameworkOverlay
{
    /// <summary>
    /// Loads the achievements from Resources/Metadata/Achievements, one file per achievement
    /// </summary>
    public sealed class AchievementDataLoader : MetadataLoader<AchievementData>
    {
        private const string k_metadataFolder = "Metadata/Achievements/";

        protected override void Init()
        {
            m_dataPath = k_metadataFolder;
            m_loaderBehaviour = LoaderBehaviour.LoadAllAtInit;
        }
    }
}
