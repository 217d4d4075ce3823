namespace CoreFramework
{
    /// <summary>The terms and privacy notice: it closes only when the player accepts (the confirm button).</summary>
    public class PopupPrivacyNoticeView : PopupView
    {
        protected override void OnBackPressed()
        {
        }
    }
}
