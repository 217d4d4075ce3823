// Stand-in for Unity UI's UnityEngine.UI.Selectable (Unity UI not available here).
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		/// <summary>
		/// Unity also has SpriteSwap and Animation transitions.
		/// </summary>
		public enum Transition
		{
			None,
			ColorTint,
		}

		[SerializeField] protected bool m_Interactable = true;
		[SerializeField] protected Transition m_Transition = Transition.ColorTint;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public Transition transition
		{
			get { return m_Transition; }
			set { m_Transition = value; }
		}
	}
}
