/*
 * Base controller for profile pages. It holds ProfileData set through SetPageData, turns a game
 * selection in the view into a change to the GameDetail page, and hands every refresh to the
 * subclass's RefreshProfile.
 */
using System;
using CoreFramework;



namespace FrameworkOverlay
{
    public abstract class BaseProfilePageController : PageController
    {
        protected ProfileData m_profileData;

        private BaseProfilePageView m_baseProfilePageView;

        public BaseProfilePageController(LocalDirector localDirector, PageView pageView)
            : base(localDirector, pageView)
        {
            // The view must be a BaseProfilePageView for InitialiseInternal to subscribe to it.
            m_baseProfilePageView = pageView as BaseProfilePageView;
        }

        public override void SetPageData(object data)
        {
            // Null is accepted and clears the data; any other type is logged and ignored, so the
            // previous data is kept.
            if (data == null || data is ProfileData)
            {
                m_profileData = data as ProfileData;
            }
            else
            {
                UnityEngine.Debug.LogError("The data passed should be ProfileData.");
            }
        }

        protected override void InitialiseInternal(Action callback)
        {
            m_baseProfilePageView.OnGameSelected += OnGameSelected;

            callback.SafeInvoke();
        }

        protected override void RefreshInternal(Action callback)
        {
            // RefreshProfile must call the callback, or the page never reaches Idling.
            RefreshProfile(callback);
        }

        protected virtual void UpdateProfileData(ProfileData profileData)
        {
            m_profileData = profileData;
        }

        protected abstract void RefreshProfile(Action callback = null);

        private void OnGameSelected(GameData gameData)
        {
            m_overlayDirector.RequestPageChange(PageType.GameDetail, gameData);
        }
    }
}
