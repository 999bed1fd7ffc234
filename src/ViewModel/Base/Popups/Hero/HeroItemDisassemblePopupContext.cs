/*
 * Shows a confirmation popup for disassembling the hero item passed in State, and runs the
 * disassembly. Set shows the item with its type, quality and durability labels. It then finds the
 * item among the user's hero items and, in static hero data, the recipe for the item's kind whose
 * ApplicableToItemId matches its type, and shows that recipe's first four required materials at
 * the item's current grade. OnDisassembleClick sends DisassembleItemCmd and, on success, opens the
 * result popup with the material the response reports.
 */
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Commands;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Popups.Hero;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Hero;

namespace Assets.ViewModel.Base.Popups.Hero
{
    public class HeroItemDisassemblePopupContext : PopupContext<HeroItemDisassemblePopupContext.State>
    {
        public class State
        {
            public HeroItemContext Item;
            public bool IsWeapon;
        }

        public readonly HeroItemContext Item = new HeroItemContext();
        public readonly BoolProperty ItemIsWeapon = new BoolProperty();
        public readonly StringProperty ItemTypeText = new StringProperty();
        public readonly StringProperty ItemQualityText = new StringProperty();
        public readonly StringProperty ItemDurabilityText = new StringProperty();
        public readonly MaterialContext TopLeftMaterial = new MaterialContext();
        public readonly MaterialContext TopRightMaterial = new MaterialContext();
        public readonly MaterialContext BotLeftMaterial = new MaterialContext();
        public readonly MaterialContext BotRightMaterial = new MaterialContext();
        public readonly StringProperty TopLeftMaterialName = new StringProperty();
        public readonly StringProperty TopRightMaterialName = new StringProperty();
        public readonly StringProperty BotLeftMaterialName = new StringProperty();
        public readonly StringProperty BotRightMaterialName = new StringProperty();

        public HeroItemDisassemblePopupContext()
        {
        }

        protected override void Set()
        {
            // Only the id is taken from the passed context; this popup's own Item is set fresh
            // with no click action and no user.
            Item.Set(CurrentState.Item.Id, null, null);
            ItemIsWeapon.Set(CurrentState.IsWeapon);
            ItemTypeText.Set(string.Format("{0}:", Localizer.Instance.Localize("forms-hero_heroItemType")));
            ItemQualityText.Set(string.Format("{0}:", Localizer.Instance.Localize("forms-hero_heroItemQuality")));
            ItemDurabilityText.Set(string.Format("{0}:", Localizer.Instance.Localize("forms-hero_heroItemDurability")));

            HeroItemObject item;
            // The read scope opened by ReadUser is disposed right after the lookup; the found item
            // is used after the scope ends.
            using (var user = AppModel.ReadUser())
                 item = user.Hero.HeroItems.FirstOrDefault(heroItem => heroItem.Id == CurrentState.Item.Id);

            // A missing item, an Unknown grade, no matching recipe or a null material list each
            // return early, leaving the four material slots and names unset.
            if (item == null || item.CurrentGrade == ItemGradeId.Unknown)
                return;
            var heroItemsData = StaticData.Current.HeroData;
            Recipe recipe = heroItemsData.RecipesByItemKindId[item.Type.KindId].FirstOrDefault(r => r.ApplicableToItemId == item.Type.Id);
            if (recipe == null)
                return;

            var materials = recipe.RequiredMaterials;
            if (materials == null)
                return;

            // All four materials show one unit at the item's own grade. Indices fill the grid
            // column by column: 0 top-left, 1 bottom-left, 2 top-right, 3 bottom-right. The names
            // below use the same mapping.
            int materialGradeId = (int) item.CurrentGrade;
            TopLeftMaterial.SetData(new MaterialItemData {TypeId = materials[0], Grade = materialGradeId, Count = 1});
            BotLeftMaterial.SetData(new MaterialItemData {TypeId = materials[1], Grade = materialGradeId, Count = 1});
            TopRightMaterial.SetData(new MaterialItemData {TypeId = materials[2], Grade = materialGradeId, Count = 1});
            BotRightMaterial.SetData(new MaterialItemData {TypeId = materials[3], Grade = materialGradeId, Count = 1});

            TopLeftMaterialName.Set(GetMaterialName(materials, 0));
            BotLeftMaterialName.Set(GetMaterialName(materials, 1));
            TopRightMaterialName.Set(GetMaterialName(materials, 2));
            BotRightMaterialName.Set(GetMaterialName(materials, 3));
        }

        public void OnDisassembleClick()
        {
            long itemId = CurrentState.Item.Id;
            // The handler is attached with IfOk before Execute. It reads the material id and grade
            // from the command's Response to open the result popup, and does not close this popup
            // itself.
            new DisassembleItemCmd(itemId).IfOk(cmd =>
            {
                DisassembleItemCmd.Output result = (cmd as DisassembleItemCmd).Response.Value;
                AppViewModel.Popups.Open(PopupType.HeroItemDisassembleResultPopup,
                    new HeroItemDisassembleResultPopupContext.State
                    {
                        MaterialId = result.MaterialId,
                        MaterialGrade = result.MaterialGrade
                    });
                
            }).Execute();
        }

        public void OnCloseClick()
        {
            Close(true);
        }

        /// <summary>
        /// materialId is a list index, not a material id. Returns an empty string when the list has
        /// no entry at that index or the id is not in CraftMaterialById, so index 3 on a
        /// three-entry list gives an empty name.
        /// </summary>
        private string GetMaterialName(System.Collections.Generic.List<int> materials, int materialId)
        {
            CraftMaterialType materialProto;
            if (materials.Count <= materialId || !StaticData.Current.HeroData.CraftMaterialById.TryGetValue(materials[materialId], out materialProto))
                return string.Empty;
            return materialProto.Name;
        }
    }
}
