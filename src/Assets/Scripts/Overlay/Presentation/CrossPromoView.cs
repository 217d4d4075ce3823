/*
 * Shows a single cross-promotion game the player has no entry for in their profile's games detail.
 * The view stays hidden until the account info arrives, and it stays hidden if every cross-promo
 * game is already played.
 */
using System.Collections.Generic;
using CoreFramework;
using UnityEngine;

namespace FrameworkOverlay
{
	public sealed class CrossPromoView : MonoBehaviour
	{
		[SerializeField] private GameItem m_gameItem;

		private ProfileService m_profileService;

		private void Awake()
		{
			// Hidden up front so nothing shows before the profile check or when there is nothing
			// to promote.
			gameObject.SetActive(false);
			m_gameItem.OnSelected += OnGameSelected;
			GlobalDirector.CallWhenReady(OnDirectorReady);
		}

		private void OnDirectorReady()
		{
			GameDataLoader gameDataLoader = GlobalDirector.Service<MetadataService>().GetLoader<GameData>() as GameDataLoader;

			m_profileService = GlobalDirector.Service<ProfileService>();
			m_profileService.RetrieveAccountInfo(profileData =>
			{
				List<GameData> games = gameDataLoader.GetCrossPromoGames();
				foreach (var gameDetail in profileData.m_gamesDetail)
				{
					foreach (var gameData in games)
					{
						if (gameData.m_id == gameDetail.m_gameID)
						{
							// Removing while enumerating is allowed only because the break follows
							// immediately.
							games.Remove(gameData);
							break;
						}
					}
				}

				if (games.Count > 0)
				{
					gameObject.SetActive(true);
					var gameData = games.GetRandom();
					m_gameItem.Initialise(gameData);
				}
			});
		}

		private void OnGameSelected(GameData gameData)
		{
			OverlayLocalDirector.ShowOverlay(PageType.GameDetail, gameData);
		}
	}
}
