// Stand-in for Unity's UnityEngine.Resources (engine not available here): files under Host.ResourcesPath; placeholder prefabs, blank images and sounds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public sealed class Resources
	{
		private static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>(StringComparer.Ordinal);
		private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>(StringComparer.Ordinal);
		private static readonly Dictionary<string, Sprite> s_sprites = new Dictionary<string, Sprite>(StringComparer.Ordinal);
		private static readonly Dictionary<string, Texture2D> s_textures = new Dictionary<string, Texture2D>(StringComparer.Ordinal);

		private Resources()
		{
		}

		// A ScriptableObject asset, or the file as a TextAsset; null when there is no file.
		public static Object Load(string path)
		{
			string file = FindFile(path);
			if (file == null)
			{
				return null;
			}
			if (s_assets.TryGetValue(file, out Object cached))
			{
				return cached;
			}
			byte[] content = File.ReadAllBytes(file);
			string name = Path.GetFileNameWithoutExtension(file);
			if (string.Equals(Path.GetExtension(file), ".json", StringComparison.OrdinalIgnoreCase))
			{
				ScriptableObject asset = AssetReader.TryRead(content, name);
				if (asset != null)
				{
					s_assets[file] = asset;
					return asset;
				}
			}
			return new TextAsset(content, name);
		}

		public static T Load<T>(string path) where T : Object
		{
			Type type = typeof(T);
			// Unity returns null for a path with no asset, but this stub gives a placeholder
			// prefab for any path, and blank sprites, textures and sounds for those types,
			// whatever is on disk.
			if (type == typeof(GameObject))
			{
				return (T)(Object)Prefab(path);
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				return Prefab(path).GetComponent<T>();
			}
			if (type == typeof(Sprite))
			{
				if (!s_sprites.TryGetValue(path, out Sprite sprite))
				{
					sprite = Placeholders.BlankSprite();
					sprite.m_name = LastSegment(path);
					s_sprites[path] = sprite;
				}
				return (T)(Object)sprite;
			}
			if (type == typeof(Texture2D) || type == typeof(Texture))
			{
				if (!s_textures.TryGetValue(path, out Texture2D texture))
				{
					texture = Placeholders.BlankTexture();
					texture.m_name = LastSegment(path);
					s_textures[path] = texture;
				}
				return (T)(Object)texture;
			}
			if (type == typeof(AudioClip))
			{
				return (T)(Object)new AudioClip { m_name = LastSegment(path) };
			}
			if (type == typeof(TextAsset))
			{
				string file = FindFile(path);
				return file == null ? null : (T)(Object)new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
			}
			return Load(path) as T;
		}

		// Every TextAsset (or ScriptableObject asset of type T) in the folder and its subfolders, in path order.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string folder = FindFolder(path);
			if (folder == null)
			{
				return new T[0];
			}
			List<T> result = new List<T>();
			foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Where(IsResourceFile).OrderBy(f => f, StringComparer.Ordinal))
			{
				// Unity would also return the folder's prefabs, images and other assets of type T,
				// but here only TextAssets and JSON ScriptableObject assets can match.
				if (typeof(T) == typeof(TextAsset))
				{
					result.Add((T)(Object)new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file)));
					continue;
				}
				string relative = Path.GetRelativePath(Host.ResourcesPath, file);
				string assetPath = Path.Combine(Path.GetDirectoryName(relative), Path.GetFileNameWithoutExtension(relative));
				if (Load(assetPath) is T asset)
				{
					result.Add(asset);
				}
			}
			return result.ToArray();
		}

		// The prefab at the path: a placeholder object, the same one for every load of that path, never in a scene.
		internal static GameObject Prefab(string path)
		{
			if (!s_prefabs.TryGetValue(path, out GameObject prefab) || prefab.m_destroyed)
			{
				prefab = new GameObject(LastSegment(path), null, true, true, true);
				s_prefabs[path] = prefab;
			}
			return prefab;
		}

		private static string LastSegment(string path)
		{
			string[] parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
			return parts.Length == 0 ? string.Empty : parts[parts.Length - 1];
		}

		private static bool IsResourceFile(string file)
		{
			return !file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase);
		}

		private static string FindFolder(string path)
		{
			string folder = Host.ResourcesPath;
			foreach (string part in path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				folder = FindEntry(folder, part);
				if (folder == null)
				{
					return null;
				}
			}
			return Directory.Exists(folder) ? folder : null;
		}

		// The file at the path with any extension (the exact name first, then ignoring case, as Unity's lookup does).
		private static string FindFile(string path)
		{
			string[] parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
			{
				return null;
			}
			string folder = FindFolder(string.Join("/", parts, 0, parts.Length - 1));
			if (folder == null)
			{
				return null;
			}
			string name = parts[parts.Length - 1];
			string[] files = Directory.GetFiles(folder).Where(IsResourceFile).OrderBy(f => f, StringComparer.Ordinal).ToArray();
			return files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.Ordinal))
				?? files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
		}

		private static string FindEntry(string folder, string name)
		{
			string exact = Path.Combine(folder, name);
			if (Directory.Exists(exact))
			{
				return exact;
			}
			if (!Directory.Exists(folder))
			{
				return null;
			}
			return Directory.GetDirectories(folder).FirstOrDefault(d => string.Equals(Path.GetFileName(d), name, StringComparison.OrdinalIgnoreCase));
		}
	}
}
