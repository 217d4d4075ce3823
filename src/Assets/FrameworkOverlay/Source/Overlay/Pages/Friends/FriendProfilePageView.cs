/*
 * Shows the friend profile page. The controller switches the remove, invite and challenge controls
 * on or off through the Enable methods. Each pressed handler plays the button sound through
 * AudioService and then raises the matching event for the controller to handle.
 */
using System;

using UnityEngine;

using TMPro;

using CoreFramework;

namespace FrameworkOverlay
{
    public sealed class FriendProfilePageView : BaseProfilePageView
    {
        [SerializeField]
        private GameObject m_removeFriendObject = null;

        [SerializeField]
        private GameObject m_inviteFriendObject = null;

        [SerializeField]
        private TextMeshProUGUI m_inviteDescription = null;

        [SerializeField]
        private GameObject m_challengeFriendObject = null;
        
        /// <summary>
        /// FriendProfilePageController subscribes to these three events during its initialisation.
        /// </summary>
        public event Action OnFriendRemoved;
        public event Action OnFriendInvited;
        public event Action OnFriendChallenged;

        public void EnableRemoveFriend(bool enabled)
        {
            m_removeFriendObject.SetActive(enabled);
        }

        /// <summary>
        /// The description defaults to empty, so disabling invite without passing one also clears
        /// the text.
        /// </summary>
        public void EnableInviteFriend(bool enabled, string description = "")
        {
            m_inviteFriendObject.SetActive(enabled);
            m_inviteDescription.text = description;
        }

        public void EnableChallengeFriend(bool enabled)
        {
            m_challengeFriendObject.SetActive(enabled);
        }

        public void OnFriendRemovedPressed()
        {
            GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnFriendRemoved.SafeInvoke();
        }

        public void OnFriendInvitePressed()
        {
            GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnFriendInvited.SafeInvoke();
        }

        public void OnFriendChallengePressed()
        {
            GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnFriendChallenged.SafeInvoke();
        }
    }
}
