/*
 * Base asset for a tutorial objective, with virtual hooks that subclasses override. OnActivated
 * applies the CameraParameters, moving the camera before zooming it. CheckCompleted,
 * PollObjectiveCompleted and CanInteractWith default to false, and the base RemoveInvalidPathTiles
 * and OnCompleted do nothing. Each asset gets a guid on enable, and targets compare it with their
 * objectiveGuid to find their objective. GetDisplayNameForType supplies a label from the name
 * attribute.
 */
using System;
using System.Collections.Generic;
using Automata;
using UnityEngine;

namespace BelnoTor
{
    public abstract class TutorialObjective : ScriptableObject
    {
        [Serializable]
        public class CameraParameters
        {
            [EnumFlags(typeof(CameraLockOptions))]
            public CameraLockOptions lockOptions;
            public bool moveToTargetTile;
            public bool immediateMovement;
            public bool zoomToTargetLevel;
            /// <summary>
            /// Passed straight to World.Pos when moveToTargetTile is on, so it must then hold a
            /// real tile.
            /// </summary>
            public int targetTile = -1;
            [Range(0f, 1f)]
            public float targetZoomLevel = 0.2f;
        }

        [TextArea(minLines: 3, maxLines: 5)]
        public string description;
        public bool pause;
        public bool visibleInTutorialUI;
        public float indicatorDelay;
        public string guid;
        public CameraParameters camera;

        /// <summary>
        /// By default an objective can be interrupted and is not polled.
        /// </summary>
        public virtual bool canBeInterrupted => true;
        public virtual bool pollingEnabled => false;
        public virtual bool pollEveryFrame => false;

        /// <summary>
        /// Movement runs before zoom; a zoom request while the active camera mode is not
        /// LockedCameraMode logs an error and skips the zoom.
        /// </summary>
        public virtual void OnActivated()
        {
            if (camera.moveToTargetTile)
            {
                Vector3 tilePos = World.Pos(camera.targetTile);
                LookAtMovementType movementType =
                    camera.immediateMovement ? LookAtMovementType.PREFER_INSTANT : LookAtMovementType.LINEAR;

                ManagerBehaviour<CameraManager>.instance.LookAt(tilePos, movementType);
            }

            if (camera.zoomToTargetLevel)
            {
                LockedCameraMode lockedCameraMode = ManagerBehaviour<CameraManager>.instance.activeMode as LockedCameraMode;
                // A failed as cast gives null, which Unity's bool conversion treats as false.
                if (!lockedCameraMode)
                {
                    Debug.LogErrorFormat("Camera mode '{0}' active while playing the tutorial.", ManagerBehaviour<CameraManager>.instance.activeMode);
                    return;
                }

                lockedCameraMode.normalizedZoom = camera.targetZoomLevel;
            }
        }

        public virtual void OnCompleted()
        {
        }

        public virtual bool CanInteractWith(GameObject targetGameObject)
        {
            return false;
        }

        /// <summary>
        /// Hook that lets an objective trim a proposed path in place; the base keeps every tile.
        /// </summary>
        public virtual void RemoveInvalidPathTiles(IList<int> ints)
        {
        }

        public virtual bool PollObjectiveCompleted()
        {
            return false;
        }

        /// <returns> True if the objective's condition has been met. </returns>
        public virtual bool CheckCompleted(object action)
        {
            return false;
        }

        /// <summary>
        /// Assigns a new guid only when the field is empty, so a guid already stored on the asset
        /// stays the same and targets holding it still match.
        /// </summary>
        private void OnEnable()
        {
            if (!string.IsNullOrEmpty(guid))
            {
                // Already have unique id assigned.
                return;
            }

            // Assign unique identifier to this tutorial objective.
            guid = System.Guid.NewGuid().ToString();
        }
        /// <summary>
        /// The label comes from TutorialObjectiveNameAttribute, e.g. "Place Path" for
        /// PlacePathTutorialObjective; types without the attribute fall back to the class name.
        /// </summary>
        public static string GetDisplayNameForType(Type objectiveType)
        {
            TutorialObjectiveNameAttribute attr = (TutorialObjectiveNameAttribute) ReflectionHelper.GetAttribute(
                objectiveType,
                typeof(TutorialObjectiveNameAttribute),
                true);

            if (attr == null)
            {
                return objectiveType.Name;
            }

            return attr.name;
        }
    }
}
