using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BelnoTor.ContentCreationModels;
using UnityEngine;

namespace BelnoTor.ContentCreationModels
{
	/// <summary>
	/// Base class of an {@link IContentCreationModel} that will create an entity container GameObject and components as children to this
	/// object.
	/// </summary>
	public abstract class CCGameObjectEntityModel<T> : IContentCreationModel where T : MonoBehaviour
	{
		public string name;

		protected GameObject go;
		protected T obj;

		public abstract void LoadData();

		/// <summary>
		/// Creates an entity container GameObject that will contain all the constructed GameObject components.
		/// </summary>
		/// <param name="constructedObjects"></param>
		public virtual void Construct(List<UnityEngine.Object> constructedObjects)
		{
			// The container sits under the mod loader's prefab folder with an identity local
			// transform, so child layers inherit a neutral placement.
			go = new GameObject();
			go.name = name;
			go.transform.parent = ModLoader.instance.prefabsFolder.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			obj = go.AddComponent<T>();
			
			// Registering the component lets the caller track everything this model created.
			constructedObjects.Add(obj);
		}

		/// <summary>
		/// Once the GameObject container has been created using {@link #Construct}, we can add game object components
		/// by using this method.
		/// </summary>
		/// <param name="components"></param>
		public void LoadComponents(JArray components)
		{
			_LoadComponents(go, components);
		}

		/// <summary>
		/// Every entry needs a "type" naming a resolvable System.Type and an "object" holding its
		/// model data. An unknown type or a type without a registered model throws, which stops the
		/// remaining entries.
		/// </summary>
		protected void _LoadComponents(GameObject go, JArray components)
		{
			foreach (var j in components)
			{
				string type = (string)j["type"];
				
				// Type.GetType without an assembly-qualified name only searches the calling
				// assembly and mscorlib.
				var componentType = Type.GetType(type);

				if (componentType == null)
				{
					throw new InvalidOperationException($"Component type {type} could not be found!");
				}

				var componentModelType = ContentCreationModelRegistry.GetComponentModelTypeFor(componentType);
				if (componentModelType == null)
				{
					throw new InvalidOperationException(
						$"Content creation model for component type {componentType} could not be found!");
				}

				// The model data is deserialized into the registered component model type and then
				// applied to a freshly added component.
				var componentModel = j["object"].ToObject(componentModelType) as IContentCreationComponentModel;
				componentModel.LoadData(go.AddComponent(componentType));
			}
		}

		/// <summary>
		/// Builds a named child object from a component list. With the flag set it is parented
		/// under go, so Construct must run first.
		/// </summary>
		protected GameObject ParseGameObject(JArray components, string name, bool makeParentAndSetLocalPosRotToIdentity = true)
		{
			GameObject g = new GameObject();
			g.name = name;
			if (makeParentAndSetLocalPosRotToIdentity)
			{
				g.transform.parent = go.transform;
				g.transform.localRotation = Quaternion.identity;
				g.transform.localPosition = Vector3.zero;
			}

			_LoadComponents(g, components);
			return g;
		}

		/// <summary>
		/// Has no checks by default; subclasses may override it.
		/// </summary>
		public virtual void Validate()
		{
			
		}
	}
}
