/*
 * Describes where on the map a building may go. Each area is a list of hotspot tiles plus a
 * Contains test for a tile. The variants limit tiles to a module owner's range, a prefab's range
 * from a chosen tile, a region, resource sites in a region, or a warehouse's range. Only the
 * resource area uses the hotspot argument of Contains; the others ignore it, and Dispose empties
 * the hotspot list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{

    public class ModuleOwnerPlacementArea : PlacementArea
    {

        public ModuleOwner moduleOwner { get; }

        public ModuleOwnerPlacementArea(ModuleOwner moduleOwner)
        {
            this.moduleOwner = moduleOwner;
            // The building's own tile is the single hotspot.
            this.hotspots.Add(this.moduleOwner.building.tile);
        }

        public override bool Contains(int tile, int hotspot)
        {
            return moduleOwner.IsWithinRange(tile);
        }

    }

    public class NotPlacedModuleOwnerPlacementArea : PlacementArea
    {

        public ModuleOwner prefabModuleOwner { get; }
        public int prefabTile { get; }

        /// <summary>
        /// For a building not yet placed, range is measured from prefabTile, the tile it would
        /// stand on.
        /// </summary>
        public NotPlacedModuleOwnerPlacementArea(Building prefab, int prefabTile)
        {
            this.prefabModuleOwner = prefab.moduleOwner;
            this.prefabTile = prefabTile;
            this.hotspots.Add(this.prefabTile);
        }

        public override bool Contains(int tile, int hotspot)
        {
            return prefabModuleOwner.IsWithinRange(prefabTile, tile);
        }

    }

    public abstract class PlacementArea : IPlacementArea
    {

        public List<int> hotspots { get; } = new List<int>();

        public abstract bool Contains(int tile, int hotspot);

        public virtual void Dispose()
        {
            hotspots.Clear();
        }

    }

    public class RegionPlacementArea : PlacementArea
    {

        public Region region { get; }
        public int center { get; }

        public RegionPlacementArea(Region region, int center = -1)
        {
            this.region = region;
            // A negative center falls back to the region's own center.
            this.hotspots.Add(center >= 0 ? center : this.region.center);
        }

        public override bool Contains(int tile, int hotspot)
        {
            return region.ContainsTile(tile);
        }

    }

    public class ResourcePlacementArea : PlacementArea
    {

        public Region region { get; }
        public Warehouse warehouse { get; }
        public ModuleOwner moduleOwner { get; }
        public ProductDefinition resource { get; }

        private int _radiusSq;

        public ResourcePlacementArea(Region region, Warehouse warehouse, ModuleOwner moduleOwner, ProductDefinition resource)
        {
            this.region = region;
            this.warehouse = warehouse;
            this.resource = resource;
            this.moduleOwner = moduleOwner;

            // Starts at int.MinValue so the first matching site sets the radius.
            int radius = int.MinValue;
            foreach (var resourceSite in this.region.resourceSites)
            {
                if (resourceSite.product == resource)
                {
                    this.hotspots.Add(resourceSite.center);
                    radius = Mathf.Max(radius, resourceSite.radius.max);
                }
            }

            if (this.hotspots.Count > 0)
            {
                int warehouseTile = this.warehouse.building.tile;
                // Sorts the hotspots so those nearest the warehouse come first.
                hotspots.Sort(delegate (int x, int y)
                {
                    float xd = Tile.DistanceSq(x, warehouseTile);
                    float yd = Tile.DistanceSq(y, warehouseTile);
                    return xd.CompareTo(yd);
                });

                // Squared once here so Contains can compare against DistanceSq directly. For
                // example, a largest site radius of 6 and a module owner radius of 4 give 10,
                // stored as 100.
                _radiusSq = radius + moduleOwner.radius;
                _radiusSq *= _radiusSq;
            }
            else
            {
                this.hotspots.Add(this.warehouse.building.tile);
                // With no matching site, the warehouse tile becomes the hotspot and the distance
                // limit is effectively removed, leaving only the region test.
                _radiusSq = int.MaxValue;
            }
        }

        public override bool Contains(int tile, int hotspot)
        {
            return region.ContainsTile(tile) && Tile.DistanceSq(tile, hotspot) <= _radiusSq;
        }

    }

    public class WarehousePlacementArea : PlacementArea
    {

        public Warehouse warehouse { get; }

        public WarehousePlacementArea(Warehouse warehouse)
        {
            this.warehouse = warehouse;
            this.hotspots.Add(this.warehouse.building.tile);
        }

        public override bool Contains(int tile, int hotspot)
        {
            return warehouse.IsWithinRange(tile);
        }

    }

}
