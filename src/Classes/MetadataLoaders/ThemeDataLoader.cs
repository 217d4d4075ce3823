/*
 * Loads every ThemeData entry from "Metadata/Themes/" when the loader initialises.
 */
namespace TelmeLor
{
	#region Includes

	using CoreFramework;
	using UnityEngine;

	#endregion

	public sealed class ThemeDataLoader : MetadataLoader<ThemeData>
	{
		private const string k_metadataFolder = "Metadata/Themes/";
		protected override void Init()
		{
			m_dataPath = k_metadataFolder;
			m_loaderBehaviour = LoaderBehaviour.LoadAllAtInit;
		}
	}

}
