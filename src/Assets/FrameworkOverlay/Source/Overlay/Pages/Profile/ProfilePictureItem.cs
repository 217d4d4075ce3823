/*
 * One selectable tile in the picture grid. It stores its picture ID, stays disabled until the
 * sprite download answers, then reports its ID when pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FrameworkOverlay
{
    public class ProfilePictureItem: MonoBehaviour
    {
        //Image component
        [SerializeField]    private     Image                   m_picture   = null;
        [SerializeField]    private     Button                  m_button    = null;
        private string m_pictureID = string.Empty;

        // Events
        public   event Action<string>                        OnPictureSelected   = null;

        /// <summary>
        /// The button is enabled once the download callback runs, even when the sprite is null, in
        /// which case the prefab's image is kept.
        /// </summary>
        public void Initialise(string pictureID) {
            m_pictureID = pictureID;
            SetInteractable(false);

            CoreFramework.ResourceDownloaderService resourceDownloaderService = CoreFramework.GlobalDirector.Service<CoreFramework.ResourceDownloaderService>();
            resourceDownloaderService.RequestNewSprite(pictureID, (Sprite sprite) => {
                if(sprite != null) {
                    m_picture.sprite = sprite;                  
                }

                SetInteractable(true);
            });
        }

        public void SetInteractable(bool interactable) {
            // A tile without a button just skips the change.
            if(m_button != null) {
                // Set to not interactable
                m_button.interactable = interactable;
            }
        }

        public void OnPressed() {
            // Reports m_pictureID, which stays empty until Initialise has run.
            OnPictureSelected.SafeInvoke(m_pictureID);
        }
    }
}
