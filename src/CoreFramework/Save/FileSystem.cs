/*
 * Maps a relative path onto the persistent data folder or the temporary cache folder, then reads,
 * writes or deletes the file there. The Async methods do their work synchronously and invoke the
 * callback before they return. The write methods create any missing parent folders first.
 */
using System;
using System.IO;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// Reads and writes the game's files; paths are relative to a location on the device
	/// </summary>
	public static class FileSystem
	{
		public enum Location
		{
			Persistent,
			Cache
		}

		public static string GetAbsolutePath(string path, Location location)
		{
			// Any location other than Cache resolves to the persistent data folder; Path.Combine
			// returns path unchanged when it is already absolute.
			string root = location == Location.Cache ? Application.temporaryCachePath : Application.persistentDataPath;
			return Path.Combine(root, path);
		}

		public static bool DoesFileExist(string path, Location location)
		{
			return File.Exists(GetAbsolutePath(path, location));
		}

		/// <summary>
		/// The file's text, or null when there is no such file
		/// </summary>
		public static string ReadTextFile(string path, Location location)
		{
			string absolutePath = GetAbsolutePath(path, location);
			return File.Exists(absolutePath) ? File.ReadAllText(absolutePath) : null;
		}

		public static void ReadTextFileAsync(string path, Location location, Action<string> callback)
		{
			callback.SafeInvoke(ReadTextFile(path, location));
		}

		public static void ReadBinaryFileAsync(string path, Location location, Action<byte[]> callback)
		{
			string absolutePath = GetAbsolutePath(path, location);
			// A missing file passes null to the callback instead of throwing.
			callback.SafeInvoke(File.Exists(absolutePath) ? File.ReadAllBytes(absolutePath) : null);
		}

		public static void WriteTextFile(string text, string path, Location location)
		{
			File.WriteAllText(CreateFolderFor(path, location), text);
		}

		public static void WriteTextFileAsync(string text, string path, Location location, Action callback)
		{
			WriteTextFile(text, path, location);
			callback.SafeInvoke();
		}

		public static void WriteBinaryFileAsync(byte[] data, string path, Location location, Action callback)
		{
			File.WriteAllBytes(CreateFolderFor(path, location), data);
			callback.SafeInvoke();
		}

		public static void DeleteFile(string path, Location location)
		{
			string absolutePath = GetAbsolutePath(path, location);
			// Deleting a file that does not exist does nothing.
			if (File.Exists(absolutePath))
			{
				File.Delete(absolutePath);
			}
		}

		private static string CreateFolderFor(string path, Location location)
		{
			string absolutePath = GetAbsolutePath(path, location);
			// CreateDirectory makes every missing folder along the path and does nothing when the
			// folder already exists, so writing into a new subfolder such as Save/ works on first
			// use.
			Directory.CreateDirectory(Path.GetDirectoryName(absolutePath));
			return absolutePath;
		}
	}
}
