/*
 * Popup for creating a troops review message in the global events group of the clan wall. Set
 * fills defaults from static settings and, when a state carrying an existing message is given,
 * copies its ranks, requested troop kinds and event time into the form. Troop kinds are held as UI
 * indexes 0, 1 and 2, which Set and GetSelectedKinds map to and from the Attacking, Defensive and
 * Recon flags. OnCreateClick checks the time and then builds the message, with the event time set
 * to server time plus the selected offset, and sends it through the base class.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.ViewModel.Base.Popups.ClanBoard {
    public class ClanBoardTroopsReviewContext : ClanBoardTimedBasePopup<ClanBoardTroopsReviewContext.State> {
        public readonly Property<List<int>> TroopKindsIndexes = new Property<List<int>>();
        /// <summary>
        /// Starts as an empty list and is not changed here.
        /// </summary>
        public readonly Property<List<int>> TroopKindsLockedIndexes = new Property<List<int>>(new List<int>());
        public readonly Property<List<int>> LockedIndexes = new Property<List<int>>();
        public readonly Property<List<int>> RankIndexes = new Property<List<int>>();

        protected override void Set() {
            var settings = StaticData.Current.AllianceData.AllianceWallSettings[WallMessageGroupId.GlobalEvents];
            if (settings.DefaultEventStartDelay.HasValue) {
                // The delay is read as hours, so a value of 2 preselects a two-hour offset.
                SetTime(TimeSpan.FromHours(settings.DefaultEventStartDelay.Value));
            }

            // Integer division turns the live time into whole days, so 72 gives 3 and 30 gives 1.
            SetWarning("popups-clanBoard_createEvent_activeTime", settings.MessageLiveTime / 24);

            // Leader and Deputy are always locked, whether or not a message is being loaded.
            LockedIndexes.Set(new List<int> {
                AllianceMemberRankHelper.GetUIRankIndex(AllianceMemberRankId.Leader),
                AllianceMemberRankHelper.GetUIRankIndex(AllianceMemberRankId.Deputy)
            });

            // Default selection is index 0, the Attacking kind; it is replaced only when a loaded
            // message has requested kinds.
            TroopKindsIndexes.Set(new List<int> {
                0
            });

            // With no state this is a new message, so only Leader and Deputy are preselected.
            if (CurrentState == null) {
                RankIndexes.Set(new List<int> {
                    AllianceMemberRankHelper.GetUIRankIndex(AllianceMemberRankId.Leader),
                    AllianceMemberRankHelper.GetUIRankIndex(AllianceMemberRankId.Deputy)
                });
                return;
            }

            var message = CurrentState.Message;
            RankIndexes.Set(message.AvailableForRanks.Select(i => AllianceMemberRankHelper.GetUIRankIndex(i)).ToList());
            // A message without requested kinds (a global event) keeps the default.
            if (message.RequestedTroopsKind.HasValue) {
                var requested = message.RequestedTroopsKind.Value;
                var storedKinds = new List<int>();
                // Each flag adds its index in ascending order, so Attacking|Recon gives [0, 2]; a
                // value with no flags set gives an empty list.
                if ((requested & TroopsKindToReview.Attacking) != 0) {
                    storedKinds.Add(0);
                }
                if ((requested & TroopsKindToReview.Defensive) != 0) {
                    storedKinds.Add(1);
                }
                if ((requested & TroopsKindToReview.Recon) != 0) {
                    storedKinds.Add(2);
                }
                TroopKindsIndexes.Set(storedKinds);
            }
            if (message.EventTime.HasValue) {
                // The stored absolute time becomes a remaining offset; an event already past gives
                // a negative span, which OnCreateClick still accepts.
                SetTime(message.EventTime.Value.Subtract(AppModel.ServerTime.UtcNow));
            }
        }

        public void OpenTimeSelection() {
            OpenTimeSelectionPopup(WallMessageGroupId.GlobalEvents, true);
        }

        /// <summary>
        /// Inverse of the mapping in Set: [0, 2] gives Attacking|Recon, and an empty list gives
        /// None.
        /// </summary>
        TroopsKindToReview GetSelectedKinds() {
            var resultKinds = TroopsKindToReview.None;
            var kinds = TroopKindsIndexes.Value;
            if (kinds.Contains(0)) {
                resultKinds |= TroopsKindToReview.Attacking;
            }
            if (kinds.Contains(1)) {
                resultKinds |= TroopsKindToReview.Defensive;
            }
            if (kinds.Contains(2)) {
                resultKinds |= TroopsKindToReview.Recon;
            }
            return resultKinds;
        }

        protected virtual void SaveAllianceWallMessage(WallMessageIconTypeId selectedType) {
            var alianceMessage = new AllianceWallMessage() {
                CreatorId = AppModel.UserId,
                EventTime = AppModel.ServerTime.UtcNow.Add(SelectedTime.Value),
                TypeId = WallMessageTypeId.TroopsReview,
                GroupId = WallMessageGroupId.GlobalEvents,
                Icon = selectedType,
                AvailableForRanks = RankIndexes.Value.Select(i => AllianceMemberRankHelper.GetRankIdFromUIIndex(i)).ToList(),
                RequestedTroopsKind = GetSelectedKinds()
            };

            ExecuteAddCmd(alianceMessage);
        }

        public virtual void OnCreateClick() {
            // Negative and zero offsets pass here; only a missing time is rejected.
            if (!IsCorrectTime(SelectedTime, true)) {
                return;
            }

            SaveAllianceWallMessage(WallMessageIconTypeId.TroopsReview);
        }

        /// <summary>
        /// If a state is passed, Message must be non-null, since Set reads its members without a
        /// check.
        /// </summary>
        public new class State {
            public AllianceWallMessage Message;
        }
    }
}
