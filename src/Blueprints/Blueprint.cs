/*
 * Turns a player's selection into a serializable blueprint snapshot. Create first initialises the
 * shared static positionsCalculator from the selection, then lets the selection compute its width
 * and height around the calculator's central position. Buildings, their allowed modules,
 * connectivity tiles and bridges are then copied, with every position re-expressed through that
 * calculator. Because the calculator is a single static instance, every GetPosition call reflects
 * whichever selection was passed to Init most recently.
 */
using System;
using System.Collections.Generic;
using BelnoTor;
using UnityEngine;

namespace Blueprints
{
    [Serializable]
    public class Blueprint
    {
        /// <summary>
        /// Starts at "New Blueprint" and changes only through SetName, because the public name
        /// property has no setter.
        /// </summary>
        private string _name = "New Blueprint";
        public string name
        {
            get { return _name; }
        }
        public string costString = "0$";

        public bool isInTheWorkshop;
        public ulong workshopId;
        public bool isLoadedFromWorkshop;

        public int width;
        public int height;

        /// <summary>
        /// The list references are readonly, but Create fills their contents in the same order as
        /// the source selection's lists.
        /// </summary>
        public readonly List<BlueprintBuildingData> buildingsData = new List<BlueprintBuildingData>();
        public readonly List<ConnectivityTileData> connectivityData = new List<ConnectivityTileData>();
        public readonly List<BridgeData> bridgesData = new List<BridgeData>();

        /// <summary>
        /// Create writes this as width, "x", height, so a 3 by 5 blueprint gets "3x5".
        /// </summary>
        public string sizeText = "0x0";
        /// <summary>
        /// Evaluated on every construction, so a GameModuleRepository instance with a current
        /// module must already exist whenever a Blueprint is created.
        /// </summary>
        public string version = CachedManagerBehaviour<GameModuleRepository>.instance.currentModule.id;

        public static Blueprint Create(BlueprintCreationData blueprintData)
        {
            // Must run before CalculateSize and before any GetPosition call, because both read the
            // state that Init sets up from this selection.
            positionsCalculator.Init(blueprintData);
            // Writes width and height into blueprintData, which the lines below copy onto the
            // blueprint.
            blueprintData.CalculateSize(positionsCalculator.centralPosition);

            Blueprint blueprint = new Blueprint();
            blueprint.SetName(blueprintData.name);
            blueprint.costString = blueprintData.costString;
            blueprint.width = blueprintData.width;
            blueprint.height = blueprintData.height;
            blueprint.sizeText = blueprint.width + "x" + blueprint.height;

            for (int i = 0; i < blueprintData.buildings.Count; i++)
            {
                Building building = blueprintData.buildings[i];
                BlueprintBuildingData buildingData =
                    new BlueprintBuildingData(building, positionsCalculator.GetPosition(building));

                // Unity object truthiness, so a building without a ModuleOwner component skips the
                // module step.
                if (building.moduleOwner)
                {
                    AddBuildingModules(building, buildingData);
                }

                blueprint.buildingsData.Add(buildingData);
            }

            foreach (ConnectivityTileData conTileData in blueprintData.connectivityTilesData)
            {
                // The stored position is first snapped to its tile index and then replaced with
                // the calculator's position for that tile.
                int tile = Tile.GetIndex(conTileData.position);
                ConnectivityTileData conData = conTileData;
                conData.position = positionsCalculator.GetPositionForConnectivityTile(tile);
                blueprint.connectivityData.Add(conData);
            }

            foreach (BridgeData bridgeData in blueprintData.bridges)
            {
                // All four bridge points are snapped to tile indices and mapped the same way as
                // connectivity tiles; the bridge's other fields are carried over unchanged.
                int rampOnePos = Tile.GetIndex(bridgeData.rampOnePos);
                int rampTwoPos = Tile.GetIndex(bridgeData.rampTwoPos);
                int roadOnePos = Tile.GetIndex(bridgeData.roadOnePos);
                int roadTwoPos = Tile.GetIndex(bridgeData.roadTwoPos);

                BridgeData bridgeCopy = bridgeData;
                bridgeCopy.rampOnePos = positionsCalculator.GetPositionForConnectivityTile(rampOnePos);
                bridgeCopy.rampTwoPos = positionsCalculator.GetPositionForConnectivityTile(rampTwoPos);

                bridgeCopy.roadOnePos = positionsCalculator.GetPositionForConnectivityTile(roadOnePos);
                bridgeCopy.roadTwoPos = positionsCalculator.GetPositionForConnectivityTile(roadTwoPos);

                blueprint.bridgesData.Add(bridgeCopy);
            }

            return blueprint;
        }

        /// <summary>
        /// Shared by every Create call, and by AddBuildingModules for module positions.
        /// </summary>
        private static BlueprintPositionsCalculator positionsCalculator = new BlueprintPositionsCalculator();

        public void SetName(string newName)
        {
            _name = newName;
        }

        private static void AddBuildingModules(Building ownerInstance, BlueprintBuildingData data)
        {
            // Leaves data.modulesDatas untouched, which keeps it null for a building that has no
            // modules.
            if (!ownerInstance.moduleOwner || ownerInstance.moduleOwner.modules.Count == 0)
            {
                return;
            }

            // The pooled lists can be returned right after SetModules because it builds new
            // BlueprintModuleData objects and keeps no reference to either list.
            List<Module> modulesToSave = ListPool<Module>.Get();
            List<Vector3> positions = ListPool<Vector3>.Get();
            foreach (Module module in ownerInstance.moduleOwner.modules)
            {
                if (BuildModes.BlueprintCreateMode.ModuleAllowedForBlueprint(module))
                {
                    modulesToSave.Add(module);
                    // The two lists are kept parallel, so positions[i] belongs to
                    // modulesToSave[i].
                    positions.Add(positionsCalculator.GetPosition(module));
                }
            }

            data.SetModules(modulesToSave, positions);
            ListPool<Module>.Return(modulesToSave);
            ListPool<Vector3>.Return(positions);
        }
    }

    [Serializable]
    public class BlueprintBuildingData
    {
        public SavegamePrefabIdentifier prefabIdentifier;
        public SerializableVector3 position;
        public Direction direction;
        public List<BlueprintModuleData> modulesDatas;

        public BlueprintBuildingType buildingType;

        private BlueprintBuildingData()
        {
        }

        public BlueprintBuildingData(Building buildingInstance, Vector3 position)
        {
            // The first matching component decides the type, so the order of checks matters: a
            // building with both Factory and Farm is stored as Factory.
            if(buildingInstance.GetComponent<Factory>())
                buildingType = BlueprintBuildingType.Factory;
            else if (buildingInstance.GetComponent<Farm>())
                buildingType = BlueprintBuildingType.Farm;
            else if (buildingInstance.GetComponent<Warehouse>())
                buildingType = BlueprintBuildingType.Warehouse;
            else if (buildingInstance.GetComponent<GathererHub>())
                buildingType = BlueprintBuildingType.Gatherer;
            else
                buildingType = BlueprintBuildingType.Other;
            
            this.position = position;
            direction = buildingInstance.rotation;
            // The prefab is identified by its name under the Building type.
            prefabIdentifier =
                SavegamePrefabIdentifier.Create(typeof(Building), buildingInstance.prefab.name);
        }

        /// <summary>
        /// Replaces any earlier module data. modulesPositions must have at least as many entries as
        /// modulesInstances, because position i is read for module i.
        /// </summary>
        public void SetModules(List<Module> modulesInstances, List<Vector3> modulesPositions)
        {
            if (this.modulesDatas == null)
            {
                this.modulesDatas = new List<BlueprintModuleData>();
            }

            this.modulesDatas.Clear();

            for (int i = 0; i < modulesInstances.Count; i++)
            {
                Module moduleInstance = modulesInstances[i];
                BlueprintModuleData newModulesData = new BlueprintModuleData();
                // A module is recorded through its own Building's prefab name and rotation.
                newModulesData.prefabIdentifier =
                    SavegamePrefabIdentifier.Create(typeof(Building), moduleInstance.building.prefab.name);
                newModulesData.position = modulesPositions[i];
                newModulesData.direction = moduleInstance.building.rotation;
                this.modulesDatas.Add(newModulesData);
            }
        }
    }

    [Serializable]
    public class BlueprintModuleData
    {
        public SavegamePrefabIdentifier prefabIdentifier;
        public SerializableVector3 position;
        public Direction direction;
    }
}
