using CoreFramework.Json;

namespace CoreFramework
{
	/// <summary>
	/// Data that SaveService caches on the device
	/// </summary>
	public interface ISavable : ISerializable
	{
	}
}
