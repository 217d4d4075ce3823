namespace CoreFramework
{
	/// <summary>
	/// When a metadata loader loads its items
	/// </summary>
	public enum LoaderBehaviour
	{
		LoadAllAtInit,		// as soon as the loader is created
		LoadAllDelayed		// on the frame after it is created
	}
}
