namespace CommonEvents
{
	/// <summary>
	/// App-wide messages posted to the MessageService
	/// </summary>
	public enum Message
	{
		Quit
	}
}
