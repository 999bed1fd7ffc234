/*
 * Shows the material received from a disassembly, using the id and grade that the disassemble
 * popup put in State. It displays the material's static name, a one-count material slot, and a
 * localized quality name with its grade id. Closing it closes every open popup, including the
 * disassemble popup that opened it.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Hero;

namespace Assets.ViewModel.Base.Popups.Hero
{
    public class HeroItemDisassembleResultPopupContext : PopupContext<HeroItemDisassembleResultPopupContext.State>
    {
        public class State
        {
            public int MaterialId;
            public int MaterialGrade;
        }

        public readonly StringProperty ReceivedMaterialName = new StringProperty();
        public readonly MaterialContext ReceivedMaterialSlot = new MaterialContext();
        public readonly StringProperty ReceivedMaterialQualityName = new StringProperty();
        public readonly IntProperty ReceivedMaterialGradeId = new IntProperty();

        public HeroItemDisassembleResultPopupContext()
        {
        }

        protected override void Set()
        {
            // The material's name comes from static hero data, while the slot below is built from
            // the State id and grade.
            var material = StaticData.Current.HeroData.GetCraftMaterialType(CurrentState.MaterialId);
            ReceivedMaterialName.Set(material.Name);
            ReceivedMaterialSlot.SetData(new MaterialItemData
            {
                Count = 1,
                TypeId = CurrentState.MaterialId,
                Grade = CurrentState.MaterialGrade
            });
            // The quality key is built from the grade number, so grade 2 looks up
            // forms-hero_gradeName_2.
            ReceivedMaterialQualityName.Set(Localizer.Instance.Localize(
                string.Format("forms-hero_gradeName_{0}", CurrentState.MaterialGrade)));
            ReceivedMaterialGradeId.Set(CurrentState.MaterialGrade);
        }

        public void OnCloseClick()
        {
            // Closes all popups rather than just this one, so the user does not return to the
            // confirmation popup for an item that was already disassembled.
            AppViewModel.Popups.CloseAllPopups();
        }
    }
}
