/*
 * Shows a list of panels one at a time, starting with the first. Both the next button and the back
 * button advance, and moving past the last panel requests dismissal.
 */
using System.Collections.Generic;
using CoreFramework;

namespace FrameworkOverlay
{
    public class PopupMultiPanel : PopupView
    {
        [UnityEngine.SerializeField]
        private List<UnityEngine.GameObject> m_panelList = new List<UnityEngine.GameObject>();

        private int m_index = 0;
       
        protected override void InitialiseInternal()
        {
            ShowPanel(m_index);
        }

        protected override void OnBackPressed()
        {
            OnNextPanelPressed();
        }

        public void OnNextPanelPressed()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            ShowNextPanel();
        }

        private void ShowNextPanel()
        {
            m_index += 1;
            // With three panels, index 2 advances to 3, which is at least Count, so the popup
            // dismisses instead of showing a panel.
            if (m_index >= m_panelList.Count)
            {
                RequestDismiss();
            }
            else
            {
                ShowPanel(m_index);
            }

         }

        private void ShowPanel(int index)
        {
            for (int i = 0; i < m_panelList.Count; ++i)
            {
                // Activates only the panel at index and deactivates all the others.
                m_panelList[i].SafeSetActive(i == index);
            }
        }

    }
}
