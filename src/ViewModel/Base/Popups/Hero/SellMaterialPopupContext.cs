/*
 * Shows how many units of one material grade will be sold and for how much, and sends the sell
 * command. The unit price is the grade's silver sell price rounded to an integer and then
 * multiplied by the sell count.
 */
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Hero;
using UnityEngine;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Popups.Hero
{
    public class SellMaterialPopupContext : PopupContext<SellMaterialPopupContext.State>
    {
        public readonly StringProperty Description = new StringProperty();
        public readonly MaterialContext Material = new MaterialContext();
        public readonly IntProperty Price = new IntProperty();

        protected override void Set()
        {
            var data = CurrentState.Data;
            var craftMaterialType = StaticData.Current.HeroData.CraftMaterialById[data.TypeId];
            // Mathf.RoundToInt rounds halves to the even integer, so a silver price of 2.5 gives
            // 2. With 3 units the total is 6.
            var price = Mathf.RoundToInt((float)craftMaterialType.GradeInfos[data.Grade].SellPrice.Silver);
            var sum = CurrentState.MaterialsCountForSell * price;
            Material.SetData(
                new MaterialItemData
                    {
                        Count = CurrentState.MaterialsCountForSell,
                        Grade = data.Grade,
                        TypeId = data.TypeId
                    },
                true,
                null,
                false,
                true);
            // The same value as sum above, which is used in the description text.
            Price.Set(price * CurrentState.MaterialsCountForSell);
            Description.Set(
                Localizer.Instance.Localize("forms-hero_forgeForm_sellMaterialDescription", CurrentState.MaterialsCountForSell, craftMaterialType.Name, sum));
        }

        public void ClosePopup()
        {
            Close(false);
        }


        public void OnSellMaterialClick()
        {
            var data = CurrentState.Data;
            // Closing is attached through IfFinished, unlike the IfOk callback used by the merge
            // popup.
            new Model.Base.Gameplay.Hero.Commands.SellMaterialCmd(data.TypeId, data.Grade, CurrentState.MaterialsCountForSell)
                .IfFinished(
                    (cmd) =>
                        {
                            ClosePopup();
                        })
                .Execute();
        }


        public class State
        {
            public int MaterialsCountForSell;
            public MaterialItemData Data;
        }
    }
}
