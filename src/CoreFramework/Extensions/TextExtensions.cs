/*
 * Sets text on TextMeshPro labels and input fields, and skips null or destroyed components through
 * Unity's null check.
 */
using TMPro;

namespace CoreFramework
{
	/// <summary>
	/// Null-safe text setting
	/// </summary>
	public static class TextExtensions
	{
		public static void SafeText(this TMP_Text text, string value)
		{
			if (text != null)
			{
				text.text = value;
			}
		}

		public static void SafeText(this TMP_InputField text, string value)
		{
			if (text != null)
			{
				text.text = value;
			}
		}
	}
}
