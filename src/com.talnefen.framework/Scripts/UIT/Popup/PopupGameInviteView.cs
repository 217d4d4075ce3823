/*
 * Yes/no invite popup that also shows a game icon downloaded by picture ID.
 */
using CoreFramework;



namespace FrameworkOverlay
{
    public sealed class PopupGameInviteView : PopupYesNoView
    {
        [UnityEngine.SerializeField]
        private ImageDownloadComponent m_iconDownloader = null;

        public void SetGameIcon(string pictureID)
        {
            m_iconDownloader.Initialise(pictureID);
        }
    }
}
