using CoreFramework.Json;

namespace CoreFramework
{
	/// <summary>
	/// A metadata item, known by its id
	/// </summary>
	public interface IMetaDataSerializable : ISerializable
	{
		string m_id { get; set; }
	}
}
