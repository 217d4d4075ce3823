/*
 * Keeps the player's friend list, incoming friend requests and the IDs of players sent game
 * invites, and saves them through Serialize and Deserialize. RetrieveFriendsProfile is the main
 * path: when online and the cache is empty, dirty or a refresh is forced, it fetches the PlayFab
 * friend list. Cached profiles that are still fresh are kept, and full account info is fetched
 * only for the rest. RefreshProfiles then splits the merged set into friends and requests and
 * raises OnFriendsRefreshed. The friend actions go through CallCloudScript, and each success sets
 * m_dirty so that the next retrieval refetches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreFramework.Json;
using CoreFramework;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace FrameworkOverlay
{
	public class FriendsService : Service, ISavable
	{
		private const string k_keyFriends         = "Friends";
		private const string k_keyFriendsRequests = "FriendsRequests";
		private const string k_keyInvitedFriends  = "InvitedFriends";
		
		public event Action OnFriendsRefreshed;

		private LoginService       m_loginService;
		private ProfileService     m_profileService;
		private ConnectionService  m_connectionService;
		private UserMessageService m_userMessageService;

		private SettingsService m_settingsService;
		
		private List<ProfileData> m_friendProfiles = new List<ProfileData>();
		private List<ProfileData> m_friendRequests = new List<ProfileData>();
		private List<string>      m_invitedFriends = new List<string>();

		/// <summary>
		/// Two days by default; OnCompleteInitialisation replaces it with the settings value in
		/// hours when a SettingsService exists.
		/// </summary>
		private TimeSpan m_friendCachingPeriod = new TimeSpan(2, 0, 0, 0);
		/// <summary>
		/// Starts true, so the first online RetrieveFriendsProfile always fetches. A successful
		/// cloud script call or a Facebook login change sets it again.
		/// </summary>
		private bool     m_dirty               = true;

		public override void OnCompleteInitialisation()
		{
			m_connectionService    = GlobalDirector.Service<ConnectionService>();
			m_profileService       = GlobalDirector.Service<ProfileService>();
			m_userMessageService   = GlobalDirector.Service<UserMessageService>();
			m_loginService = GlobalDirector.Service<LoginService>();
			m_loginService.OnFacebookLoginChanged += OnFacebookLoginChanged;

			m_settingsService = GlobalDirector.Service<SettingsService>();
			if (m_settingsService != null)
			{
				m_friendCachingPeriod = TimeSpan.FromHours(m_settingsService.m_friendCachingHours);
			}

			this.RegisterCaching();
		}

		public object Serialize()
		{
			JsonDictionary payload = new JsonDictionary()
			{
				{k_keyFriends, JsonWrapper.SerializeListOfSerializables(m_friendProfiles)},
				{k_keyFriendsRequests, JsonWrapper.SerializeListOfSerializables(m_friendRequests)},
				{k_keyInvitedFriends, JsonWrapper.SerializeListOfTypes(m_invitedFriends)}
			};
			return payload;
		}

		/// <summary>
		/// Each key is optional. A missing key leaves the matching list as it was, so older saved
		/// payloads still load.
		/// </summary>
		public void Deserialize(object data)
		{
			var payload = JsonWrapper.AsDictionary(data);
			if (payload.ContainsKey(k_keyFriends))
			{
				m_friendProfiles = JsonWrapper.AsListOfSerializables<ProfileData>(JsonWrapper.GetValue(payload, k_keyFriends));
			}
			if (payload.ContainsKey(k_keyFriendsRequests))
			{
				m_friendRequests = JsonWrapper.AsListOfSerializables<ProfileData>(JsonWrapper.GetValue(payload, k_keyFriendsRequests));
			}
			if (payload.ContainsKey(k_keyInvitedFriends))
			{
				m_invitedFriends = JsonWrapper.AsList<string>(JsonWrapper.GetValue(payload, k_keyInvitedFriends));
			}
		}
		
		public bool IsInvited(string playerID)
		{
			return m_invitedFriends.Contains(playerID);
		}

		public bool HasFriendRequests()
		{
			return m_friendRequests.Count > 0;
		}

		/// <summary>
		/// Returns a copy, so callers can change it without touching the cached list.
		/// </summary>
		public List<ProfileData> GetFriendRequests()
		{
			return new List<ProfileData>(m_friendRequests);
		}

		public List<ProfileData> GetCachedProfiles()
		{
			return new List<ProfileData>(m_friendProfiles);
		}

		/// <summary>
		/// The lambda ignores its arguments and searches m_friendProfiles, which RefreshProfiles
		/// has already rebuilt by then. It passes null when no friend has this ID, and requests are
		/// never searched.
		/// </summary>
		public void RetrieveProfileData(string playerID, Action<ProfileData> callback)
		{
			RetrieveFriendsProfile((profiles, requests) =>
			{
				ProfileData profile = null;
				foreach (var friendProfile in m_friendProfiles)
				{
					if (friendProfile.m_playfabID == playerID)
					{
						profile = friendProfile;
						break;
					}
				}
				callback.SafeInvoke(profile);
			});
		}
		
		public void RetrieveFriendsProfileForCurrentGame(Action<List<ProfileData>> callback, bool forceRefresh = false)
		{
			RetrieveFriendsProfile(GameSettings.Instance().m_gameID, callback, forceRefresh);
		}

		/// <summary>
		/// Narrows the friend list to the profiles whose IsPlaying reports the given game. Friend
		/// requests are dropped.
		/// </summary>
		public void RetrieveFriendsProfile(string gameID, Action<List<ProfileData>> callback, bool forceRefresh = false)
		{
			RetrieveFriendsProfile((friends, friendRequests) => 
			{
				var gameProfiles = new List<ProfileData>(friends.Count);
				foreach (var profile in friends)
				{
					if (profile.IsPlaying(gameID))
					{
						gameProfiles.Add(profile);
					}
				}
				callback.SafeInvoke(gameProfiles);
			}, forceRefresh);
		}

		/// <summary>
		/// Every branch ends in the callback, whether offline, a cache hit, a fetch error or a
		/// completed fetch. An error returns the cache unchanged and leaves m_dirty as it was.
		/// </summary>
		public void RetrieveFriendsProfile(Action<List<ProfileData>, List<ProfileData>> callback, bool forceRefresh = false)
		{
			if (m_connectionService.m_isOnline)
			{
				if ((m_friendProfiles.Count == 0) || m_dirty || forceRefresh)
				{
					GetFriendsListRequest request = new GetFriendsListRequest();
					request.IncludeFacebookFriends = m_loginService.IsFacebookLogin();

					// The snapshot holds both friends and requests, so both are checked against
					// the server list below.
					List<ProfileData> cachedProfiles = new List<ProfileData>(m_friendProfiles);
					cachedProfiles.AddRange(m_friendRequests);

					PlayFabClientAPI.GetFriendsList(request, result =>
					{
						List<FriendInfo> friends = new List<FriendInfo>(result.Friends);

						// Iterates a copy because matched or stale entries are removed from
						// cachedProfiles inside the loop.
						List<ProfileData> cachedProfilesToRemove = new List<ProfileData>(cachedProfiles);
						foreach (var cachedProfile in cachedProfilesToRemove)
						{
							bool foundMatch = false;
							foreach (var friend in friends)
							{
								if (cachedProfile.m_playfabID == friend.FriendPlayFabId)
								{
									foundMatch = true;
									bool pending = cachedProfile.m_tags.Contains(ProfileStates.k_pending);
									bool isRequest = cachedProfile.m_tags.Contains(ProfileStates.k_request);
									// Pending and request entries are always refetched, as are
									// entries past the caching period. For example, with a 24-hour
									// period, a profile retrieved 30 hours ago is dropped and
									// fetched again. A fresh entry is kept, and its friend is
									// removed from the fetch list instead.
									if (pending || isRequest || (cachedProfile.m_lastRetrieved + m_friendCachingPeriod <= DateTime.Now))
									{
										cachedProfiles.Remove(cachedProfile);
									}
									else
									{
										// Changes the list being enumerated. The break right after
										// stops the enumeration before it can fail.
										friends.Remove(friend);
									}

									break;
								}
							}

							// Cached profiles no longer on the server list are dropped, for
							// example removed friends.
							if (!foundMatch)
							{
								cachedProfiles.Remove(cachedProfile);
							}
						}

						// Every server friend was satisfied from the cache, so no account info
						// requests are needed.
						if (friends.Count == 0)
						{
							RefreshProfiles(cachedProfiles);
							m_dirty = false;
							this.Save();
							callback.SafeInvoke(m_friendProfiles, m_friendRequests);
						}
						else
						{
							foreach (var friend in friends)
							{
								m_profileService.RetrieveAccountInfo(friend.FriendPlayFabId, (profileData) =>
								{
									profileData.m_lastRetrieved = DateTime.Now;
									profileData.SetTags(friend.Tags);
									cachedProfiles.Add(profileData);

									profileData.SetFacebookData(friend.FacebookInfo?.FacebookId, friend.FacebookInfo?.FullName, () =>
									{
										// Completion is detected by count rather than by a
										// counter. Kept cache entries plus fetched profiles must
										// equal the server list size. For example, with 5 friends
										// and 3 kept, this fires after the second fetched
										// profile's Facebook data arrives.
										if (cachedProfiles.Count == result.Friends.Count)
										{
											RefreshProfiles(cachedProfiles);
											m_dirty = false;
											this.Save();
											callback.SafeInvoke(m_friendProfiles, m_friendRequests);
										}
									});

								});
							}
						}
					}, (error) =>
					{
						callback.SafeInvoke(m_friendProfiles, m_friendRequests);
					});
				}
				else
				{
					callback.SafeInvoke(m_friendProfiles, m_friendRequests);
				}
			}
			else
			{
				callback.SafeInvoke(m_friendProfiles, m_friendRequests);
			}
		}

		public ProfileData GetFriendProfile(string playerID)
		{
			ProfileData profileData = null;
			foreach (var friendProfile in m_friendProfiles)
			{
				if (friendProfile.m_playfabID == playerID)
				{
					profileData = friendProfile;
				}
			}

			return profileData;
		}

		public void AddFriend(string playerID, Action<bool> callback)
		{
			// Rejects an empty ID and the player's own ID. An ID already in the friend list also
			// returns false, with no server call.
			if ((playerID != string.Empty) && (playerID != m_loginService.m_playFabID))
			{
				bool alreadyFriend = false;
				foreach (var friendProfile in m_friendProfiles)
				{
					if (friendProfile.m_playfabID == playerID)
					{
						alreadyFriend = true;
						break;
					}
				}

				if (!alreadyFriend)
				{
					CallCloudScript("makeFriendRequest", playerID, callback);
				}
				else
				{
					callback.SafeInvoke(false);
				}
			}
			else
			{
				callback.SafeInvoke(false);
			}
		}

		public void AcceptFriend(string playerID, Action<bool> callback = null)
		{
			CallCloudScript("acceptFriendRequest", playerID, callback);
		}
		
		public void RefuseFriend(string playerID, Action<bool> callback = null)
		{
			CallCloudScript("refuseFriendRequest", playerID, callback);
		}
		
		public void RemoveFriend(string playerID, Action<bool> callback = null)
		{
			CallCloudScript("removeFriend", playerID, callback);
		}

		/// <summary>
		/// Records the invite and saves only after the message is sent successfully. If the factory
		/// returns no event data, it reports failure without sending.
		/// </summary>
		public void SendInvite(string playerID, Action<bool> callback = null)
		{
			Dictionary<string, object> eventData = GlobalDirector.Factory<UserMessageFactory>().CreateGameInvite();
			if (eventData != null)
			{
				m_userMessageService.SendMessage(playerID, UserMessageIdentifiers.k_typeInvite, eventData, (success) =>
				{
					if (success)
					{
						m_invitedFriends.Add(playerID);
						this.Save();
					}

					callback.SafeInvoke(success);
				});
			}
			else
			{
				callback.SafeInvoke(false);
			}
		}

		/// <summary>
		/// Asks ConnectionService to connect first, then checks m_isOnline inside the continuation.
		/// Offline, an error and a failed script result all report false.
		/// </summary>
		private void CallCloudScript(string functionName, string playerID, Action<bool> callback)
		{
			m_connectionService.RequestConnect(() =>
			{
				if (m_connectionService.m_isOnline)
				{
					PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
					{
						FunctionName = functionName,
						FunctionParameter = new
						{
							playerID = playerID
						},
						GeneratePlayStreamEvent = true
					}, (result) =>
					{
						bool success = result.IsSuccess();
						// The OR assignment marks the cache dirty on success but never clears a
						// dirty flag that is already set.
						m_dirty      |= success;
						callback.SafeInvoke(success);

					}, (error) =>
					{
						Debug.LogErrorFormat("Error while calling {0}: {1}", functionName, error.ErrorMessage);
						callback.SafeInvoke(false);
					});
				}
				else
				{
					callback.SafeInvoke(false);
				}
			});
		}

		/// <summary>
		/// Profiles tagged as requests go to m_friendRequests. Everything else, including pending
		/// ones, counts as a friend.
		/// </summary>
		private void RefreshProfiles(List<ProfileData> profiles)
		{
			m_friendProfiles.Clear();
			m_friendRequests.Clear();
			foreach (var profileData in profiles)
			{
				if (profileData.m_tags.Contains(ProfileStates.k_request))
				{
					m_friendRequests.Add(profileData);
				}
				else
				{
					m_friendProfiles.Add(profileData);
				}
			}
			
			OnFriendsRefreshed.SafeInvoke();
		}
		
		private void OnFacebookLoginChanged()
		{
			m_dirty = true;
		}
	}
}
