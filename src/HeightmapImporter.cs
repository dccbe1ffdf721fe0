using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// Reads heightmap images (.png or .jpg) by name from the StreamingAssets/Heightmaps folder, or
	/// from a file path.
	/// </summary>
	public class HeightmapImporter
	{
		private static readonly string[] Extensions = {".png", ".jpg"};

		/// <summary>
		/// Null when no readable image has that name.
		/// </summary>
		public Texture2D LoadTexture(string name)
		{
			foreach (byte[] data in LoadTextureData(name))
			{
				if (data == null)
				{
					continue;
				}

				var texture = new Texture2D(0, 0, TextureFormat.ARGB32, false, true);
				if (texture.LoadImage(data))
				{
					// Sampling at the map's edges must not blend in the opposite edge.
					texture.wrapMode = TextureWrapMode.Clamp;
					return texture;
				}

				Object.DestroyImmediate(texture);
			}

			return null;
		}

		/// <summary>
		/// The file contents for each candidate file of the name, null where the file is missing.
		/// </summary>
		public Task<byte[][]> LoadTextureDataAsync(string name)
		{
			return Task.Run(() => LoadTextureData(name));
		}

		private byte[][] LoadTextureData(string name)
		{
			string[] candidates = GetCandidatePaths(name);
			var result = new byte[candidates.Length][];
			for (int i = 0; i < candidates.Length; i++)
			{
				if (File.Exists(candidates[i]))
				{
					result[i] = File.ReadAllBytes(candidates[i]);
				}
			}

			return result;
		}

		private static string[] GetCandidatePaths(string name)
		{
			string folder = System.IO.Path.Combine(Application.streamingAssetsPath, "Heightmaps");
			var candidates = new string[Extensions.Length + 1];
			candidates[0] = name;
			for (int i = 0; i < Extensions.Length; i++)
			{
				candidates[i + 1] = System.IO.Path.Combine(folder, name + Extensions[i]);
			}

			return candidates;
		}
	}
}
