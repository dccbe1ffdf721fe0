/*
 * Optionally replaces generated terrain with heights sampled from a named texture. It records on
 * the blackboard whether a texture loaded, which is what HeightmapImported reads so other terrain
 * operations can skip themselves.
 */
using UnityEngine;

namespace BelnoTor
{
    [CreateAssetMenu(menuName = "Rise of Industry/WG/Operations/Import Heightmap")]
    public class ImportHeightmapWGOperation : WGOperation
    {
        public const string HEIGHTMAP_IMPORTED_BLACKBOARD_ID = "HEIGHTMAP_IMPORTED_BLACKBOARD_ID";
        
        public GeneralLocalizations localizations;
        public string textureName;
        public int maxHeight;
        public int waterLevel;

        /// <summary>
        /// This is the loader behind textureName; an empty name skips loading and leaves no
        /// texture.
        /// </summary>
        HeightmapImporter heightmapImporter = new HeightmapImporter();

        byte[,] _heigtmap;
        Texture2D _texture;

        public override void OnExecuted(WGBlackboard blackboard)
        {
            // The loaded texture exists only for the duration of Execute and is destroyed once the
            // operation finishes.
            if (_texture)
            {
                DestroyImmediate(_texture);
            }

            base.OnExecuted(blackboard);
        }

        public override WGResult Execute(WGBlackboard blackboard)
        {
            _texture = GetHeightmapTexture();

            // The Unity object is converted to bool, which is false when nothing loaded. Later
            // HeightmapImported calls therefore return false in that case.
            blackboard[HEIGHTMAP_IMPORTED_BLACKBOARD_ID] = (bool) _texture;

            if (!_texture)
            {
                return WGResult.Success();
            }

            _heigtmap = new byte[World.Size, World.Size];

            for (var y = 0; y < World.Size; y++)
            {
                for (var x = 0; x < World.Size; x++)
                {
                    Color c;
                    // The texture is sampled bilinearly at the tile's fraction of the world size,
                    // so any texture resolution maps onto the full world.
                    c = _texture.GetPixelBilinear((float) x / World.Size, (float) y / World.Size);

                    // Gray values are offset by waterLevel and scaled by maxHeight/255. For
                    // example, gray 0.5, waterLevel 100 and maxHeight 50 give (127.5 − 100) / 255
                    // × 50 ≈ 5.4.
                    var height = (c.grayscale * 255 - waterLevel) / 255f * maxHeight;

                    // The rounded value is shifted up by 12 before the byte cast, so the example
                    // above stores 17.
                    _heigtmap[x, y] = (byte) (12 + Mathf.RoundToInt(height));
                }
            }

            for (var y = 0; y < World.Size; y++)
            {
                for (var x = 0; x < World.Size; x++)
                {
                    world.height.SetEdgeHeight(x, y, _heigtmap[x, y]);
                }
            }

            for (var i = 0; i < World.SizeIndex; i++)
            {
                world.biomes.biomes[i] = Biome.GRASS;
            }

            return WGResult.Success();
        }

        Texture2D GetHeightmapTexture()
        {
            if (string.IsNullOrEmpty(textureName))
            {
                return null;
            }

            return heightmapImporter.LoadTexture(textureName);
        }

        public static bool HeightmapImported(WGBlackboard blackboard)
        {
            bool imported;
            // This returns false when the key is absent, so it is safe to call before the import
            // step has run.
            return blackboard.TryGetValue(HEIGHTMAP_IMPORTED_BLACKBOARD_ID, out imported) && imported;
        }
    }
}
