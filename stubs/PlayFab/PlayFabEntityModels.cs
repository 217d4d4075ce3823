// Stand-in for the PlayFab SDK's entity API models (PlayFab.EntityModels, 2018-era SDK shapes).
using System.Collections.Generic;

namespace PlayFab.EntityModels
{
	/// <summary>
	/// PlayFab's enum also has title, character, group and other kinds; this stub keeps two.
	/// </summary>
	public enum EntityTypes
	{
		master_player_account,
		title_player_account
	}

	public enum EffectType
	{
		/// <summary>
		/// PlayFab also has Deny.
		/// </summary>
		Allow
	}

	public class EntityKey
	{
		public string Id;
		public EntityTypes? Type;
	}

	public class EntityPermissionStatement
	{
		public string Action;
		public object Condition;
		public EffectType Effect;
		public object Principal;
		public string Resource;
	}

	public class SetEntityProfilePolicyRequest
	{
		public EntityKey Entity;
		public List<EntityPermissionStatement> Statements;
	}

	public class SetEntityProfilePolicyResponse
	{
	}

	public class InitiateFileUploadsRequest
	{
		public EntityKey Entity;
		public List<string> FileNames;
	}

	public class InitiateFileUploadsResponse
	{
		public List<UploadInfo> UploadDetails;
	}

	public class UploadInfo
	{
		public string UploadUrl;
	}

	public class AbortFileUploadsRequest
	{
		public EntityKey Entity;
		public List<string> FileNames;
	}

	public class AbortFileUploadsResponse
	{
	}

	public class FinalizeFileUploadsRequest
	{
		public EntityKey Entity;
		public List<string> FileNames;
	}

	public class FinalizeFileUploadsResponse
	{
	}

	public class GetFilesRequest
	{
		public EntityKey Entity;
	}

	public class GetFilesResponse
	{
		public Dictionary<string, GetFileMetadata> Metadata;
	}

	public class GetFileMetadata
	{
		public string Checksum;
		public string DownloadUrl;
	}
}
