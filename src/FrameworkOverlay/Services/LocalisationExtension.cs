/*
 * Extension shortcuts that fetch texts from the registered LocalisationService, whose lookups fall
 * back to the ID itself when no text exists.
 */
using CoreFramework;

namespace FrameworkOverlay
{
	/// <summary>
	/// Shortcuts to the LocalisationService's texts from a text ID
	/// </summary>
	public static class LocalisationExtension
	{
		public static string Localise(this string textID)
		{
			return GlobalDirector.Service<LocalisationService>().GetText(textID);
		}

		public static string LocaliseFramework(this string textID, params object[] args)
		{
			string text = GlobalDirector.Service<LocalisationService>().GetFrameworkText(textID);
			// Without arguments the text is returned unformatted, so braces in it are left as they
			// are.
			if (args.Length > 0)
			{
				text = string.Format(text, args);
			}

			return text;
		}

		public static string LocaliseGames(string textID)
		{
			return GlobalDirector.Service<LocalisationService>().GetText(LocalisationService.k_categoryGames, textID);
		}
	}
}
