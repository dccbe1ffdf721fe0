/*
 * Loads a SettlementNameList by copying its display name and UI order and building a new list from
 * the names array. The names array must therefore be present.
 */
using System.Linq;

namespace BelnoTor.ContentCreationModels {
    [ContentCreationModel(entityType = typeof(SettlementNameList))]
    public class CCSettlementNameList : CCSingleSOModel<SettlementNameList> {
        public string displayName;
        public int uiOrder;
        public string[] names;

        public override void LoadData() {
            obj.displayName = displayName;
            obj.uiOrder = uiOrder;
            obj.names = names.ToList();
        }
    }
}
