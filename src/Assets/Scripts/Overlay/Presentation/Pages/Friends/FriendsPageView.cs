/*
 * Shows the friend list, the request count, the player's own code and the entry field for adding a
 * friend by code. Typed input is normalised as it changes: uppercased, look-alike letters swapped
 * for digits, characters above 'F' and spaces dropped, and then spaced in groups of four. The add
 * button is enabled only while the code length is within range. User actions are raised as events
 * for FriendsPageController to handle.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FrameworkOverlay
{
	public sealed class FriendsPageView : PageView
	{
		/// <summary>
		/// Checked against the input after TrimSpaces, not against the spaced display form.
		/// </summary>
		private const int k_minFriendCodeLength = 14;
		private const int k_maxFriendCodeLength = 16;

		[SerializeField] private StateComponent m_stateComponent;

		[SerializeField] private Transform  m_friendsHolder;
		[SerializeField] private GameObject m_friendProfilePrefab;

		[SerializeField] private TMP_InputField m_inputField;

		[SerializeField] private GameObject m_friendCodePanel;
		[SerializeField] private Button     m_addFriendButton;

		[SerializeField] private GameObject      m_requestsButton;
		[SerializeField] private TextMeshProUGUI m_requestsText;

		[SerializeField] private TMP_InputField m_friendCodeText;

		/// <summary>
		/// Set when SetInputText changes the text, so the OnValidateFriendCode call that follows
		/// skips normalising its own output and clears the flag.
		/// </summary>
		private bool m_validated = false;

		public event Action       OnShareCode;
		public event Action       OnInviteFriends;
		public event Action<string> OnFriendAdded;
		public event Action<ProfileData> OnFriendSelected;

		public event Action OnRequestSelected;

		private readonly Dictionary<char, char> k_substitutions = new Dictionary<char, char>()
		{
			{ 'O', '0' },
			{ 'Q', '0' },
			{ 'L', '1' },
			{ 'I', '1' },
			{ 'S', '5' },
			{ 'T', '7' }
		};

		private List<ProfileItem> m_friendProfiles = new List<ProfileItem>();

		public void Initialise(string ownFriendCode)
		{
			m_friendCodeText.text = FormatFriendCode(ownFriendCode);
		}

		/// <summary>
		/// Moves the caret and string position to the end so typing continues after the rewritten
		/// text.
		/// </summary>
		public void SetInputText(string text)
		{
			m_validated = (m_inputField.text != text);
			m_inputField.text = text;
			m_inputField.caretPosition = text.Length;
			m_inputField.stringPosition = text.Length;
			ValidateAddButton();
		}

		public void SetState(string state)
		{
			m_stateComponent.SetState(state);
		}

		public void SetInteractable(bool interactable)
		{
			m_inputField.interactable = interactable;
		}

		public void OnAddFriendCodePressed()
		{
			GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);
			m_friendCodePanel.SetActive(true);
		}

		public void OnCloseFriendCodePressed()
		{
			GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);
			m_friendCodePanel.SetActive(false);
		}

		public void OnShareCodePressed()
		{
			GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);
			OnShareCode.SafeInvoke();
		}

		public void OnInviteFriend()
		{
			OnInviteFriends.SafeInvoke();
		}

		public void OnRequestButtonPressed()
		{
			GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);
			OnRequestSelected.SafeInvoke();
		}

		public void OnAddFriend()
		{
			var friendCode = m_inputField.text.TrimSpaces();
			OnFriendAdded.SafeInvoke(friendCode);
		}

		public void OnValidateFriendCode(string value)
		{
			if (!m_validated)
			{
				string newValue = value.ToUpper();
				foreach (KeyValuePair<char, char> substitution in k_substitutions)
				{
					newValue = newValue.Replace(substitution.Key, substitution.Value);
				}

				// Walks backwards so removing a character does not shift indices still to be
				// checked. For example, "ab lo" becomes "AB LO", then "AB 10", and finally "AB10".
				for (int i = (newValue.Length - 1); i >= 0; i--)
				{
					if ((newValue[i] > 'F') || (newValue[i] == ' '))
					{
						newValue = newValue.Remove(i, 1);
					}
				}

				newValue = FormatFriendCode(newValue);
				if (newValue != m_inputField.text)
				{
					SetInputText(newValue);
				}
			}
			else
			{
				m_validated = !m_validated;
			}

			ValidateAddButton();
		}

		/// <summary>
		/// Old items are unsubscribed and destroyed before one new item per profile is created.
		/// Each new item is named by its PlayFab ID.
		/// </summary>
		public void RefreshFriends(List<ProfileData> profiles)
		{
			foreach (var profileItem in m_friendProfiles)
			{
				profileItem.OnSelected -= OnFriendPressed;
				Destroy(profileItem.gameObject);
			}

			m_friendProfiles.Clear();
			foreach (var profileData in profiles)
			{
				var instance = Instantiate(m_friendProfilePrefab, m_friendsHolder);
				instance.name = profileData.m_playfabID;
				var profileItem = instance.GetComponent<ProfileItem>();
				profileItem.OnSelected += OnFriendPressed;
				profileItem.Initialise(profileData);
				m_friendProfiles.Add(profileItem);
			}
		}

		public void RefreshRequests(int requestAmount)
		{
			bool hasRequests = requestAmount > 0;
			m_requestsButton.SetActive(hasRequests);
			m_requestsText.text = requestAmount.ToString();
		}

		/// <summary>
		/// Inserts a space before every index that is a multiple of 4, working from the end so
		/// earlier positions stay valid. For example, "0123456789ABCDEF" becomes "0123 4567 89AB
		/// CDEF". Strings of four characters or fewer are returned unchanged.
		/// </summary>
		public string FormatFriendCode(string playerID)
		{
			string code = playerID;
			for (int i = (code.Length - 1); i >= 4; i--)
			{
				if (i % 4 == 0)
				{
					code = code.Insert(i, " ");
				}
			}

			return code;
		}

		private void OnFriendPressed(ProfileData profileData)
		{
			GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);
			OnFriendSelected.SafeInvoke(profileData);
		}

		/// <summary>
		/// For example, 16 hex characters shown as 19 with spaces pass only if TrimSpaces has
		/// removed the inner spaces.
		/// </summary>
		private void ValidateAddButton()
		{
			string friendCode            = m_inputField.text.TrimSpaces();
			m_addFriendButton.interactable = (k_minFriendCodeLength <= friendCode.Length) && (friendCode.Length <= k_maxFriendCodeLength);
		}
	}
}
