/*
 * Unity view for the profile page. Inspector-wired buttons call the public On...Pressed methods,
 * which play the button sound and re-raise the press as C# events that ProfilePageController
 * subscribes to. It builds the picture grid from a list of IDs and keeps every created item in
 * m_pictureItems so that locking and teardown can reach them. The controller pushes state back
 * through the setters: connection states, placeholder text, message count, panel visibility and
 * interactability.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

#pragma warning disable 0649
namespace FrameworkOverlay
{
    /// <summary>
    /// m_profileItem, used in SetInteractable, is inherited from BaseProfilePageView.
    /// </summary>
    public sealed class ProfilePageView: BaseProfilePageView
    {
        // Profile Panel
        [SerializeField]    Button                  m_changePictureButton;
        [SerializeField]    Button                  m_facebookButton;
        [SerializeField]    TMP_InputField          m_displayName;
        [SerializeField]    TextMeshProUGUI         m_placeholderField;

        // Profile Picture Panel
        [SerializeField]    GameObject              m_profilePicturesPanel;
        [SerializeField]    Transform               m_profilePicturesHolder;
        [SerializeField]    GameObject              m_profilePictureItemPrefab;

        // Connect Panel
        [SerializeField]    CoreFramework.StateComponent               m_facebookStateComponent;
        [SerializeField]    CoreFramework.StateComponent               m_googleStateComponent;

        // Social Panel
        [SerializeField]    MessageButtonComponent  m_messageButton;

        // Language Setting
        public              LanguagePanel           m_languagesPanel;

        /// <summary>
        /// Filled only by CreateProfilePictures and never cleared here.
        /// </summary>
        List<ProfilePictureItem>    m_pictureItems  = new List<ProfilePictureItem>();

        // Events
        public   event Action                    OnSyncMessages          = null;
        /// <summary>
        /// Each event is null until the controller subscribes, hence the "?." at every raise below.
        /// </summary>
        public   event Action                    OnReadMessage           = null;
        public   event Action<string>            OnPictureSelected       = null;
        public   event Action<string>            OnDisplayNameChanged    = null;
        public   event Action                    OnFBConnectPressed      = null;
        public   event Action                    OnFBLogoutPressed       = null;
        public   event Action                    OnGoogleConnectPressed  = null;
        public   event Action                    OnGoogleLogoutPressed   = null;

        /// <summary>
        /// Detaches this view from every item CreateProfilePictures subscribed to, so items cannot
        /// call back into a destroyed view.
        /// </summary>
        public void OnDestroy() {
            // Clear Events
            foreach (ProfilePictureItem pictureItem in m_pictureItems) {
                pictureItem.OnPictureSelected -= OnPicturePressed;
            }
        }

        public void SetFacebookState(string state) {
            // The state string is passed through unchanged; the names come from the controller's
            // k_state constants.
            m_facebookStateComponent.SafeState(state);
        }

        public void EnableFacebookLogin(bool enable) {
            m_facebookButton.gameObject.SafeSetActive(enable);
        }

        public void SetGoogleState(string state) {
            m_googleStateComponent.SafeState(state);
        }

        public void SetPlaceholderText(string text) {
            m_placeholderField.text = text;
        }

        public void InitialiseMessages(int amount) {
            m_messageButton.Initialise(amount);
        }

        public void SetInteractable(bool interactable) {
            // Covers the name field, the picture button, the profile item and every grid item, so
            // one call locks or unlocks the whole page.
            m_displayName.interactable = interactable;
            m_changePictureButton.interactable = interactable;
            m_profileItem.SetSelectable(interactable);

            // Disable Picture Buttons
            foreach(ProfilePictureItem pictureItem in m_pictureItems) {
                pictureItem.SetInteractable(interactable);
            }
        }

        /// <summary>
        /// Appends to the grid without removing earlier items, so each call adds one item per ID.
        /// </summary>
        public void CreateProfilePictures(List<string> profilePictureIDs) {
            // Build Pictures
            foreach(string pictureID in profilePictureIDs) {
                GameObject pictureItemObj = Instantiate(m_profilePictureItemPrefab, m_profilePicturesHolder);
                // The GameObject is named after its picture ID, for example
                // "ProfilePictures/Default.png".
                pictureItemObj.name = pictureID;
                ProfilePictureItem pictureItem = pictureItemObj.GetComponent<ProfilePictureItem>();
                pictureItem.Initialise(pictureID);
                // Tracked so SetInteractable and OnDestroy can reach it. Its presses are forwarded
                // through OnPicturePressed.
                m_pictureItems.Add(pictureItem);

                // Subscribe
                pictureItem.OnPictureSelected += OnPicturePressed;
            }
        }

        public void SetPicturePanelVisible(bool visible) {
            m_profilePicturesPanel.SetActive(visible);
        }

        // Button Events
        public void OnProfilePanelSelected() {
            // Play SFX
            CoreFramework.GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);

            // Toggle Picture Panel
            SetPicturePanelVisible(!m_profilePicturesPanel.activeSelf);
        }

        /// <summary>
        /// Unlike the buttons, a name change plays no sound. The controller receives the raw text,
        /// including an empty string.
        /// </summary>
        public void OnNameChanged(string newName) {
            // Inform Listeners
            OnDisplayNameChanged?.SafeInvoke(newName);
        }

        public void OnFBConnectButtonPressed() {
            // Play SFX
            CoreFramework.GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);

            // Inform Listeners
            OnFBConnectPressed?.SafeInvoke();
        }

        public void OnFBLogoutButtonPressed() {
            // Play SFX
            CoreFramework.GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);

            // Inform Listeners
            OnFBLogoutPressed?.SafeInvoke();
        }

        public void OnGoogleConnectButtonPressed() {
            // Play SFX
            CoreFramework.GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);

            // Inform Listeners
            OnGoogleConnectPressed?.SafeInvoke();
        }

        public void OnGoogleLogoutButtonPressed() {
            // Play SFX
            CoreFramework.GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);

            // Inform Listeners
            OnGoogleLogoutPressed?.SafeInvoke();
        }

        public void OnSyncMessagePressed() {
            // Play SFX
            CoreFramework.GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);

            // Inform Listeners
            OnSyncMessages?.SafeInvoke();
        }

        public void OnReadMessagePressed() {
            // Play SFX
            CoreFramework.GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);

            // Inform Listeners
            OnReadMessage?.SafeInvoke();
        }

        /// <summary>
        /// Forwards the item's ID; the controller treats the already-selected ID as a request to
        /// close the panel.
        /// </summary>
        void OnPicturePressed(string pictureID) {
            // Play SFX
            CoreFramework.GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);

            // Inform Listeners
            OnPictureSelected?.SafeInvoke(pictureID);
        }
    }
}
#pragma warning restore 0649
