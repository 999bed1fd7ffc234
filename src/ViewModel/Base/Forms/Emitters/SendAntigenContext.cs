using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Locations.Towers.Commands;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;
using Assets.ViewModel.Base.TDR.Popups;
using Assets.ViewModel.Base.Common.Misc;

namespace Assets.ViewModel.Base.Forms.Emitters
{
    /// <summary>
    /// Form for sending antigen from one tower to another of the alliance's towers, with the amount
    /// chosen by slider, input box or calculator.
    /// </summary>
    public class SendAntigenContext : FormContext<SendAntigenContext.State>
    {
        public readonly Collection<SmallEmittersListItemContext> Emitters = new Collection<SmallEmittersListItemContext>();
        public readonly IntProperty MaxQuantity = new IntProperty();
        public readonly IntProperty MinQuantity = new IntProperty();
        public readonly IntProperty InputSelectorValue = new IntProperty();
        public readonly DoubleProperty SliderSelectorValue = new DoubleProperty();
        public readonly BoolProperty EnableSend = new BoolProperty();

        /// <summary>
        /// -1 means no destination is selected yet.
        /// </summary>
        private long _selected = -1;

        public SendAntigenContext()
        {

        }

        protected override void Initialize(UserReadContext user)
        {
            CanGoBack.Set(true);
        }

        /// <summary>
        /// Input and slider each update the other; handlers are attached only while the form is
        /// enabled.
        /// </summary>
        protected override void OnEnabled()
        {
            InputSelectorValue.OnChange += InputValueChanged;
            SliderSelectorValue.OnChange += SliderValueChanged;
        }

        protected override void OnDisabled()
        {
            InputSelectorValue.OnChange -= InputValueChanged;
            SliderSelectorValue.OnChange -= SliderValueChanged;
        }

        protected override void Refresh(UserReadContext user)
        {
            var loc = user.Locations.CachedLocations.Find(location => CurrentState.LocationId == location.Id);
            // The whole stock of the source tower is the upper bound and the starting amount; a
            // value past int range is truncated by the cast.
            MaxQuantity.Set((int)loc.GameData.TowerData.Antigen);
            EnableSend.Set(MaxQuantity > 0);
            // With nothing in stock both bounds are 0 and sending is disabled.
            MinQuantity.Set(EnableSend ? 1 : 0);
            InputSelectorValue.Set(MaxQuantity > 0 ? MaxQuantity : 0);
            // Only occupied towers other than the source that are cached with tower data are
            // offered as destinations.
            Emitters.Set(user.Alliance.Towers.OccupiedTowerIds.Where(l => loc.Id != l && user.Locations.CachedLocations.Where(location => location.Id == l && location.GameData.TowerData != null).AotAny()).Select(id =>
            {
                var item = new SmallEmittersListItemContext();
                item.Set(CurrentState.LocationId, id, MaxQuantity.Value);
                item.OnItemClick += SelectedEmitterChanged;
                return item;
            }));
            // The first destination is preselected, so Send works without a click.
            if (Emitters.AotAny())
                SelectedEmitterChanged(Emitters.First());
            RefreshLoses(MaxQuantity > 0 ? MaxQuantity : 0);
        }

        public void IncreaseSelectedQuantity()
        {
            // The slider holds a double; rounding keeps each step on whole units.
            var value = System.Math.Round(SliderSelectorValue.Value);
            if (value >= MaxQuantity.Value) return;
            SliderSelectorValue.Set(value += 1);
        }

        public void DecreaseSelectedQuantity()
        {
            var value = (int)System.Math.Round(SliderSelectorValue.Value);
            // Stops at the minimum, and does nothing when the range is 0 or a single unit.
            if (value <= MinQuantity.Value || MaxQuantity.Value == 0 || MaxQuantity.Value == 1) return;
            SliderSelectorValue.Set(--value);
        }

        private void InputValueChanged()
        {
            SliderSelectorValue.Set(InputSelectorValue.Value);
            RefreshLoses(InputSelectorValue.Value);
            EnableSend.Set(InputSelectorValue.Value > 0);
        }

        private void SliderValueChanged()
        {
            var value = (int)System.Math.Round(SliderSelectorValue.Value);
            InputSelectorValue.Set(value);
            // Passes the unrounded slider value to the items, while the input box gets the rounded
            // one.
            RefreshLoses(SliderSelectorValue.Value);
            EnableSend.Set(value > 0);
        }

        private void RefreshLoses(double value)
        {
            foreach (var emitter in Emitters)
                emitter.AntigenCount.Set(value);
        }

        private void SelectedEmitterChanged(SmallEmittersListItemContext emitter)
        {
            foreach (var em in Emitters)
            {
                // Clears the previous selection and sets the new one in one pass.
                if (_selected != -1 && em.DestId == _selected)
                    em.Selected.Set(false);
                if (em.DestId == emitter.DestId)
                    em.Selected.Set(true);
            }
            _selected = emitter.DestId;
        }

        public void OnSend()
        {
            if (_selected == -1) return;
            Location sourceLoc;
            SmallEmittersListItemContext destLocCtx;
            using (var user = AppModel.ReadUser())
            {
                // Looked up by the selected destination's id, so the limit and stock checked below
                // are the destination's.
                sourceLoc = user.Locations.CachedLocations.Find(location => _selected == location.Id);
                destLocCtx = Emitters.FirstOrDefault(em => em.DestId == _selected);
            }
            // Limits are indexed by level, level 1 at index 0.
            var maxLimitForAddition = StaticData.Current.TowerData.AntigenLimitByLevel[sourceLoc.GameData.TowerData.Level - 1];
            var currentValue = sourceLoc.GameData.TowerData.Antigen;
            // Adds what arrives after the transit loss, not the amount sent.
            var destWillHave = currentValue + destLocCtx.AntigenWithPenalty;
            if (destWillHave > maxLimitForAddition)
                AppViewModel.Dialogs.OpenMessageBox(string.Format(Localization.Get("forms-formSendAntigen_warning"), (maxLimitForAddition - currentValue)),
                    new ButtonContext.AlertButtonData { Type = DialogResult.Yes },
                    new ButtonContext.AlertButtonData { Type = DialogResult.No },
                    result =>
                    {
                        if (result == DialogResult.Yes)
                            SendAntigenCallback();
                    });
            else SendAntigenCallback();
        }

        /// <summary>
        /// Re-reads both locations so the command gets current cached data.
        /// </summary>
        private void SendAntigenCallback()
        {
            using (var user = AppModel.ReadUser())
            {
                var loc = user.Locations.CachedLocations.Find(location => CurrentState.LocationId == location.Id);
                var destLoc = user.Locations.CachedLocations.Find(location => _selected == location.Id);
                var destLocCtx = Emitters.FirstOrDefault(em => em.DestId == _selected);
                new SendAntigenCmd(loc, destLoc, InputSelectorValue.Value, destLocCtx != null ? destLocCtx.AntigenWithPenalty : null)
                    .IfOk((IGameCmd cmd) =>
                    {
                        AppModel.Notifications.Push("forms-EmitterForm_antigen_sent_text", Users.Data.NotificationGroupId.Alliance);
                        // Marks the form dirty so stock and destinations reload after a successful
                        // send.
                        MarkAsDirty();
                    })
                    .Execute();
            }
        }

        public void OpenCalculator()
        {
            AppViewModel.Popups.Open(PopupType.Calculator, new CalculatorPopupContext.State
            {
                NeedToUseSignedValues = false,
                SimpleValue = true,
                OnOkClickAction = OnCalculatorValueSet,
                StickToLeft = true,
                MinValue = MinQuantity,
                MaxValue = MaxQuantity
            });
        }

        public void OnCalculatorValueSet(CalculatorDataFields data)
        {
            // The calculator is given the same bounds as the slider, and the value is applied
            // through the slider so input and losses follow.
            SliderSelectorValue.Set(System.Int32.Parse(data.FirstField));
        }

        public class State
        {
            public long LocationId;
        }
    }
}
