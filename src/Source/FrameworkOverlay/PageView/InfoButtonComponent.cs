using System.Collections.Generic;
using CoreFramework;
using UnityEngine;

namespace FrameworkOverlay
{
    /// <summary>
    /// An info button: shows each of its info texts in an info popup, in order
    /// </summary>
    public class InfoButtonComponent : MonoBehaviour
    {
        private const string k_headerID = "InfoHeader";

        public List<string> m_infoBodies = new List<string>();

        public void OnPressed()
        {
            GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);
            foreach (string bodyID in m_infoBodies)
            {
                PopupView popup = GlobalDirector.Service<PopupService>().QueuePopup(PopupIdentifiers.k_popupInfo);
                popup.SetHeaderText(k_headerID.LocaliseFramework());
                popup.SetBodyText(bodyID.LocaliseFramework());
            }
        }
    }
}
