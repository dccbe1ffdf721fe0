using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Lists the assets loaded together with a game module.
	/// </summary>
	[CreateAssetMenu(menuName = "Rise of Industry/Asset Manifest")]
	public class AssetManifest : ScriptableObject
	{
		// Don't add: ScriptableObject assets (these belong in loose DLL Resources folders).
		// AudioMixers, ScriptableObjects contain remote references that cannot be cleaned up, easily.
		private static readonly List<Type> _allowedAssetTypes = new List<Type>
		{
			// Media assets
			typeof(AudioClip),
			typeof(GameObject),
			typeof(SVGImporter.SVGAsset)
		};

		/// <summary>
		/// Left null, the manifest always loads; otherwise the module must pass DlcManager.
		/// </summary>
		public GameModule gameModule;

		/// <summary>
		/// Hidden in the inspector, so the list is not edited by hand there.
		/// </summary>
		[HideInInspector]
		public List<UnityEngine.Object> assets = new List<UnityEngine.Object>();
	}
}
