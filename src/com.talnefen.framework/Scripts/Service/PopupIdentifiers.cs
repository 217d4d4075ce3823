/*
 * Lists the popup ids. PopupService loads each prefab from Resources/Popups/ under that name and
 * picks the view component to use from the id.
 */
namespace CoreFramework
{
    /// <summary>The popups' prefab names, under Resources/Popups/.</summary>
    public static class PopupIdentifiers
    {
        /// <summary>
        /// Ids missing from PopupService's view map fall back to the prefab's PopupView component.
        /// </summary>
        public const string k_popupInfo = "PopupInfo";
        public const string k_popupQuestion = "PopupQuestion";
        public const string k_popupGameQuestion = "PopupGameQuestion";
        public const string k_popupAccountClash = "PopupAccountClash";
        public const string k_popupPrivacyNotice = "PopupPrivacyNotice";
        public const string k_popupGameConnecting = "PopupGameConnecting";
        public const string k_popupMultiChoice = "PopupMultiChoice";
        public const string k_popupMultiPanel = "PopupMultiPanel";
        public const string k_toastAchievement = "ToastAchievement";
    }
}
