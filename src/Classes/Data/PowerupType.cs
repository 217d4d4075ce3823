namespace TelmeLor
{
	/// <summary>
	/// The powerups a player holds; each name is also its currency in the bank
	/// </summary>
	public enum PowerupType
	{
		Hint
	}
}
