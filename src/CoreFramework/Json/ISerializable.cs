namespace CoreFramework.Json
{
	/// <summary>
	/// An object that converts itself to and from JSON values
	/// </summary>
	public interface ISerializable
	{
		object Serialize();
		void Deserialize(object data);
	}
}
