/*
 * When a building is previewed, this code puts one cube primitive under this object for each tag
 * on each of the prefab's affected tiles that matches targetTag, ignoring case. Each cube is
 * scaled by cubeScale and shifted by cubeOffset. An empty targetTag produces no cubes.
 */
using System;
using UnityEngine;

namespace BelnoTor
{
    public class BuildingPreviewVisualizeTiles : BuildingBehaviour
    {
        public string targetTag;
        public Material material;
        public override bool removeOnPreview => false;

        public Vector3 cubeScale;
        public Vector3 cubeOffset;

        public override void InitializeAsPreview(GameObject prefab, Material replaceMaterial = null)
        {
            if (string.IsNullOrEmpty(targetTag)) return;

            var topology = prefab.GetComponent<BuildingTopology>();
            foreach (var affectedTile in topology.affectedTiles)
            {
                foreach (var tag in affectedTile.tags)
                {
                    // Each matching tag makes its own cube, so a tile that lists the target tag
                    // twice gets two stacked cubes.
                    if (string.Compare(tag, targetTag, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                        cube.transform.parent = transform;
                        cube.transform.rotation = Quaternion.identity;
                        // This sets the world position, not the local one, so the parent's
                        // position is not added. The tile offset's x goes to world X and its y to
                        // world Z.
                        cube.transform.position = new Vector3(affectedTile.offset.x, 0, affectedTile.offset.y) + cubeOffset;
                        cube.transform.localScale = cubeScale;
                        cube.GetComponent<Renderer>().sharedMaterial = material;
                    }
                }
            }
        }
    }
}
