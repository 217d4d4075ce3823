namespace CoreFramework
{
	/// <summary>
	/// How a string is matched against a pattern
	/// </summary>
	public enum StringComparator
	{
		StartsWith
	}
}
