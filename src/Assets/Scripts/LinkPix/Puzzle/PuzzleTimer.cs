/*
 * SetTime stores a time and redraws the text at once. Update adds each frame's delta and redraws
 * only between StartTimer and Stop, so a saved time restored with SetTime keeps counting from that
 * value.
 */
using System;
using CoreFramework;
using TMPro;
using UnityEngine;

namespace LinkPix
{
    /// <summary>
    /// The puzzle's play time in seconds, counted while running and shown in the top bar
    /// </summary>
    public sealed class PuzzleTimer : MonoBehaviour
    {
        /// <summary>
        /// The second format argument is shown before the first.
        /// </summary>
        private const string k_shortFormat = "{1:00}:{0:00}";

        [SerializeField] private TextMeshProUGUI m_timeText;

        private float m_time;
        private bool m_running;

        public void SetTime(float time)
        {
            m_time = time;
            m_timeText.text = GetTimeString();
        }

        public float GetTime()
        {
            return m_time;
        }

        public string GetTimeString()
        {
            // Seconds are cut to whole numbers, so 75.9 is shown as 75. From 3600 seconds on, null
            // is passed instead of the short format.
            return TextUtils.GetTimeString(TimeSpan.FromSeconds((int)m_time), m_time >= 3600 ? null : k_shortFormat);
        }

        public void StartTimer()
        {
            m_running = true;
        }

        public void Stop()
        {
            m_running = false;
        }

        private void Update()
        {
            if (m_running)
            {
                SetTime(m_time + Time.deltaTime);
            }
        }
    }
}
