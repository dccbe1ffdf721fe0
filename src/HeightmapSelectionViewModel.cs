/*
 * Lets the player step through heightmap images found in the StreamingAssets Heightmaps folder and
 * previews the chosen one. Entry 0 of the list is null and stands for "no heightmap". Next and
 * Prev wrap the index, write the name into the option value and start an async load. Update turns
 * the finished byte data into a texture and copies the water level into the option value every
 * frame. Textures owned here are destroyed when they are replaced or when this object is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Threading.Tasks;

namespace BelnoTor
{
    public class HeightmapSelectionViewModel : NewGameOptionExpandableViewModel<HeightmapOptionData>
    {
        public GeneralLocalizations localizations;

        public List<string> heightmaps = new List<string>();

        public int selectedHeightmap;

        /// <summary>
        /// Index 0 shows the localized "none" label. Other indexes are clamped into the list's
        /// range before lookup.
        /// </summary>
        public string selectedHeightmapName
        {
            get
            {
                if (selectedHeightmap == 0)
                {
                    return localizations.ui.none;
                }
                return heightmaps[Mathf.Clamp(selectedHeightmap, 0, heightmaps.Count - 1)];
            }
        }

        public UnityEngine.Texture2D selectedHeightmapTexture { get; protected set; }

        /// <summary>
        /// True from the start of an async load until the task completes. Update clears the task
        /// once it has used the result.
        /// </summary>
        public bool isLoadingHeightmap
        {
            get
            {
                return heightmapDataLoadingTask != null && !heightmapDataLoadingTask.IsCompleted;
            }
        }

        public double waterLevel {get; set;}

        private HeightmapImporter heightmapImporter = new HeightmapImporter();
        /// <summary>
        /// Reads and writes the heightmap name stored in the repository's current option value.
        /// </summary>
        public string heightmap
        {
            get
            {
                return optionValue.heightmap;
            }
            set
            {
                optionValue.heightmap = value;
            }
        }

        protected override void Initialize()
        { }

        void Awake()
        {
            // The null entry at index 0 keeps selectedHeightmap 0 as "none". Only .jpg and .png
            // files are taken, listed by name without extension with duplicates removed, so
            // hills.jpg and hills.png give a single "hills" entry.
            string path = System.IO.Path.Combine(Application.streamingAssetsPath, "Heightmaps");

            heightmaps.Add(null);

            if (System.IO.Directory.Exists(path))
            {
                heightmaps.AddRange(System.IO.Directory.GetFiles(path).Where(f => f.EndsWith(".jpg") || f.EndsWith(".png")).Select(System.IO.Path.GetFileNameWithoutExtension).Distinct());
            }           

            // Starts with a water level of 64, which is also pushed to the shaders, and a black
            // 1x1 preview.
            SetWaterLevel(64);
            LoadDefaultTexture();
        }

        void OnDestroy()
        {
            if (selectedHeightmapTexture)
            {
                Destroy(selectedHeightmapTexture);
                selectedHeightmapTexture = null;
            }
        }

        Task<byte[][]> heightmapDataLoadingTask;

        /// <summary>
        /// Uses the first non-null byte array in the task result. If every entry is null, the
        /// preview stays as it was and the task is still dropped. The water level is truncated into
        /// the option value each frame, so 63.7 becomes 63.
        /// </summary>
        void Update()
        {
            if(heightmapDataLoadingTask != null && heightmapDataLoadingTask.IsCompleted)
            {
                var textureData = heightmapDataLoadingTask.Result.FirstOrDefault(d => d != null);
                if(textureData != null)
                {
                    ClearTexture();
                    // A 0x0 texture with no mipmaps and linear color; LoadImage resizes it to the
                    // image's size.
                    selectedHeightmapTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false, true);
                    selectedHeightmapTexture.LoadImage(textureData);
                }
                heightmapDataLoadingTask = null;
            }

            optionValue.waterLevel = (int)waterLevel;
        }

        private void LoadHeightmap()
        {
            // Choosing index 0 drops any pending load and shows the black default. Any other index
            // starts an async load, and the preview changes only when Update sees the task finish.
            if (selectedHeightmap == 0)
            {
                heightmapDataLoadingTask = null;
                LoadDefaultTexture();
            }
            else
            {
                heightmapDataLoadingTask = heightmapImporter.LoadTextureDataAsync(selectedHeightmapName);
                return;
            }
        }

        /// <summary>
        /// Does not clear the property, so every caller assigns a new texture right after calling
        /// this.
        /// </summary>
        protected void ClearTexture()
        {
            if (selectedHeightmapTexture)
            {
                Destroy(selectedHeightmapTexture);
            }
        }

        private void LoadDefaultTexture()
        {
            ClearTexture();
            selectedHeightmapTexture = new UnityEngine.Texture2D(1,1);
            selectedHeightmapTexture.SetPixel(0, 0, Color.black);
            selectedHeightmapTexture.Apply();
        }

        /// <summary>
        /// Wraps past the end back to 0. For example, with three entries (none plus two files),
        /// stepping from 2 goes to 0, which stores a null name.
        /// </summary>
        public void NextHeightmap()
        {
            selectedHeightmap++;
            if (selectedHeightmap >= heightmaps.Count)
            {
                selectedHeightmap = 0;
            }

            heightmap = selectedHeightmap == 0 ? null : selectedHeightmapName;

            LoadHeightmap();
        }

        /// <summary>
        /// Wraps below 0 to the last entry, so with three entries stepping back from 0 lands on 2.
        /// </summary>
        public void PrevHeightmap()
        {
            selectedHeightmap--;
            if (selectedHeightmap < 0)
            {
                selectedHeightmap = heightmaps.Count - 1;
            }

            heightmap = selectedHeightmap == 0 ? null : selectedHeightmapName;

            LoadHeightmap();
        }

        /// <summary>
        /// Sets both global shader values; the world base level is always WorldHeight.GROUND_LEVEL.
        /// </summary>
        public void SetWaterLevel(double level)
        {
            waterLevel = level;
            Shader.SetGlobalFloat("_WaterLevel", (float)waterLevel);
            Shader.SetGlobalFloat("_WorldBaseLevel", WorldHeight.GROUND_LEVEL);
        }
    }
}
