/*
 * Two models for Settlement. The blank one, registered with registerLookup set to false, loads
 * nothing, while the full one builds its settlement from a prototype prefab and attaches a
 * contract generator.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor.ContentCreationModels {

    [ContentCreationModel(entityType = typeof(Settlement), registerLookup = false)]
    public class CCSettlementBlankModel : CCGameObjectEntityModel<Settlement> {
        public override void LoadData() {}
    }

    [ContentCreationModel(entityType = typeof(Settlement))]
    public class CCSettlementModel : CCGameObjectEntityModel<Settlement> {
        private const string prototypeResourcePath = "Prototypes/SettlementPrototype";

        public string contractGenerator;
        SettlementContractManager contractManager;
        /// <summary>
        /// Clones the prototype from Resources, names it after the model, and parents it under the
        /// mod loader's prefabs folder with a zeroed local transform. It keeps the
        /// SettlementContractManager for LoadData, which therefore must run after Construct.
        /// </summary>
        public override void Construct(List<UnityEngine.Object> constructedObjects) {
            var newGO = GameObject.Instantiate(Resources.Load<GameObject>(prototypeResourcePath));
            newGO.name = name;
            newGO.transform.parent = ModLoader.instance.prefabsFolder.transform;
            newGO.transform.localPosition = Vector3.zero;
            newGO.transform.localRotation = Quaternion.identity;
            newGO.transform.localScale = Vector3.one;
            constructedObjects.Add(newGO.GetComponent<Settlement>());
            contractManager = newGO.GetComponent<SettlementContractManager>();
        }

        public override void LoadData() {
            // The contract generator is resolved by name as game data and set on the manager
            // cached during Construct.
            contractManager.contractGenerator = ContentCreationUtil.ResolveGameDataAsset<ContractGenerator>(contractGenerator);
        }
    }
}
