/*
 * For a building being previewed, this builds one visual copy of a vehicle model for each
 * connectivity network its fleets use. Each copy sits at that network's connection point and faces
 * back along the connection. For every JITVehicleFleet, it finds the first
 * BuildingConnectionManager connection for the vehicle's network name. It then copies each
 * MeshRenderer's mesh, material and local transform into a new hierarchy. A pooled set records
 * which networks are done, so two fleets on the same network produce only one copy.
 */
using System.Linq;
using UnityEngine;

namespace BelnoTor
{
    public class ConnectionVisualizer : BuildingBehaviour
    {
        public override bool removeOnPreview => false;
        
        public override void InitializeAsPreview(GameObject prefab, Material replaceMaterial = null)
        {
            var fleets = prefab.GetComponents<JITVehicleFleet>();
            var connections = prefab.GetComponent<BuildingConnectionManager>();

            // If the prefab has no connection manager or no fleets, it logs an error and builds
            // nothing.
            if (connections == null || fleets == null || fleets.Length == 0)
            {
                Debug.LogError($"Connection visualizer script on building without connection manager or fleets {gameObject.name}, prefab: {prefab}");
                return;
            }

            var visualized = HashSetPool<ConnectivityNetwork>.Get();
            
            for (int i = 0; i < fleets.Length; i++)
            {
                var fleet = fleets[i];
                var vehiclePrefab = fleet.vehiclePrefab;

                // Only the first matching connection is shown. A fleet with no connection, or
                // whose connection has no network manager, is skipped.
                var connection = connections.FindConnectionsForNetwork(vehiclePrefab.networkName).FirstOrDefault();
                ConnectivityNetwork networkManager = connection != null ? connection.networkManager : null;
                if (connection != null && networkManager != null && !visualized.Contains(networkManager))
                {
                    var go = new GameObject($"{networkManager.networkName} visualization");
                    // The root takes the vehicle prefab's own scale so the child local transforms
                    // copied below keep their relative size.
                    go.transform.localScale = vehiclePrefab.transform.localScale;

                    var meshRenderers = ListPool<MeshRenderer>.Get();
                    vehiclePrefab.GetComponentsInChildren(meshRenderers);
                    for (int j = 0; j < meshRenderers.Count; j++)
                    {
                        var meshRenderer = meshRenderers[j];
                        var copy = new GameObject(meshRenderer.name);
                        var mf1 = meshRenderer.GetComponent<MeshFilter>();
                        var mf2 = copy.AddComponent<MeshFilter>();
                        
                        var mr1 = meshRenderer.GetComponent<MeshRenderer>();
                        var mr2 = copy.AddComponent<MeshRenderer>();
                        
                        mf2.sharedMesh = mf1.sharedMesh;
                        // If replaceMaterial is given, it overrides every copied material;
                        // otherwise each copy keeps its source renderer's shared material.
                        mr2.sharedMaterial = replaceMaterial ?? mr1.sharedMaterial;
                        
                        copy.transform.parent = go.transform;
                        copy.transform.localPosition = meshRenderer.transform.localPosition;
                        copy.transform.localRotation = meshRenderer.transform.localRotation;
                        copy.transform.localScale = meshRenderer.transform.localScale;
                    }
                    ListPool<MeshRenderer>.Return(meshRenderers);
                    go.transform.parent = transform;
                    // The connection's x and y become local X and Z under this building. Rotation
                    // is set in world space from the inverted connection direction, so the copy
                    // faces back toward the building.
                    go.transform.localPosition = new Vector3(connection.x, 0, connection.y);
                    go.transform.rotation = Tile.GetRotation(Tile.InvertDirection(connection.direction));
                    
                    visualized.Add(networkManager);
                }
            }

            HashSetPool<ConnectivityNetwork>.Return(visualized);
        }

    }
}
