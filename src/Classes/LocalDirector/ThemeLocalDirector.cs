/*
 * Scene director for the theme screen. It registers the theme and sticker factories and sets the
 * background from the static s_themeSprite. It then builds the controller from s_themeData when
 * another scene set it, otherwise from the serialized default theme index.
 */
namespace TelmeLor
{
	using FrameworkOverlay;

	using LinkPix;
	using UnityEngine;

	using CoreFramework;

	public sealed class ThemeLocalDirector : LocalDirector 
	{
		[SerializeField] private ThemeView				m_themeView				= null;
		[SerializeField]
		private int						m_defaultTheme				= 0;

		public static ThemeData			s_themeData				= null;
		public static Sprite			s_themeSprite			= null;
		/// <summary>
		/// Read and cleared by ThemeController, which requests a rating once.
		/// </summary>
		public static bool				s_showRatingPrompt		= false;


		private ThemeDataFactory		m_themeFactory			= null;

		protected override void OnRegisteringLocalServices()
		{
			m_themeFactory = m_factorySupplier.RegisterFactory<ThemeDataFactory>();
			m_factorySupplier.RegisterFactory<StickerFactory>();

			m_themeView.m_themeBackgroundView.SetImage(s_themeSprite);
		}

		protected override void StartInitialisedState()
		{
			if (s_themeData != null)
			{
				// Theme can be overridden by setting ThemeLocalDirector.s_themeData
				m_themeFactory.CreateTheme(m_themeView, s_themeData);
			}
			else
			{
				m_themeFactory.CreateTheme(m_themeView, m_defaultTheme);
			}
		}
	}
}
