namespace CoreFramework
{
	/// <summary>
	/// Outcome of comparing the app's version with the published one
	/// </summary>
	public enum VersionCheckResult
	{
		NoVersionFound,
		NoUpdateAvailable,
		UpdateSuggested,
		UpdateNeeded
	}
}
