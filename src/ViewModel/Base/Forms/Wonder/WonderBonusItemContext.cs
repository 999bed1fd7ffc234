/*
 * One slot on the wonder settings screen, identified by its position. A slot holds an optional
 * alliance and an optional bonus. Positions 0 to 3 take positive bonuses, and 4 and up take
 * negative ones. Set fills the slot from an alliance id and a bonus id, and keeps a list of the
 * states of all slots, which the edit actions read to exclude alliances and bonuses already in
 * use. The edit actions open the alliance or bonus picker, and the picker reports back through
 * OnAllyChanged or OnBonusChanged with this slot's position.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.ViewModel.Base.Forms.Embassy.Emblem;
using Assets.Model.Base.Gameplay.Alliances.Notes;

namespace Assets.ViewModel.Base.Forms.Wonder
{
    public class WonderBonusItemContext : SimpleContext
    {
        public readonly LongProperty AllyId = new LongProperty();
        public readonly StringProperty AllyName = new StringProperty();
        public readonly AllianceEmblemContext EmblemContext = new AllianceEmblemContext();
        public readonly WonderBonusContext Bonus = new WonderBonusContext();
        /// <summary>
        /// 1 only for the slot at position 0, otherwise 0.
        /// </summary>
        public readonly IntProperty OwnerAlliance = new IntProperty();
        public readonly BoolProperty AllyIsEmpty = new BoolProperty(true);
        public readonly BoolProperty BonusIsEmpty = new BoolProperty(true);
        public readonly StringProperty EmptyBonusLabel = new StringProperty();
        public readonly BoolProperty IsPositive = new BoolProperty(true);
        public readonly Property<bool> IsWork = new Property<bool>();

        public Action<int, long> OnAllyChanged;
        public Action<int, int> OnBonusChanged;

        private int _position = 0;

        /// <summary>
        /// States of all slots, indexed by position. Set must run before either edit action,
        /// because both read this list.
        /// </summary>
        private List<WonderSettingsTabContext.BonusState> _inUsage;

        public WonderBonusItemContext(int pos)
        {
            _position = pos;
        }

        public void Set(long? allyId, int? bonusId, List<WonderSettingsTabContext.BonusState> bonusesInUsage)
        {
            OwnerAlliance.Set(_position == 0 ? 1 : 0 );

            _inUsage = bonusesInUsage;

            // With no alliance id, SetAllianceInfo(null) runs at once and marks the slot empty.
            // Otherwise the note request calls it later.
            if (allyId != null)
            {
                Model.Base.AppModel.AllianceNotes.Request(allyId.Value, SetAllianceInfo, null);
            }
            else
            {
                SetAllianceInfo(null);
            }

            // A null bonus id gives a null bonus, which shows the empty-bonus label.
            SetBonuseInfo(bonusId.HasValue ? Model.Base.Gameplay.Static.StaticData.Current.WonderData.GetWonderBonus(bonusId.Value) : null);
        }

        public void SetAllianceInfo(AllianceNote note)
        {
            if (note == null)
            {
                AllyIsEmpty.Set(true);
                return;
            }

            AllyId.Set(note.Id);
            AllyName.Set(note.Name);
            EmblemContext.Set(note);
            AllyIsEmpty.Set(false);
        }

        public void SetBonuseInfo(WonderBonus bonus)
        {
            if (bonus == null)
            {
                BonusIsEmpty.Set(true);
                // An empty slot takes its kind from its position. For example, position 2 shows
                // the positive-bonus label and position 5 the negative one.
                IsPositive.Set(_position < 4);
                EmptyBonusLabel.Set(IsPositive.Value ? Localizer.Instance.Localize("forms-wonderSettings_positiveBonus_button") : Localizer.Instance.Localize("forms-wonderSettings_negativeBonus_button"));
                return;
            }

            Bonus.Set(bonus);
            // A filled slot takes its kind from the bonus itself, not from its position.
            IsPositive.Set(bonus.Kind == WonderBonusKind.Positive);

            BonusIsEmpty.Set(false);
        }

        public void SetWorkingStatus(bool status)
        {
            IsWork.Set(status);
        }

        private List<int> GetBonusesInUsage()
        {
            List<int> itemsInUsage = new List<int>();

            // Every slot's bonus is listed, including this slot's own, so the picker never offers
            // the bonus already here.
            for (int i = 0; i < _inUsage.Count; i++)
            {
                if (_inUsage[i] != null && _inUsage[i].BonusId.HasValue)
                {
                    itemsInUsage.Add(_inUsage[i].BonusId.Value);
                }
            }

            return itemsInUsage;
        }

        private List<long> GetAlliancesInUsage()
        {
            List<long> itemsInUsage = new List<long>();

            for (int i = 0; i < _inUsage.Count; i++)
            {
                // This slot's own alliance is left out, so the picker can still offer it, while
                // alliances in other slots are excluded.
                if (_inUsage[i] != null && _inUsage[i].AllianceId.HasValue && _position != i)
                {
                    itemsInUsage.Add(_inUsage[i].AllianceId.Value);
                }
            }

            return itemsInUsage;
        }

        public void OnEditAllianceClick()
        {
            AppViewModel.Forms.Open(FormType.WonderAllianceSelectForm, new WonderAllianceSelectContext.State()
            {
                AllianceInUse = GetAlliancesInUsage(),
                OnAnswer = OnAllyChanged,
                Position = _position
            });
        }

        public void OnEditBonusClick()
        {
            AppViewModel.Forms.Open(FormType.WonderBonusSelectForm, new WonderBonusSelectContext.State()
            {
                BonusesInUse = GetBonusesInUsage(),
                OnAnswer = OnBonusChanged,
                Position = _position,
                IsPositive = _position < 4
            });
        }

        public void OpenClanDetails()
        {
            // An AllyId below 1 means no alliance has been set for this slot.
            if (AllyId.Value < 1)
            {
                return;
            }

            AppViewModel.Forms.Open(FormType.ClanDescriptionForm, new ClanDescriptionFormContext.State()
            {
                AllianceId = AllyId.Value
            });
        }
    }
}
