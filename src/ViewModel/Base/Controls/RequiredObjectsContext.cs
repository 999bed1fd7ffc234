/*
 * Builds the list of requirement items for a saleable type. Each RequiredObject becomes a
 * RelatedObjItemContext, in the array's order, and RequiredObjExistance tells whether the list has
 * any entries.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Controls {
    public class RequiredObjectsContext : SimpleContext {
        public readonly Collection<RelatedObjItemContext> RequiredObjList = new Collection<RelatedObjItemContext>();

        public RequiredObjectsContext() {
        }

        public bool RequiredObjExistance {
            get { return this.RequiredObjList.Count != 0; }
        }

        public void SetRequiredObject(SaleableTypeInfo saleableInfo) {
            if (saleableInfo == null) {
                return;
            }

            // A null saleableInfo leaves the current list unchanged, while a null RequiredObjects
            // array makes Select throw ArgumentNullException.
            this.RequiredObjList.Set(this.GetRequiredObjList(saleableInfo.RequiredObjects, null));
        }

        public void CreateWithFakeData() {
            this.RequiredObjList.SetFake(2);
        }

        public void ClearRequiredObjects() {
            this.RequiredObjList.Set(null);
        }

        private IEnumerable<RelatedObjItemContext> GetRequiredObjList(RequiredObject[] requiredObjects,
            long? sot) {
            // An item is created for every requirement, even when its Set call returns early for
            // an unknown type or an achievement, so the list length always matches the array
            // length.
            return requiredObjects
                .Select((item, i) => {
                    var relatedObjItemContext = new RelatedObjItemContext();
                    relatedObjItemContext.Set(item, false);
                    return relatedObjItemContext;
                });
        }
    }
}
