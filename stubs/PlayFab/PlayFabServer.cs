// Stand-in for the PlayFab server itself: accounts, display names, entity files and policies, kept in <DataPath>/playfab.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using UnityEngine;
using UnityEngine.Purchasing;

namespace PlayFab.Internal
{
	internal static class PlayFabServer
	{
		internal const string k_unreachableMessage = "Could not connect";

		internal sealed class Failure : Exception
		{
			public readonly PlayFabError m_error;

			public Failure(PlayFabErrorCode code, string message) : base(message)
			{
				m_error = new PlayFabError { Error = code, ErrorMessage = message };
			}
		}

		private sealed class Account
		{
			public string PlayFabId;
			public string TitlePlayerAccountId;
			public string CustomId;
			public string DisplayName;
			public List<Friend> Friends = new List<Friend>();
		}

		private sealed class Friend
		{
			public string FriendPlayFabId;
			public List<string> Tags = new List<string>();
		}

		private sealed class StoredFile
		{
			public string Checksum;
		}

		private sealed class Entity
		{
			public Dictionary<string, StoredFile> Files = new Dictionary<string, StoredFile>();
			public List<string> PendingUploads = new List<string>();
			public List<EntityPermissionStatement> Policy = new List<EntityPermissionStatement>();
		}

		private sealed class State
		{
			public List<Account> Accounts = new List<Account>();
			public Dictionary<string, Entity> Entities = new Dictionary<string, Entity>();
		}

		private static readonly JsonSerializerOptions s_jsonOptions = new JsonSerializerOptions
		{
			IncludeFields = true,
			WriteIndented = true,
			Converters = { new JsonStringEnumConverter() }
		};

		private static State s_state;
		private static string s_folder;
		private static Account s_loggedIn;

		internal static bool IsLoggedIn
		{
			get { return s_loggedIn != null; }
		}

		internal static TResult Handle<TResult>(bool needsLogin, Func<TResult> handleRequest)
		{
			if (!PlayFabStandIn.Reachable)
			{
				throw new Failure(PlayFabErrorCode.ConnectionError, k_unreachableMessage);
			}
			Load();
			if (needsLogin && s_loggedIn == null)
			{
				throw new Failure(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
			}
			return handleRequest();
		}

		#region Accounts
		internal static LoginResult LoginWithCustomID(LoginWithCustomIDRequest request)
		{
			if (string.IsNullOrEmpty(request.CustomId))
			{
				throw new Failure(PlayFabErrorCode.InvalidParams, "CustomId is required");
			}
			bool created = false;
			Account account = s_state.Accounts.Find(a => a.CustomId == request.CustomId);
			if (account == null)
			{
				if (request.CreateAccount != true)
				{
					throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
				}
				account = AddAccount(NewId(), request.CustomId);
				Save();
				created = true;
			}
			s_loggedIn = account;

			return new LoginResult
			{
				PlayFabId = account.PlayFabId,
				NewlyCreated = created,
				EntityToken = new EntityTokenResponse { Entity = TitlePlayerAccount(account) }
			};
		}

		internal static GetAccountInfoResult GetAccountInfo()
		{
			// Only the display name is filled; PlayFab's answer also holds the player's ID,
			// creation time and linked accounts.
			return new GetAccountInfoResult { AccountInfo = new UserAccountInfo { TitleInfo = new UserTitleInfo { DisplayName = s_loggedIn.DisplayName } } };
		}

		internal static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request)
		{
			// PlayFab also refuses names outside 3 to 25 characters; here any length passes and
			// only a name held by another account is refused.
			string name = request.DisplayName;
			if (s_state.Accounts.Exists(a => a != s_loggedIn && a.DisplayName == name))
			{
				throw new Failure(PlayFabErrorCode.NameNotAvailable, "Name not available");
			}
			s_loggedIn.DisplayName = name;
			Save();
			return new UpdateUserTitleDisplayNameResult();
		}

		internal static GetFriendsListResult GetFriendsList()
		{
			List<FriendInfo> friends = new List<FriendInfo>();
			foreach (Friend friend in s_loggedIn.Friends)
			{
				// Only ID and tags are copied; PlayFab also gives the friend's display name and,
				// when asked, Facebook info.
				friends.Add(new FriendInfo { FriendPlayFabId = friend.FriendPlayFabId, Tags = new List<string>(friend.Tags) });
			}
			return new GetFriendsListResult { Friends = friends };
		}

		// The server's friend functions are not rebuilt: a test's own call gives the logged-in account a friend, an
		// account of the server (tag "request": that account asks to be the player's friend).
		internal static void AddFriend(string friendPlayFabId, string[] tags)
		{
			Load();
			if (!s_state.Accounts.Exists(a => a.PlayFabId == friendPlayFabId))
			{
				AddAccount(friendPlayFabId, friendPlayFabId);
			}
			s_loggedIn.Friends.Add(new Friend { FriendPlayFabId = friendPlayFabId, Tags = new List<string>(tags) });
			Save();
		}

		private static Account AddAccount(string playFabId, string customId)
		{
			Account account = new Account { PlayFabId = playFabId, TitlePlayerAccountId = NewId(), CustomId = customId };
			s_state.Accounts.Add(account);
			s_state.Entities.Add(EntityName(EntityTypes.master_player_account, account.PlayFabId), new Entity());
			s_state.Entities.Add(EntityName(EntityTypes.title_player_account, account.TitlePlayerAccountId), new Entity());
			return account;
		}

		private static EntityKey TitlePlayerAccount(Account account)
		{
			return new EntityKey { Id = account.TitlePlayerAccountId, Type = EntityTypes.title_player_account };
		}

		private static string NewId()
		{
			string id;
			do
			{
				id = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
			}
			while (s_state.Accounts.Exists(a => a.PlayFabId == id || a.TitlePlayerAccountId == id));
			return id;
		}
		#endregion

		#region Cloud Script
		// The game's server functions are not rebuilt: the call is recorded as the server receives it, with no result.
		internal static ExecuteCloudScriptResult ExecuteCloudScript(ExecuteCloudScriptRequest request)
		{
			string call = request.FunctionName + " " + JsonSerializer.Serialize(request.FunctionParameter);
			PlayFabStandIn.CloudScriptCalls.Add(call);
			Debug.Log("PlayFab cloud script: " + call);
			return new ExecuteCloudScriptResult();
		}
		#endregion

		#region Title
		internal static Dictionary<string, string> TitleFileSection(string section, List<string> keys)
		{
			string path = Path.Combine(AppContext.BaseDirectory, "PlayFab", "PlayFabTitle.json");
			Dictionary<string, string> data = new Dictionary<string, string>();
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
			{
				JsonElement values;
				if (document.RootElement.TryGetProperty(section, out values))
				{
					foreach (JsonProperty value in values.EnumerateObject())
					{
						if (keys == null || keys.Count == 0 || keys.Contains(value.Name))
						{
							data[value.Name] = value.Value.GetString();
						}
					}
				}
			}
			return data;
		}
		#endregion

		#region Entities
		internal static SetEntityProfilePolicyResponse SetProfilePolicy(SetEntityProfilePolicyRequest request)
		{
			Entity entity = OwnEntity(request.Entity);
			if (request.Statements == null)
			{
				throw new Failure(PlayFabErrorCode.InvalidParams, "Statements are required");
			}
			entity.Policy = new List<EntityPermissionStatement>(request.Statements);
			Save();
			return new SetEntityProfilePolicyResponse();
		}

		internal static InitiateFileUploadsResponse InitiateFileUploads(InitiateFileUploadsRequest request)
		{
			EntityKey key = KeyOrCaller(request.Entity);
			Entity entity = OwnFiles(key, request.FileNames);
			if (entity.PendingUploads.Count > 0)
			{
				throw new Failure(PlayFabErrorCode.EntityFileOperationPending, "A file operation is already pending for this entity");
			}
			List<UploadInfo> uploads = new List<UploadInfo>();
			foreach (string fileName in request.FileNames)
			{
				string pendingPath = PendingPath(key, fileName);
				Directory.CreateDirectory(Path.GetDirectoryName(pendingPath));
				File.Delete(pendingPath);
				entity.PendingUploads.Add(fileName);
				// PlayFab hands out storage upload addresses; here the URL is a file URI of the
				// pending path, so SimplePutCall's PUT is a local write.
				uploads.Add(new UploadInfo { UploadUrl = new Uri(pendingPath).AbsoluteUri });
			}
			Save();
			return new InitiateFileUploadsResponse { UploadDetails = uploads };
		}

		internal static FinalizeFileUploadsResponse FinalizeFileUploads(FinalizeFileUploadsRequest request)
		{
			EntityKey key = KeyOrCaller(request.Entity);
			Entity entity = OwnFiles(key, request.FileNames);
			CheckPending(entity, request.FileNames);
			foreach (string fileName in request.FileNames)
			{
				if (!File.Exists(PendingPath(key, fileName)))
				{
					throw new Failure(PlayFabErrorCode.InvalidParams, fileName + " was not uploaded");
				}
			}
			foreach (string fileName in request.FileNames)
			{
				string path = FilePath(key, fileName);
				File.Move(PendingPath(key, fileName), path, true);
				entity.Files[fileName] = new StoredFile { Checksum = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(path))).ToLowerInvariant() };
				entity.PendingUploads.Remove(fileName);
			}
			Save();
			return new FinalizeFileUploadsResponse();
		}

		internal static AbortFileUploadsResponse AbortFileUploads(AbortFileUploadsRequest request)
		{
			EntityKey key = KeyOrCaller(request.Entity);
			Entity entity = OwnFiles(key, request.FileNames);
			CheckPending(entity, request.FileNames);
			foreach (string fileName in request.FileNames)
			{
				File.Delete(PendingPath(key, fileName));
				entity.PendingUploads.Remove(fileName);
			}
			Save();
			return new AbortFileUploadsResponse();
		}

		private static void CheckPending(Entity entity, List<string> fileNames)
		{
			foreach (string fileName in fileNames)
			{
				if (!entity.PendingUploads.Contains(fileName))
				{
					throw new Failure(PlayFabErrorCode.InvalidParams, "No upload is pending for " + fileName);
				}
			}
		}

		internal static GetFilesResponse GetFiles(GetFilesRequest request)
		{
			EntityKey key = KeyOrCaller(request.Entity);
			Entity entity = FindEntity(key);
			Dictionary<string, GetFileMetadata> metadata = new Dictionary<string, GetFileMetadata>();
			foreach (KeyValuePair<string, StoredFile> file in entity.Files)
			{
				// Download URLs are file URIs; PlayFab's metadata also gives each file's size and
				// time of change.
				metadata.Add(file.Key, new GetFileMetadata { Checksum = file.Value.Checksum, DownloadUrl = new Uri(FilePath(key, file.Key)).AbsoluteUri });
			}
			return new GetFilesResponse { Metadata = metadata };
		}

		// No entity given: the caller's own title player account, as PlayFab does.
		private static EntityKey KeyOrCaller(EntityKey key)
		{
			return key ?? TitlePlayerAccount(s_loggedIn);
		}

		private static Entity FindEntity(EntityKey key)
		{
			if (key == null || key.Type == null || string.IsNullOrEmpty(key.Id))
			{
				throw new Failure(PlayFabErrorCode.InvalidParams, "Entity Id and Type are required");
			}
			Entity entity;
			if (!s_state.Entities.TryGetValue(EntityName(key.Type.Value, key.Id), out entity))
			{
				throw new Failure(PlayFabErrorCode.AccountNotFound, "Entity not found: " + EntityName(key.Type.Value, key.Id));
			}
			return entity;
		}

		// Only the logged-in player changes the profile of his own entities.
		private static Entity OwnEntity(EntityKey key)
		{
			Entity entity = FindEntity(key);
			string ownId = key.Type == EntityTypes.master_player_account ? s_loggedIn.PlayFabId : s_loggedIn.TitlePlayerAccountId;
			if (key.Id != ownId)
			{
				throw new Failure(PlayFabErrorCode.NotAuthorized, "Not authorized to change " + EntityName(key.Type.Value, key.Id));
			}
			return entity;
		}

		// The logged-in player's own entity, whose files those names may be.
		private static Entity OwnFiles(EntityKey key, List<string> fileNames)
		{
			Entity entity = OwnEntity(key);
			if (fileNames == null || fileNames.Count == 0)
			{
				throw new Failure(PlayFabErrorCode.InvalidParams, "FileNames are required");
			}
			foreach (string fileName in fileNames)
			{
				if (string.IsNullOrEmpty(fileName) || fileName != Path.GetFileName(fileName) || fileName == "." || fileName == "..")
				{
					throw new Failure(PlayFabErrorCode.InvalidParams, "Invalid file name: " + fileName);
				}
			}
			return entity;
		}

		private static string EntityName(EntityTypes type, string id)
		{
			return type + "!" + id;
		}

		private static string FilePath(EntityKey key, string fileName)
		{
			return Path.Combine(s_folder, "files", key.Type.Value.ToString(), key.Id, fileName);
		}

		private static string PendingPath(EntityKey key, string fileName)
		{
			return Path.Combine(s_folder, "files", key.Type.Value.ToString(), key.Id, "pending", fileName);
		}
		#endregion

		#region Store
		internal static GetStoreItemsResult GetStoreItems()
		{
			List<StoreItem> store = new List<StoreItem>();
			foreach (ProductCatalogItem item in ProductCatalog.LoadDefaultCatalog().allValidProducts)
			{
				store.Add(new StoreItem { ItemId = item.id, VirtualCurrencyPrices = new Dictionary<string, uint> { { "RM", (uint)(item.price * 100) } } });
			}
			return new GetStoreItemsResult { Store = store };
		}

		internal static TResult ValidateReceipt<TResult>(TResult result)
		{
			if (!PlayFabStandIn.ReceiptsAccepted)
			{
				throw new Failure(PlayFabErrorCode.InvalidReceipt, "Receipt is invalid");
			}
			// On success PlayFab also grants the bought items to the player; here the empty result
			// comes back and nothing changes.
			return result;
		}
		#endregion

		#region Storage
		private static void Load()
		{
			if (s_state != null)
			{
				return;
			}
			s_folder = Path.GetFullPath(Path.Combine(Host.DataPath, "playfab"));
			string path = Path.Combine(s_folder, "server.json");
			s_state = File.Exists(path)
				? JsonSerializer.Deserialize<State>(File.ReadAllText(path), s_jsonOptions)
				: new State();
		}

		private static void Save()
		{
			Directory.CreateDirectory(s_folder);
			string path = Path.Combine(s_folder, "server.json");
			string temporaryPath = path + ".tmp";
			File.WriteAllText(temporaryPath, JsonSerializer.Serialize(s_state, s_jsonOptions));
			File.Move(temporaryPath, path, true);
		}
		#endregion
	}
}
