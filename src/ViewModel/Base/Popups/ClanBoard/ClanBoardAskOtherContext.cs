/*
 * Ask popup for "Other" group wall messages. Set presets the time from the group's default start
 * delay in hours, when one exists, and sets the warning to the live time in whole days. Saving
 * builds an Other-type message with the note, the chosen icon and an event time of server UTC now
 * plus the selected time, then hands it to ExecuteAddCmd.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.ViewModel.Base.Popups.ClanBoard
{
    public class ClanBoardAskOtherContext : ClanBoardPrivateAskBase
    {
        protected override void Set()
        {
            var settigns = StaticData.Current.AllianceData.AllianceWallSettings[WallMessageGroupId.Other];
            if (settigns.DefaultEventStartDelay != null)
            {
                SetTime(TimeSpan.FromHours(settigns.DefaultEventStartDelay.Value));
            }

            SetWarning("popups-clanBoard_createEvent_activeTime", settigns.MessageLiveTime / 24);
        }

        protected override void SaveAllianceWallMessage(WallMessageIconTypeId selectedType)
        {
            // SelectedTime is cast to TimeSpan below, so the method proceeds only when
            // IsCorrectTime accepts it.
            if (!IsCorrectTime(SelectedTime))
            {
                return;
            }

            var alliance_wall_message = new AllianceWallMessage
            {
                TypeId = WallMessageTypeId.Other,
                Description = NoteText,
                Icon = selectedType,
                EventTime = AppModel.ServerTime.UtcNow.Add((TimeSpan) SelectedTime)
            };

            ExecuteAddCmd(alliance_wall_message);
        }

        public void OpenTimeSelection()
        {
            OpenTimeSelectionPopup(WallMessageGroupId.Other, false);
        }
    }
}
