/*
 * Fills one profile entry in a list. Initialise stores the ProfileData and then sets the picture,
 * the name label and input field, the button's selectability, the trophy score and the state
 * component from the profile's tag-derived state. The picture arrives through a callback from the
 * profile, so it may appear after Initialise returns. Pressing the entry raises OnSelected with
 * the stored profile.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using CoreFramework;

using System;

namespace FrameworkOverlay
{
    public class ProfileItem : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_displayName = null;

        [SerializeField]
        private TMP_InputField m_inputName = null;

        [SerializeField]
        private Image m_picture = null;

        [SerializeField]
        private Button m_pictureButton = null;

        [SerializeField]
        private TextMeshProUGUI m_score = null;

        [SerializeField]
        private StateComponent m_stateComponent = null;

        private LocalisationService m_localisationService;

        private ProfileData m_profileData;

        private bool m_initialised;

        public event Action<ProfileData> OnSelected;

        public void Initialise(ProfileData profileData,
                               bool selectable = true)
        {
            // An empty game ID makes the item show the overall score.
            Initialise(profileData, string.Empty, selectable);
        }

        public void Initialise(ProfileData profileData,
                               string gameID,
                               bool selectable = true)
        {
            // The localisation service is looked up only on the first Initialise, and later calls
            // reuse it, so the item can be re-initialised with another profile.
            if (!m_initialised)
            {
                m_localisationService = GlobalDirector.Service<LocalisationService>();
                m_initialised = true;
            }

            m_profileData = profileData;
            InitialisePicture();
            InitialiseName();
            SetSelectable(selectable);
            InitialiseScore(gameID);
            m_stateComponent.SafeState(profileData.m_state);
        }

        public void SetSelectable(bool selectable)
        {
            // A missing picture button is allowed. When the item is not selectable, the transition
            // is also set to None so the button shows no press or highlight feedback.
            if (m_pictureButton != null)
            {
                m_pictureButton.interactable = selectable;
                if (!selectable)
                {
                    m_pictureButton.transition = Selectable.Transition.None;
                }
            }
        }

        public string GetDisplayName()
        {
            return m_profileData.GetDisplayName();
        }

        public void InitialiseName()
        {
            string nickname = GetDisplayName();
            m_displayName.SafeText(nickname);
            m_inputName.SafeText(nickname);
        }

        public void OnButtonPressed()
        {
            OnSelected.SafeInvoke(m_profileData);
        }

        private void InitialisePicture()
        {
            if (m_picture != null)
            {
                m_profileData.RetrieveProfilePicture((Sprite sprite) =>
                {
                    m_picture.sprite = sprite;
                });
            }
        }

        private void InitialiseScore(string gameID)
        {
            int scoreToShow = 0;
            // Example: gameID "g1" with games [g2 score 5, g1 score 12] shows 12. The first
            // matching entry wins, and no match leaves 0.
            if (gameID == string.Empty)
            {
                // Show overall score
                scoreToShow = m_profileData.m_overallScore;
            }
            else
            {
                // Show score for specific game
                foreach (GameDetailData gameDetailData in m_profileData.m_gamesDetail)
                {
                    if (gameDetailData.m_gameID == gameID)
                    {
                        scoreToShow = gameDetailData.m_score;
                        break;
                    }
                }
            }

            // The localised format receives the chosen score as its first argument.
            string scoreFormat = m_localisationService.GetFrameworkText("TrophiesAmount");
            m_score.SafeText(string.Format(scoreFormat, scoreToShow));
        }
    }
}
