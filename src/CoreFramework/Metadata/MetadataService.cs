/*
 * Creates and caches one loader per metadata type. The first request for a type scans this
 * assembly for a concrete MetadataLoader<T> subclass, builds it through its parameterless
 * constructor and initialises it. Later requests return that same instance.
 */
using System;
using System.Collections.Generic;

namespace CoreFramework
{
	/// <summary>
	/// Gives the loader of each metadata type: the MetadataLoader subclass of the game for that type, created once
	/// </summary>
	public sealed class MetadataService : Service
	{
		private readonly Dictionary<Type, object> m_loaders = new Dictionary<Type, object>();

		public MetadataLoader<T> GetLoader<T>() where T : class, IMetaDataSerializable, new()
		{
			object loader;
			if (!m_loaders.TryGetValue(typeof(T), out loader))
			{
				MetadataLoader<T> newLoader = (MetadataLoader<T>)Activator.CreateInstance(FindLoaderType<T>());
				// The loader is cached before Initialise runs, so a lookup of the same type during
				// its loading gets this instance rather than a second one.
				m_loaders.Add(typeof(T), newLoader);
				newLoader.Initialise();
				loader = newLoader;
			}

			return (MetadataLoader<T>)loader;
		}

		private static Type FindLoaderType<T>() where T : class, IMetaDataSerializable, new()
		{
			foreach (Type type in typeof(MetadataService).Assembly.GetTypes())
			{
				if (!type.IsAbstract && typeof(MetadataLoader<T>).IsAssignableFrom(type))
				{
					return type;
				}
			}

			throw new InvalidOperationException("No metadata loader for " + typeof(T).Name);
		}
	}
}
