namespace CoreFramework
{
	/// <summary>
	/// Caching of an ISavable through the SaveService
	/// </summary>
	public static class SavableExtensions
	{
		public static void RegisterCaching(this ISavable savable)
		{
			GlobalDirector.Service<SaveService>().RegisterCaching(savable);
		}

		public static void Save(this ISavable savable)
		{
			GlobalDirector.Service<SaveService>().Save(savable);
		}
	}
}
