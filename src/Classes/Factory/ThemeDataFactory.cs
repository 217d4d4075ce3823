/*
 * Creates ThemeController instances from a theme index, a theme ID or a ThemeData. The first two
 * resolve the data through the ThemeDataLoader fetched in OnCompleteInitialisation, so that must
 * run first.
 */
namespace TelmeLor
{
	using CoreFramework;
	using FrameworkOverlay;

	using UnityEngine;

	public sealed class ThemeDataFactory : Factory
	{
		protected override void OnCompleteInitialisation()
		{
			MetadataService metaDataService = GlobalDirector.Service<MetadataService>();
			m_themeDataLoader = metaDataService.GetLoader<ThemeData>() as ThemeDataLoader;
		}

		public Controller CreateTheme(ThemeView themeView, int themeIndex)
		{
			// Find returns the first theme with this m_themeIndex. With no match it returns null,
			// and reading m_id then throws.
			string themeID = m_themeDataLoader.GetAllItems().Find(theme => theme.m_themeIndex == themeIndex).m_id;
			return CreateTheme(themeView, themeID);
		}
		public Controller CreateTheme(ThemeView themeView, string themeID)
		{
			ThemeData data = m_themeDataLoader.GetItem(themeID);
			return CreateTheme(themeView, data);
		}

		public Controller CreateTheme(ThemeView themeView, ThemeData themeData)
		{
			return new ThemeController(m_ownerDirector, themeView, themeData);
		}

		private ThemeDataLoader m_themeDataLoader;
	}
}
