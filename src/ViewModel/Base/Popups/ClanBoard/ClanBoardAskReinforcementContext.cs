/*
 * Ask popup for troop reinforcement requests. AskTypeIndex picks one of two buttons, Deff or
 * Recon, and Set resets it to Deff while presetting time and warning from the Troops group
 * settings. Saving maps that index to both an icon and a requested troops kind and sends a
 * TroopsRequestCustom message. The selectedType argument is not used; the icon comes from
 * GetWallMessageIconTypeId.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.ViewModel.Base.Popups.ClanBoard
{
    public class ClanBoardAskReinforcementContext : ClanBoardPrivateAskBase
    {
        /// <summary>
        /// Deff is 0 and Recon is 1; these are the values AskTypeIndex holds.
        /// </summary>
        private enum ButtonType
        {
            Deff, Recon,
        }

        protected override void Set()
        {
            // Each Set returns the selection to Deff.
            AskTypeIndex.Set((int) ButtonType.Deff);

            var settigns = StaticData.Current.AllianceData.AllianceWallSettings[WallMessageGroupId.Troops];
            if (settigns.DefaultEventStartDelay != null)
            {
                SetTime(TimeSpan.FromHours(settigns.DefaultEventStartDelay.Value));
            }

            SetWarning("popups-clanBoard_createEvent_activeTime", settigns.MessageLiveTime / 24);
        }

        protected override void SaveAllianceWallMessage(WallMessageIconTypeId selectedType)
        {
            if (!IsCorrectTime(SelectedTime))
            {
                return;
            }

            var alliance_wall_message = new AllianceWallMessage
            {
                Description = NoteText,
                TypeId = WallMessageTypeId.TroopsRequestCustom,
                Icon = GetWallMessageIconTypeId(),
                EventTime = AppModel.ServerTime.UtcNow.Add((TimeSpan)SelectedTime),
                RequestedTroopsKind = GetRequestedTroopsKind()
            };

            ExecuteAddCmd(alliance_wall_message);
        }

        public void OpenTimeSelection()
        {
            OpenTimeSelectionPopup(WallMessageGroupId.Troops, false);
        }

        private TroopsKindToReview? GetRequestedTroopsKind()
        {            
            // Any index other than 0 or 1 yields no troops kind.
            switch ((ButtonType)AskTypeIndex.Value)
            {
                case ButtonType.Deff:
                    return TroopsKindToReview.Defensive;
                case ButtonType.Recon:
                    return TroopsKindToReview.Recon;
                default:
                    return null;
            }
        }

        private WallMessageIconTypeId GetWallMessageIconTypeId()
        {
            // Any index other than 0 or 1 falls back to the Info icon.
            switch ((ButtonType)AskTypeIndex.Value)
            {
                case ButtonType.Deff:
                    return WallMessageIconTypeId.Deffence;
                case ButtonType.Recon:
                    return WallMessageIconTypeId.Recon;
                default:
                    return WallMessageIconTypeId.Info;
            }
        }
    }
}
