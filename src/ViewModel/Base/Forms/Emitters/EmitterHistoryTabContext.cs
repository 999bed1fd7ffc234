/*
 * Shows an emitter's history in three tabs (resource transfers, antigen transfers and antigen
 * mutations) as a list of EmitterHistoryItemContext rows, each set from a State.
 * EmitterHistoryTabContext takes the location id and a State through its Set methods; the State
 * remembers the last tab shown. Changing TabIndex marks the context dirty. Refresh reads the tower
 * data from the cached locations and works out whether the selected tab's history is empty. It
 * clears the list on a tab switch or an empty history, and otherwise fills it with one State per
 * history record.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Locations.Towers;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Localization;
using Assets.ViewModel.Base.Controls;
using System.Linq;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Context = Assets.ViewModel.Base.Common.Contextes.RefreshableContext;
using Tab = Assets.ViewModel.Base.Forms.Emitters.EmitterHistoryTabContext.Tab;

namespace Assets.ViewModel.Base.Forms.Emitters
{
    public class EmitterHistoryTabContext : Context
    {
        public readonly Collection<EmitterHistoryItemContext> Collection = new Collection<EmitterHistoryItemContext>();
        public readonly IntProperty TabIndex = new IntProperty();
        public readonly StringProperty EmptyMessage = new StringProperty();
        public readonly BoolProperty ShowEmptyMessage = new BoolProperty();
        public readonly BoolProperty ResourceTransferHistoryIsEmpty = new BoolProperty();
        public readonly BoolProperty AntigenTransferHistoryIsEmpty = new BoolProperty();
        public readonly BoolProperty AntigenUsageHistoryIsEmpty = new BoolProperty();

        /// <summary>
        /// Holds the tab the collection was last filled for; Refresh compares it with TabIndex to
        /// detect a tab switch.
        /// </summary>
        private State _currentState;
        private long _locId;

        public EmitterHistoryTabContext()
        {
        }

        protected override void Initialize(UserReadContext user)
        {
            TabIndex.OnChange += MarkAsDirty;
        }

        /// <summary>
        /// Without a State passed in through Set, a new one is made whose Tab defaults to
        /// ResourcesTransfering, the enum's first value. A first refresh on that tab therefore does
        /// not count as a switch.
        /// </summary>
        protected override void OnEnabled()
        {
            if (_currentState == null)
            {
                _currentState = new State();
            }
        }

        /// <summary>
        /// Neither Set overload marks the context dirty; the state and location id are only read at
        /// the next Refresh.
        /// </summary>
        public EmitterHistoryTabContext Set(State state)
        {
            _currentState = state;
            return this;
        }

        public EmitterHistoryTabContext Set(long loc)
        {
            _locId = loc;
            return this;
        }

        protected override void Refresh(UserReadContext user)
        {
            // Find returning no location gives a null TowerData, which the empty checks below
            // handle.
            LocationTowerData towerData = user.Locations.CachedLocations.Find(location => _locId == location.Id)?.GameData.TowerData;

            // TabIndex is cast straight to Tab, so its value follows the enum order: 0 is resource
            // transfers, 1 is antigen usage and 2 is antigen transfers. Any other value reaches
            // the default case and throws.
            var tab = (Tab)TabIndex.Value;
            // Each flag can only be true while its own tab is selected. For example, on
            // AntigenUsage with a null AntigenMutationHistory, AntigenUsageHistoryIsEmpty is true
            // and the other two flags are false.
            ResourceTransferHistoryIsEmpty.Set(tab == Tab.ResourcesTransfering && (towerData == null || towerData.ResourceTransferHistory == null || towerData.ResourceTransferHistory.Count == 0));
            AntigenTransferHistoryIsEmpty.Set(tab == Tab.AntigenTransferinng && (towerData == null || towerData.AntigenTransferHistory == null || towerData.AntigenTransferHistory.Count == 0));
            AntigenUsageHistoryIsEmpty.Set(tab == Tab.AntigenUsage && (towerData == null || towerData.AntigenMutationHistory == null || towerData.AntigenMutationHistory.Count == 0));

            // Switching tabs clears the collection first, so rows built for the old tab's item
            // type are not reused for the new one. An empty selected history also clears it.
            if (tab != _currentState.Tab || (bool)ResourceTransferHistoryIsEmpty || (bool)AntigenTransferHistoryIsEmpty || (bool)AntigenUsageHistoryIsEmpty)
                Collection.Set(null);

            switch (tab)
            {
                case Tab.ResourcesTransfering:
                    // On an empty history the collection is left untouched here, as it is already
                    // cleared above.
                    if (!(bool)ResourceTransferHistoryIsEmpty)
                    {
                        // A false empty flag guarantees that towerData and this history are both
                        // non-null here.
                        Collection.Set2(towerData.ResourceTransferHistory.Select((transfer) => new EmitterHistoryItemContext.State() { ResourceTransfer = transfer }));
                    }
                    
                    SetEmptyMessage((bool)ResourceTransferHistoryIsEmpty, Tab.ResourcesTransfering);
                    break;

                case Tab.AntigenTransferinng:
                    if (!(bool)AntigenTransferHistoryIsEmpty)
                    {
                        // Antigen rows also carry the location id, which the row needs to tell
                        // transfers this emitter sent from ones it received.
                        Collection.Set2(towerData.AntigenTransferHistory.Select((transfer) => new EmitterHistoryItemContext.State() { AntigenTransfer = transfer, TowerId = _locId }));
                    }
                    SetEmptyMessage((bool)AntigenTransferHistoryIsEmpty, Tab.AntigenTransferinng);
                    break;

                case Tab.AntigenUsage:
                    if (!(bool)AntigenUsageHistoryIsEmpty)
                    {
                        Collection.Set2(towerData.AntigenMutationHistory.Select((mutation) => new EmitterHistoryItemContext.State() { Mutation = mutation }));
                    }
                    SetEmptyMessage((bool)AntigenUsageHistoryIsEmpty, Tab.AntigenUsage);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
            // The tab is recorded only after the switch, so when the default case throws the
            // previously recorded tab is kept.
            _currentState.Tab = tab;
        }

        /// <summary>
        /// Hiding the message only clears ShowEmptyMessage; EmptyMessage keeps its last text.
        /// </summary>
        private void SetEmptyMessage(bool isVisible, Tab tab)
        {
            ShowEmptyMessage.Set(isVisible);
            if (!isVisible)
                return;

            switch (tab)
            {
                case Tab.ResourcesTransfering:
                    EmptyMessage.Set(Localizer.Instance.Localize("forms-EmitterForm_historyControl_no_resources_transfer"));
                    break;
                case Tab.AntigenTransferinng:
                    EmptyMessage.Set(Localizer.Instance.Localize("forms-EmitterForm_historyControl_no_antigen_transfers"));
                    break;
                case Tab.AntigenUsage:
                    EmptyMessage.Set(Localizer.Instance.Localize("forms-EmitterForm_historyControl_no_mutations"));
                    break;
            }
        }

        public class State
        {
            public Tab Tab;
        }

        public enum Tab
        {
            ResourcesTransfering,
            AntigenUsage,
            AntigenTransferinng
        }

    }

    /// <summary>
    /// One history row. Each Set overload switches the Show flags to the layout of its record kind
    /// and fills only the fields that kind uses, leaving the other fields as they were.
    /// </summary>
    public class EmitterHistoryItemContext : SimpleContext, ISettableContext<EmitterHistoryItemContext.State>
    {
        public readonly StringProperty EmitterName = new StringProperty();
        public readonly StringProperty TransactionDate = new StringProperty();
        public readonly StringProperty TransactionTime = new StringProperty();
        public readonly StringProperty CurrentEmitterName = new StringProperty();
        public readonly StringProperty TargetEmitterName = new StringProperty();
        public readonly IntProperty AntigenAmount = new IntProperty();
        public readonly BoolProperty FlipArrow = new BoolProperty();
        public readonly BoolProperty ShowAntigenAmount = new BoolProperty();
        public readonly BoolProperty ShowResources = new BoolProperty();
        public readonly BoolProperty ShowAntigenShippingInfo = new BoolProperty();
        public readonly StringProperty RankImage = new StringProperty();
        public readonly BoolProperty IsAntigenMutation = new BoolProperty();
        public readonly ResourcesContext Resources = new ResourcesContext();
        public readonly UserNoteContext User = new UserNoteContext();

        public class State
        {
            public long? TowerId;
            public AntigenTransfer AntigenTransfer;
            public ResourceTransfer ResourceTransfer;
            public AntigenMutation Mutation;
        }

        public EmitterHistoryItemContext()
        {
        }

        /// <summary>
        /// Checks the records in order: antigen transfer, then resource transfer, then mutation. An
        /// antigen transfer without a TowerId falls through to the other checks, and a State with
        /// no record changes nothing.
        /// </summary>
        public void Set(State value)
        {
            if (value.AntigenTransfer != null && value.TowerId != null)
                Set((long) value.TowerId, value.AntigenTransfer);
            else if (value.ResourceTransfer != null)
                Set(value.ResourceTransfer);
            else if (value.Mutation != null)
                Set(value.Mutation);
        }

        public EmitterHistoryItemContext Set(ResourceTransfer transfer)
        {
            ShowAntigenShippingInfo.Set(false);
            ShowAntigenAmount.Set(false);
            ShowResources.Set(true);
            IsAntigenMutation.Set(false);
            TransactionTime.Set(Localizer.GetLocalTimeString(transfer.Date));
            TransactionDate.Set(Localizer.GetLocalDateString(transfer.Date));

            // The note lookup may yield null, which the ?. handles. RankImage becomes the rank id
            // as text only when a note with a rank exists, and an empty string otherwise; User
            // receives the note as it is, null included.
            var note = AppModel.UserNotes[transfer.UserId];
            RankImage.Set(note?.AllianceRankId.HasValue == true ? note.AllianceRankId.ToString() : string.Empty);
            User.Set(note);
            Resources.Set(transfer.Resources);

            return this;
        }

        public EmitterHistoryItemContext Set(long towerId, AntigenTransfer transfer)
        {
            ShowAntigenShippingInfo.Set(true);
            ShowAntigenAmount.Set(true);
            ShowResources.Set(false);
            IsAntigenMutation.Set(false);
            TransactionTime.Set(Localizer.GetLocalTimeString(transfer.Date));
            TransactionDate.Set(Localizer.GetLocalDateString(transfer.Date));

            var note = AppModel.UserNotes[transfer.UserId];
            RankImage.Set(note?.AllianceRankId.HasValue == true ? note.AllianceRankId.ToString() : string.Empty);
            User.Set(note);
            // Sent antigen is floored to whole units, so 12.7 becomes 12.
            AntigenAmount.Set((int) Math.Floor(transfer.AntigenSent));
            // FlipArrow is true when this tower is not the target, that is, for transfers it sent.
            FlipArrow.Set(transfer.TargetTowerId != towerId);

            // Despite the variable names, when this tower is one of the two ends, sourceNote is
            // the other tower and targetNote is this tower. For tower 5, a transfer from 5 to 9
            // gives TargetEmitterName from 9 and CurrentEmitterName from 5. A transfer from 9 to 5
            // gives the same names, and only FlipArrow tells the two apart.
            LocationNote sourceNote = transfer.SourceTowerId == towerId ? AppModel.LocationNotes[transfer.TargetTowerId] : AppModel.LocationNotes[transfer.SourceTowerId];
            LocationNote targetNote = transfer.SourceTowerId == towerId ? AppModel.LocationNotes[transfer.SourceTowerId] : AppModel.LocationNotes[transfer.TargetTowerId];
            TargetEmitterName.Set(sourceNote.Name);
            CurrentEmitterName.Set(targetNote.Name);

            return this;
        }

        /// <summary>
        /// Mutation rows show the antigen amount but no shipping info or resources; FlipArrow, the
        /// emitter names and Resources are not set here.
        /// </summary>
        public EmitterHistoryItemContext Set(AntigenMutation mutation)
        {
            ShowAntigenShippingInfo.Set(false);
            ShowAntigenAmount.Set(true);
            ShowResources.Set(false);
            IsAntigenMutation.Set(true);
            TransactionTime.Set(Localizer.GetLocalTimeString(mutation.Date));
            TransactionDate.Set(Localizer.GetLocalDateString(mutation.Date));

            var note = AppModel.UserNotes[mutation.UserId];
            RankImage.Set(note?.AllianceRankId.HasValue == true ? note.AllianceRankId.ToString() : string.Empty);
            User.Set(note);
            // Spent antigen is cast to int directly, unlike the transfer amount, which goes
            // through Math.Floor first.
            AntigenAmount.Set((int)mutation.AntigenSpent);

            return this;
        }
    }
}
