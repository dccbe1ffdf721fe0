/*
 * Immutable payload structs. Each constructor fills readonly fields, so an event's contents cannot
 * change after it is built. Every field is a reference to an object involved, such as a resource
 * node and its owner, a product definition and its owner, a building, or a world event and its
 * agent.
 */
using UnityEngine;

namespace BelnoTor
{
    /// <summary>
    /// Pairs the resource node with the actor passed as its owner.
    /// </summary>
    public struct MineResourceEvent
    {
        public readonly ResourceNode resourceNode;
        public readonly IActor owner;

        public MineResourceEvent(ResourceNode resourceNode, IActor owner)
        {
            this.resourceNode = resourceNode;
            this.owner = owner;
        }
    }

    public struct PollutionEfficiencyCriticalEvent
    {
        public readonly IActor actor;

        public PollutionEfficiencyCriticalEvent(IActor actor)
        {
            this.actor = actor;
        }
    }
    
    public struct RequestZeroServedEvent
    {
        public readonly ProductDefinition productDefinition;
        public readonly IActor owner;

        public RequestZeroServedEvent(ProductDefinition productDefinition, IActor owner)
        {
            this.owner = owner;
            this.productDefinition = productDefinition;
        }
    }

    public struct ResidentialBuildingDeathEvent
    {
        public readonly Building building;

        public ResidentialBuildingDeathEvent(Building building)
        {
            this.building = building;
        }
    }
    
    /// <summary>
    /// Carries both the activated world event and the agent passed with it.
    /// </summary>
    public struct WorldEventActivatedEvent
    {
        public readonly WorldEventBase activatedEvent;
        public readonly IWorldEventAgent agent;

        public WorldEventActivatedEvent(WorldEventBase activatedEvent, IWorldEventAgent agent)
        {
            this.activatedEvent = activatedEvent;
            this.agent = agent;
        }
    }
}
