/*
 * Abstract base for timed ask popups that keeps the shared AskTypeIndex and NoteText.
 * OnCreateClick trims the note and picks the icon. It validates the fields and the time, and only
 * then calls the subclass's SaveAllianceWallMessage with that icon.
 */
using System;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups.ClanBoard
{
    public abstract class ClanBoardPrivateAskBase : ClanBoardTimedBasePopup<ClanBoardPrivateAskBase.State>
    {
        public class State
        {
            public AllianceWallMessage Message;
            public WallMessageIconTypeId? IconTypeId;
        }


        public readonly IntProperty AskTypeIndex =
            new IntProperty(0);

        public readonly StringProperty NoteText =
            new StringProperty();

        protected abstract void SaveAllianceWallMessage(WallMessageIconTypeId selectedType);

        public void OnCreateClick()
        {
            // A null note becomes an empty string before validation.
            string note = NoteText.Value != null ? NoteText.Value.Trim() : string.Empty;
            // An IconTypeId in the state overrides the button selection; otherwise AskTypeIndex is
            // cast straight to the icon enum.
            WallMessageIconTypeId wallMessageIconTypeId =
                CurrentState != null && CurrentState.IconTypeId.HasValue
                    ? CurrentState.IconTypeId.Value
                    : (WallMessageIconTypeId)AskTypeIndex.Value;

            if (!IsCorrectFields(note))
            {
                return;
            }

            if (!IsCorrectTime(SelectedTime))
            {
                return;
            }

            SaveAllianceWallMessage(wallMessageIconTypeId);
        }
	}
}
