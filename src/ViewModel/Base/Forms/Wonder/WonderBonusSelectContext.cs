/*
 * Lets the player pick one bonus for a wonder slot. It lists the static wonder bonuses of the
 * requested kind and leaves out those already in use. The first listed bonus is preselected each
 * time the form is enabled. Choosing passes (Position, bonus id) to the caller's OnAnswer and
 * returns to the previous form.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Wonder
{
    public class WonderBonusSelectContext : FormContext<WonderBonusSelectContext.State>
    {
        public class State
        {
            public System.Collections.Generic.List<int> BonusesInUse;
            public Action<int, int> OnAnswer;
            public int Position;
            public bool IsPositive;
        }


        public readonly Collection<WonderBonusSelectItemContext> Items = new Collection<WonderBonusSelectItemContext>();
        public readonly WonderTournamentTimerContext WonderTimer = new WonderTournamentTimerContext();

        public readonly BoolProperty ApplyButtonIsActive = new BoolProperty(false);

        /// <summary>
        /// Holds a bonus id. It is set by the preselection in Refresh or by OnItemSelect.
        /// </summary>
        private int _selectedId;

        protected sealed override void Initialize(UserReadContext user)
        {
            CanGoBack.Set(true);
        }

        protected override void OnEnabled()
        {
            // Turning the apply button off here makes the next Refresh preselect the first bonus
            // again.
            ApplyButtonIsActive.Set(false);
        }

        protected override void Refresh(UserReadContext user)
        {
            List<WonderBonus> bonuses = StaticData.Current.WonderData.Bonuses;

            List<WonderBonusSelectItemContext> contextes = new List<WonderBonusSelectItemContext>();

            for (int i = 0; i < bonuses.Count; i++)
            {
                //skip bonuses in use or of the other kind
                if (CurrentState.BonusesInUse.Contains(bonuses[i].Id) ||
                    bonuses[i].Kind == WonderBonusKind.Positive && !CurrentState.IsPositive ||
                    bonuses[i].Kind == WonderBonusKind.Negative && CurrentState.IsPositive)
                {
                    continue;
                }

                contextes.Add(new WonderBonusSelectItemContext(bonuses[i])
                {
                    OnClick = OnItemSelect
                });
            }

            // The preselection happens only while apply is off. A Refresh after the player has
            // clicked keeps the clicked id.
            if (contextes.Count > 0 && !ApplyButtonIsActive.Value)
            {
                contextes[0].ItemSelected.Set(true);
                _selectedId = contextes[0].Bonus.BonusId.Value;
                ApplyButtonIsActive.Set(true);
            }

            Items.Set(contextes);

            WonderTimer.Set(Model.Base.AppModel.LocationNotes.GetWonderNote());
        }

        /// <summary>
        /// The index argument gets the bonus id from WonderBonusSelectItemContext.OnClickCallback,
        /// not a list position.
        /// </summary>
        public void OnItemSelect(int index)
        {
            _selectedId = index;

            if (!ApplyButtonIsActive.Value)
            {
                ApplyButtonIsActive.Set(true);
            }

            foreach (WonderBonusSelectItemContext itemContext in Items)
            {
                itemContext.ItemSelected.Set(index == itemContext.Bonus.BonusId.Value);
            }
        }

        public void OnChooseButtonClicked()
        {
            // There is no selection check. Whatever _selectedId holds is sent.
            if (CurrentState.OnAnswer != null)
            {
                CurrentState.OnAnswer(CurrentState.Position, _selectedId);
            }

            AppViewModel.Forms.OpenPrevious();
        }
    }

}
