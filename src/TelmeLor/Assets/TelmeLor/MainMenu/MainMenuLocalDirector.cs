/*
 * Scene entry point for the main menu: once initialised, it builds a MainMenuController around the
 * serialized view.
 */
using CoreFramework;
using UnityEngine;

namespace TelmeLor
{
    public sealed class MainMenuLocalDirector : LocalDirector
    {
        [SerializeField]
        private MainMenuView m_mainMenuView = null;

        protected override void OnRegisteringLocalServices()
        {
        }

        protected override void StartInitialisedState()
        {
            new MainMenuController(this, m_mainMenuView);
        }
    }
}
