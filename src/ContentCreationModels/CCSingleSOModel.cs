/*
 * Base for models that produce a single ScriptableObject. Construct must run before LoadData,
 * since it creates the instance that LoadData fills, names it and adds it to the shared list of
 * constructed objects.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor.ContentCreationModels {
    public abstract class CCSingleSOModel<T> : IContentCreationModel where T : ScriptableObject {
        public string name;
        protected T obj;

        public abstract void LoadData();
        public void Construct(List<UnityEngine.Object> constructedObjects) {
            obj = ScriptableObject.CreateInstance<T>();
            obj.name = GetScriptableObjectName();
            constructedObjects.Add(obj);
        }

        protected virtual string GetScriptableObjectName() => name;

        /// <summary>
        /// Such models carry no components, so any call raises NotSupportedException.
        /// </summary>
        public void LoadComponents(JArray components) {
            throw new NotSupportedException();
        }

        public virtual void Validate() { }
    }
}
