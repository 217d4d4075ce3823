// The Facebook and Google sign-in part of this service is a sign-in service stand-in (no Facebook or Google SDK here):
// it always answers "not signed in" or "cancelled". The PlayFab login by device ID is real.
using System;
using CoreFramework;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace FrameworkOverlay
{
	public enum LoginAccountResult
	{
		NewAccount,
		ExistingAccount,
		FacebookFailed,
		NoConnection,
		DifferentAccount,
		WrongGameID
	}

	public enum LoginType
	{
		Device,
		Facebook
	}

	public enum FacebookLinkAccountResult
	{
		Success,
		Clash,
		Cancelled
	}

	/// <summary>
	/// Logs the player in on PlayFab with the device's ID and keeps the account's identifiers
	/// </summary>
	public sealed class LoginService : ConnectedService
	{
		private const string k_keyLoginType = "LoginType";

		public string m_playFabID = string.Empty;
		public string m_otherPlayFabID = string.Empty;
		public string m_titleAccountID = string.Empty;
		public string m_gameID = string.Empty;
		public string m_titleDisplayName = string.Empty;
		public LoginType m_loginType = LoginType.Device;

		public event Action<string> OnPlayfabIDChanged;
		public event Action<string> OnTitleAccountIDChanged;
		public event Action OnFacebookLoginChanged;

		public override void OnCompleteInitialisation()
		{
			m_loginType = (LoginType)PlayerPrefs.GetInt(k_keyLoginType, (int)LoginType.Device);
		}

		public void SetGameID(string gameID)
		{
			m_gameID = gameID;
		}

		public void Login(Action<LoginAccountResult> callback)
		{
			// Facebook sign-in stand-in: never signed in
			if (m_loginType == LoginType.Facebook)
			{
				callback.SafeInvoke(LoginAccountResult.FacebookFailed);
				return;
			}

			LoginWithCustomIDRequest request = new LoginWithCustomIDRequest
			{
				CustomId = SystemInfo.deviceUniqueIdentifier,
				CreateAccount = true
			};
			PlayFabClientAPI.LoginWithCustomID(request, (LoginResult result) =>
			{
				SetPlayFabID(result.PlayFabId);
				SetTitleAccountID(result.EntityToken.Entity.Id);

				PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest(), (GetAccountInfoResult accountResult) =>
				{
					m_titleDisplayName = accountResult.AccountInfo.TitleInfo.DisplayName;

					OnConnected();
					callback.SafeInvoke(result.NewlyCreated ? LoginAccountResult.NewAccount : LoginAccountResult.ExistingAccount);
				},
				(PlayFabError error) =>
				{
					callback.SafeInvoke(LoginAccountResult.NoConnection);
				});
			},
			(PlayFabError error) =>
			{
				callback.SafeInvoke(LoginAccountResult.NoConnection);
			});
		}

		public void ResetPlayFabID()
		{
			SetPlayFabID(string.Empty);
			SetTitleAccountID(string.Empty);
		}

		public void SetLoginType(LoginType loginType)
		{
			m_loginType = loginType;
			PlayerPrefs.SetInt(k_keyLoginType, (int)loginType);
			PlayerPrefs.Save();
		}

		public bool IsFacebookLogin()
		{
			return m_loginType == LoginType.Facebook && GlobalDirector.Service<FacebookService>().m_facebookID != string.Empty;
		}

		public void LogoutFacebook()
		{
			SetLoginType(LoginType.Device);
			OnFacebookLoginChanged.SafeInvoke();
		}

		public void LinkFacebookAccount(Action<FacebookLinkAccountResult> callback, bool forceLink)
		{
			// Facebook sign-in stand-in: the sign-in is always cancelled
			callback.SafeInvoke(FacebookLinkAccountResult.Cancelled);
		}

		public void LoginAndLinkFacebook(Action<FacebookLinkAccountResult> callback)
		{
			// Facebook sign-in stand-in: the sign-in is always cancelled
			callback.SafeInvoke(FacebookLinkAccountResult.Cancelled);
		}

		public void LinkGoogleAccount(Action<bool> callback)
		{
			// Google sign-in stand-in: the sign-in is always cancelled
			callback.SafeInvoke(false);
		}

		public void UnlinkGoogle(Action<bool> callback)
		{
			// Google sign-in stand-in: no Google account is ever linked
			callback.SafeInvoke(false);
		}

		private void SetPlayFabID(string playFabID)
		{
			if (m_playFabID != playFabID)
			{
				m_playFabID = playFabID;
				OnPlayfabIDChanged.SafeInvoke(playFabID);
			}
		}

		private void SetTitleAccountID(string titleAccountID)
		{
			if (m_titleAccountID != titleAccountID)
			{
				m_titleAccountID = titleAccountID;
				OnTitleAccountIDChanged.SafeInvoke(titleAccountID);
			}
		}
	}
}
