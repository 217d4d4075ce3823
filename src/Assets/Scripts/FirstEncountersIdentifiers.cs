namespace TelmeLor
{
	/// <summary>
	/// Events shown once with a tutorial popup: each is also the id of its popup
	/// </summary>
	public static class FirstEncountersIdentifiers
	{
		public const string k_levelSelectionOpened = "LevelSelectionOpened";
		public const string k_gameStarted = "GameStarted";
		public const string k_wellPlacedCard = "WellPlacedCard";
		public const string k_wronglyPlacedCard = "WronglyPlacedCard";
		public const string k_gameFinished = "GameFinished";
		public const string k_loseLife = "LoseLife";
		public const string k_shopOpened = "ShopOpened";
		public const string k_galleryOpened = "GalleryOpened";
		public const string k_cardDetailsOpened = "CardDetailsOpened";
	}
}
