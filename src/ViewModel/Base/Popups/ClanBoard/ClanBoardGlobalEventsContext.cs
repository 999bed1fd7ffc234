/*
 * Creates or edits a global event on the alliance wall, building on ClanBoardTroopsReviewContext's
 * Set, SelectedTime, RankIndexes and command helpers. A null CurrentState means create mode.
 * Otherwise Set copies the existing message's description, icon and title into the fields and
 * turns on edit mode. On save, SetCommandBegin runs first, then either a new GlobalEvent message
 * or an edit of the state's message is sent. Both paths set the event time to server UTC now plus
 * the selected time and map UI rank indexes to rank ids.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;

namespace Assets.ViewModel.Base.Popups.ClanBoard
{
    public class ClanBoardGlobalEventsContext : ClanBoardTroopsReviewContext
    {
        public readonly IntProperty AskTypeIndex =
            new IntProperty(0);

        public readonly StringProperty NoteText =
            new StringProperty();

        public readonly StringProperty EventName =
            new StringProperty();

        public readonly BoolProperty IsEditMode =
            new BoolProperty(false);

        protected override void Set()
        {
            // Base Set runs first; with no state the method returns and the fields keep their
            // create-mode defaults.
            base.Set();

            if (CurrentState == null)
            {
                return;
            }

            IsEditMode.Set(true);
            NoteText.Set(CurrentState.Message.Description);
            // The icon enum value is stored as the index, and OnCreateClick casts it back, so
            // index and icon value must match.
            AskTypeIndex.Set((int)CurrentState.Message.Icon);
            EventName.Set(CurrentState.Message.Title);
        }

        public override void OnCreateClick()
        {
            // Checks the time and requires both the note and the event name before saving.
            if (!IsCorrectTime(SelectedTime, true)
                || !IsCorrectFields(NoteText.Value, EventName.Value))
            {
                return;
            }

            SaveAllianceWallMessage((WallMessageIconTypeId)AskTypeIndex.Value);
        }

        protected override void SaveAllianceWallMessage(WallMessageIconTypeId selectedType)
        {
            SetCommandBegin();

            if (CurrentState == null)
            {
                ExecuteAddWallCmd(selectedType);
            }
            else
            {
                ExecuteEditCmd(selectedType);
            }
        }

        private void ExecuteEditCmd(WallMessageIconTypeId selectedType)
        {
            // Changes are written onto the state's message and sent with an edit command. Only
            // success closes the popup; SetCommandEnd runs once the command finishes either way.
            AllianceWallMessage wallMessage = CurrentState.Message;

            wallMessage.Icon = selectedType;
            wallMessage.AvailableForRanks = RankIndexes.Value
                .Select(i => AllianceMemberRankHelper.GetRankIdFromUIIndex(i))
                .ToList();
            wallMessage.EventTime = AppModel.ServerTime.UtcNow.Add((TimeSpan)SelectedTime);
            wallMessage.Description = NoteText;
            wallMessage.Title = EventName;

            new AllianceWallEditCmd(wallMessage)
                .IfOk(cmd => OnCloseClick())
                .IfFinished(cmd => SetCommandEnd())
                .Execute();
        }

        private void ExecuteAddWallCmd(WallMessageIconTypeId selectedType)
        {
            // A new message records the creator and uses the GlobalEvents group with the
            // GlobalEvent type.
            var alliance_wall_message = new AllianceWallMessage
            {
                CreatorId = AppModel.UserId,
                EventTime = AppModel.ServerTime.UtcNow.Add((TimeSpan)SelectedTime),
                Description = NoteText,
                Title = EventName,
                TypeId = WallMessageTypeId.GlobalEvent,
                GroupId = WallMessageGroupId.GlobalEvents,
                Icon = selectedType,
                AvailableForRanks =
                    RankIndexes.Value.Select(i => AllianceMemberRankHelper.GetRankIdFromUIIndex(i)).ToList()
            };

            ExecuteAddCmd(alliance_wall_message);
        }
    }
}
