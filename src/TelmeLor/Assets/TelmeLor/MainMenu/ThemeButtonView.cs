using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TelmeLor
{
    /// <summary>
    /// A theme's button in the main menu; a locked theme's button is not interactable, so its taps do not go through
    /// </summary>
    public sealed class ThemeButtonView : MonoBehaviour
    {
        public event Action<ThemeButtonView> OnSelected;

#pragma warning disable 649
        [SerializeField] public Image m_background;
        [SerializeField] public TextMeshProUGUI m_themeName;
        [SerializeField] public TextMeshProUGUI m_themeProgress;
        [SerializeField] public Image m_themeImage;
        [SerializeField] public GameObject m_lockedImage;
        [SerializeField] public Button m_button;
#pragma warning restore 649

        public ThemeData m_themeData;

        public void OnTapped()
        {
            if (m_button.interactable)
            {
                OnSelected.SafeInvoke(this);
            }
        }
    }
}
