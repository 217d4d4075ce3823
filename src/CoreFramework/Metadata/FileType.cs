namespace CoreFramework
{
	/// <summary>
	/// How a downloaded metadata file holds its items
	/// </summary>
	public enum FileType
	{
		SingleFile			// one JSON object whose keys are the item ids and values the items
	}
}
