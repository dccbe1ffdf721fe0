/*
 * Marks an object a click objective can point at, and keeps it registered with the tutorial
 * manager while it is enabled. IsObjectiveTarget matches first on the objective guid. It then
 * optionally filters by the sibling index of the enclosing list row, or by comparing targetObject
 * with the row's bound object or one of its fields or properties. Subclasses call this base check
 * first and add their own conditions.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace BelnoTor
{
    public class TutorialObjectiveTarget : MonoBehaviour
    {
        public string objectiveGuid;
        /// <summary>
        /// -1 turns sibling matching off; 0 or more requires the enclosing row to sit at that index
        /// under its parent.
        /// </summary>
        public int siblingIndex = -1;

        [SerializeField]
        private Transform _indicatorAnchor;

        /// <summary>
        /// Falls back to this component's own transform when no anchor is assigned.
        /// </summary>
        public Transform indicatorAnchor
        {
            get
            {
                if (_indicatorAnchor == null)
                {
                    return transform;
                }

                return _indicatorAnchor;
            }
        }

        public UnityEngine.Object targetObject;
        /// <summary>
        /// Field or property of the row's bound object to compare with targetObject; when empty,
        /// the bound object itself is compared.
        /// </summary>
        public string targetProperty;
        
        public virtual bool IsObjectiveTarget(ClickGameObjectTutorialObjective objective)
        {
            if (objectiveGuid != objective.guid)
            {
                // Different Objective.
                return false;
            }

            // No filter is configured, so the guid match alone is enough.
            if ((siblingIndex < 0) && (targetObject == null))
            {
                // Absolute match.
                return true;
            }

            // A filter is set, but the object is not inside a data-bound list row, so there is
            // nothing to filter against and it matches.
            var element = GetComponentInParent<UI.DataBindings.DataBindingListElement>();
            if (element == null)
            {
                // Absolute match.
                return true;
            }

            // Sibling index takes priority, and targetObject is ignored when both are set.
            if (siblingIndex >= 0)
            {
                // Sibling match.
                return siblingIndex == element.transform.GetSiblingIndex();
            }

            if (targetObject == null)
            {
                return true;
            }

            // Inspect element and attempt to match property.
            return targetObject.Equals(ReadTargetProperty(element.cachedObject));
        }

        /// <summary>
        /// Looks up a public or non-public instance field first, then a property, by name on the
        /// runtime type; it returns null when neither exists, and the Equals match then fails.
        /// </summary>
        private object ReadTargetProperty(object obj)
        {
            if (string.IsNullOrEmpty(targetProperty))
            {
                return obj;
            }

            BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

            FieldInfo targetField = obj.GetType().GetField(targetProperty, bindingFlags);
            if (targetField != null)
            {
                return targetField.GetValue(obj);
            }

            PropertyInfo targetPropertyInfo = obj.GetType().GetProperty(targetProperty, bindingFlags);
            if (targetPropertyInfo != null)
            {
                return targetPropertyInfo.GetValue(obj, null);
            }
            
            return null;
        }

        private void OnEnable()
        {
            // Skipped when no TutorialManager instance exists; OnDisable follows the same guard.
            if (ManagerBehaviour<TutorialManager>.instance)
            {
                ManagerBehaviour<TutorialManager>.instance.RegisterTarget(this);
            }
        }

        private void OnDisable()
        {
            if (ManagerBehaviour<TutorialManager>.instance)
            {
                ManagerBehaviour<TutorialManager>.instance.UnregisterTarget(this);
            }
        }
    }
}
