/*
 * Collects string constants that name game text entries, plus one format pattern and two
 * purchase-type values. Callers refer to entries by member name instead of repeating literals.
 * Each value must match, character for character, the entry it stands for wherever it is looked
 * up.
 */
namespace TelmeLor
{
    /// <summary>
    /// Every member is a const, so C# compiles the value into each caller. Changing a value
    /// therefore needs the code that uses it rebuilt.
    /// </summary>
    public sealed class GameTextIdentifiers
    {
		/// <summary>
		/// A composite format pattern: an amount of 3 formats as "x3".
		/// </summary>
		public const string k_amountFormat = "x{0}";

		public const string k_creditDisplay = "CreditDisplay";

		public const string k_videoComplete = "VideoComplete";

		public const string k_placedCardSuccess = "PlacedCardSuccess";

		public const string k_placedCardFail = "PlacedCardFail";

		public const string k_newCard = "NewCard";

		public const string k_cannotAffordHeader = "CannotAffordHeader";

		/// <summary>
		/// The value differs from the member name only by the prefix, as with most members here.
		/// </summary>
		public const string k_cannotAffordBodyFormat = "CannotAffordBodyFormat";

		public const string k_noPossibleRewardHeader = "NoPossibleRewardHeader";

		public const string k_noPossibleRewardBody = "NoPossibleRewardBody";

		public const string k_confirmPurchaseHeader = "ConfirmPurchaseHeader";

		public const string k_confirmPurchaseBody = "ConfirmPurchaseBody";

		public const string k_purchaseHeader = "PurchaseHeader";

		public const string k_purchaseBody = "PurchaseBody";

		public const string k_newCity = "NewCity";

		public const string k_newCountry = "NewCountry";

		public const string k_newTerritory = "NewTerritory";

		public const string k_newCurrency = "NewCurrency";

		public const string k_confirmButton = "ConfirmButton";

		public const string k_nextButton = "NextButton";

		/// <summary>
		/// These two values are plain words, unlike the header, body and button entries around
		/// them.
		/// </summary>
		public const string k_purchaseTypeCover = "Cover";

		public const string k_purchaseTypeBooster = "Booster";

		public const string k_getCardHeader = "GetCardHeader";

        public const string k_getCardInBooster = "GetCardInBooster";

        public const string k_getCardInLevel = "GetCardInLevel";

		public const string k_outOfPowerupHeader = "OutOfPowerupHeader";

		public const string k_cancelPowerupButton = "CancelPowerupButton";

		public const string k_WatchPowerupVideoBody = "WatchPowerupVideoBody";

		public const string k_watchButton = "WatchButton";

		public const string k_purchasePowerupBody = "PurchasePowerupBody";

		public const string k_purchasePowerupButton = "PurchasePowerupButton";

		public const string k_forfeitHeader = "ForfeitHeader";

		public const string k_forfeitBody = "ForfeitBody";

		public const string k_forfeitConfirmButton = "ForfeitConfirmButton";

		public const string k_forfeitCancelButton = "ForfeitCancelButton";

		/// <summary>
		/// The value drops the "lobby" of the member name: it is "ChallengeSearch", not
		/// "LobbyChallengeSearch".
		/// </summary>
		public const string k_lobbyChallengeSearch = "ChallengeSearch";

		public const string k_lobbyFriendSearch = "FriendSearch";

		public const string k_lobbyFriendFound = "FriendFound";

		/// <summary>
		/// This value keeps the "Lobby" prefix, unlike the other lobby entries.
		/// </summary>
		public const string k_lobbySearch = "LobbySearch";

		public const string k_lobbyFound = "LobbyFound";

		public const string k_noChallengeHeader = "NoChallengeHeader";

		public const string k_noChallengeBody = "NoChallengeBody";

		public const string k_boosterInfoHeader = "BoosterInfoHeader";

		public const string k_levelSelectionHintUnlock = "LevelSelectionHintUnlock";

		public const string k_levelSelectionHintPlay = "LevelSelectionHintPlay";

        public const string k_levelSelectionHintReplay = "LevelSelectionHintReplay";

        public const string k_notEnoughCardsHeader = "NotEnoughCardsHeader";

        public const string k_notEnoughCardsBodyFormat = "NotEnoughCardsBodyFormat";

        public const string k_outOfHintsHeader = "OutOfHintsHeader";

		/// <summary>
		/// The member name uses "outof" in lower case, unlike the header above. Reference it as
		/// written.
		/// </summary>
		public const string k_outofHintsBody = "OutofHintsBody";

		public const string k_answerCancel = "AnswerCancel";

		public const string k_answerOK = "AnswerOK";

		public const string k_shareThemeTitle = "ShareThemeTitle";

		public const string k_shareThemeBody = "ShareThemeBody";

		public const string k_quitPuzzleHeader = "QuitPuzzleHeader";

		public const string k_quitPuzzleBody = "QuitPuzzleBody";

		public const string k_watchEarnCreditButton = "WatchEarnCreditButton";

		public const string k_buyCreditsButton = "BuyCreditsButton";

		public const string k_numCreditsDisplay = "NumCreditsDisplay";

        public const string k_adFreePurchasesInfo = "AdFreePurchasesInfo";

		public const string k_numHintsDisplay = "NumHintsDisplay";

		public const string k_buyHintsButton = "BuyHintsButton";

		public const string k_themeButtonProgress = "ThemeButtonProgress";

        public const string k_goToCreditsStoreHeader = "GoToCreditsStoreHeader";

        public const string k_goToCreditsStoreBody = "GoToCreditsStoreBody";

		public const string k_powerupName = "PowerupName";

		public const string k_powerupNamePlural = "PowerupNamePlural";

		public const string k_confirmHintPurchaseHeader = "ConfirmHintPurchaseHeader";

		public const string k_confirmHintPurchaseBody = "ConfirmHintPurchaseBody";

		public const string k_creditsText = "CreditsText";

		public const string k_confirmPackPurchaseBody = "ConfirmPackPurchaseBody";

		public const string k_themeCostText = "ThemeCostText";

		/// <summary>
		/// The value is "AdShowing", without the "Text" ending the member name has.
		/// </summary>
		public const string k_adShowingText = "AdShowing";

		public const string k_adFreeHeader = "AdFreeHeader";

		public const string k_adFreeBody = "AdFreeBody";

		public const string k_returnStickerHeader = "ReturnStickerHeader";

		public const string k_returnStickerBody = "ReturnStickerBody";

		public const string k_shareImageHeader = "ShareImageHeader";

		public const string k_shareImageBody = "ShareImageBody";

		public const string k_shareButtonText = "ShareButtonText";

		/// <summary>
		/// The value is "PuzzleNumber", without the "Text" ending of the member name.
		/// </summary>
		public const string k_puzzleNumberText = "PuzzleNumber";

		/// <summary>
		/// Lookups match this value as spelt, "ThemButtonPuzzleSize", which differs from the member
		/// name.
		/// </summary>
		public const string k_puzzleSizeText = "ThemButtonPuzzleSize";

		/// <summary>
		/// The value "ThemeButtonPuzzleTime" shares no wording with the member name
		/// k_timeTakenText.
		/// </summary>
		public const string k_timeTakenText = "ThemeButtonPuzzleTime";

		public const string k_confirmPuzzlePurchaseHeader = "ConfirmPuzzlePurchaseHeader";

		public const string k_confirmPuzzlePurchaseBody = "ConfirmPuzzlePurchaseBody";

		public const string k_unlockPuzzleBody = "UnlockPuzzleBody";

		public const string k_unlockPuzzleButton = "UnlockPuzzleButton";

		public const string k_resetPuzzleHeader = "ResetPuzzleHeader";

		public const string k_resetPuzzleBody = "ResetPuzzleBody";

		public const string k_completePuzzlesText = "CompletePuzzlesText";
    }
}
