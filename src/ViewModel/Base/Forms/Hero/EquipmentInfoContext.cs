/*
 * Shows the details of one hero item: the selected item, a weapon flag and the stat effects for
 * the item's type and grade. One SetData overload builds a State from the user's hero data and
 * passes it to the other, which applies it. Applying a State with the id already shown clears the
 * selection instead, unless deselectAvailable is false.
 */
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Popups.Hero;
using Assets.ViewModel.Base.Common.Navigation;

namespace Assets.ViewModel.Base.Forms.Hero
{
    public class EquipmentInfoContext : SimpleContext
    {
        public readonly HeroItemContext SelectedItem = new HeroItemContext();
        public readonly BoolProperty HasSelectedItem = new BoolProperty();
        public readonly BoolProperty IsWeapon = new BoolProperty();
        public readonly Collection<HeroEffectItemContext> ItemEffects = new Collection<HeroEffectItemContext>();

        public void SetData(UserReadContext user, long itemId, bool isWeapon, bool deselectAvailable = true)
        {
            var state = new State { ItemId = itemId, IsWeapon = isWeapon };
            // The type id is looked up on its own and may be null, in which case no effects are
            // listed.
            state.ItemTypeId = user.Hero.GetItemTypeIdByHeroItemId(state.ItemId);

            var item = (user.Hero.HeroItems == null) ? null : user.Hero.HeroItems.Find(i => i.Id == itemId);
            // If the item is not in the hero's inventory nothing changes and the previous
            // selection stays shown.
            if (item == null)
                return;
            state.ItemGrade = (int)item.CurrentGrade;
            SetData(state, deselectAvailable);
        }

        public void SetData(State state, bool deselectAvailable = true)
        {
            // Calling again with the same id acts as a toggle and clears the selection.
            if (deselectAvailable && TryDeselect(state))
                return;
            HasSelectedItem.Set(true);
            SelectedItem.Set(state.ItemId);
            IsWeapon.Set(state.IsWeapon);

            List<Model.Base.Gameplay.EntityEffects.Data.EntityStatEffect> effects = new List<Model.Base.Gameplay.EntityEffects.Data.EntityStatEffect>();
            // Effects come from the grade entry at ItemGrade; without a type id the list stays
            // empty, so ItemEffects is emptied.
            if (state.ItemTypeId.HasValue)
                effects = StaticData.Current.HeroData.GetHeroItem(state.ItemTypeId.Value).GradeInfos[state.ItemGrade].Effects;
            var effectContexts = new List<HeroEffectItemContext>(effects.Count);
            for (int i = 0; i < effects.Count; ++i)
            {
                var ic = new HeroEffectItemContext();
                // Effects are bound to AppModel.ResidentUserContext, not to the user passed to the
                // other overload.
                ic.Set(AppModel.ResidentUserContext, effects[i], true);
                effectContexts.Add(ic);
            }
            ItemEffects.Set(effectContexts);
        }

        public void ClearData()
        {
            HasSelectedItem.Set(false);
            // IsWeapon and ItemEffects are left as they were; only the selection flag and item are
            // reset.
            SelectedItem.SetEmpty();
        }

        public void OnItemDisassembleClick()
        {
            AppViewModel.Popups.Open(
                PopupType.HeroItemDisassemblePopup, 
                new HeroItemDisassemblePopupContext.State { Item = SelectedItem, IsWeapon = IsWeapon });
        }

        private bool TryDeselect(State state)
        {
            if (state.ItemId != SelectedItem.Id)
                return false;
            ClearData();
            return true;
        }

        public class State
        {
            public long ItemId;
            public int ItemGrade;
            public bool IsWeapon;
            public int? ItemTypeId;
        }
    }
}
