// Stand-in for Unity UI's UnityEngine.UI.Slider (Unity UI not available here): a value kept within [minValue, maxValue].
using UnityEngine;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[SerializeField] protected float m_MinValue = 0f;
		[SerializeField] protected float m_MaxValue = 1f;
		[SerializeField] protected float m_Value;

		public float minValue
		{
			get { return m_MinValue; }
			set { m_MinValue = value; this.value = m_Value; }
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set { m_MaxValue = value; this.value = m_Value; }
		}

		public float value
		{
			get { return m_Value; }
			// Unlike Unity's Slider, no onValueChanged fires and no wholeNumbers rounding applies.
			set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
		}

		public float normalizedValue
		{
			get { return m_MaxValue == m_MinValue ? 0f : (m_Value - m_MinValue) / (m_MaxValue - m_MinValue); }
			set { this.value = m_MinValue + (m_MaxValue - m_MinValue) * Mathf.Clamp(value, 0f, 1f); }
		}
	}
}
