/*
 * Store tab actions: each click opens either the materials form or the clothes form with a new,
 * empty state.
 */
using Assets.ViewModel.Base.Common.Contextes;

namespace Assets.ViewModel.Base.Forms.Hero
{
    public class StoreTabContext : SimpleContext
    {
        public StoreTabContext() {}

        public void OnMaterialsClick()
        {
            AppViewModel.Forms.Open(FormType.MaterialsForm, new MaterialsFormContext.State());
        }

        public void OnClothesClick()
        {
            AppViewModel.Forms.Open(FormType.ClothesForm, new ClothesFormContext.State());
        }
    }
}
