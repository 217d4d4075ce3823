// Stand-in for TextMesh Pro's TMP_InputField (the package is not available here): holds its text and caret.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable
	{
		[SerializeField] protected string m_Text = string.Empty;

		private int m_caretPosition;
		private int m_stringPosition;

		public string text
		{
			get { return m_Text; }
			set
			{
				m_Text = value ?? string.Empty;
				m_caretPosition = Mathf.Min(m_caretPosition, m_Text.Length);
				m_stringPosition = Mathf.Min(m_stringPosition, m_Text.Length);
			}
		}

		// Kept within the text, as in TextMesh Pro.
		public int caretPosition
		{
			get { return m_caretPosition; }
			set { m_caretPosition = ClampToText(value); }
		}

		public int stringPosition
		{
			get { return m_stringPosition; }
			set { m_stringPosition = ClampToText(value); }
		}

		private int ClampToText(int position)
		{
			return Mathf.Max(0, Mathf.Min(position, m_Text.Length));
		}
	}
}
