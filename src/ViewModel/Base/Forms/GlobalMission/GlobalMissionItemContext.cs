/*
 * Shows one global mission bonus item. Set records the prototype id and count, takes the label
 * colour from the local quest when one exists, and sends a command for the item's picture, name,
 * description and count colour. OnClick closes all popups and opens the bonus popup from this
 * item's current property values. The popup's button is shown only when the user has a quest for
 * that prototype at click time.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Quests.GlobalMissions;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Forms.GlobalMission
{
    public class GlobalMissionItemContext : SimpleContext
    {
        public readonly StringProperty Count = new StringProperty();
        public readonly StringProperty ItemType = new StringProperty();
        public readonly StringProperty GMColor = new StringProperty();
        public readonly StringProperty ItemDesc = new StringProperty();
        public readonly StringProperty ItemName = new StringProperty();

        private int _prototypeId;
        private long _count;

        public void Set(UserReadContext user, int prototypeId, long count)
        {
            _prototypeId = prototypeId;
            _count = count;

            var quest = user.Quests.GetByPrototype(prototypeId);
            if (quest != null)
            {
                GMColor.Set(quest.GlobalMissionColor.LabelsColor);
            }
            // Runs even when no local quest exists. The count text is wrapped in the colour from
            // the command's response, not the quest's colour.
            new GetGlobalMissionUiDataCmd(prototypeId)
                .IfOk(cmd =>
                {
                    Count.Set($"[{cmd.Dto.LabelsColor}]{count}[-]");
                    ItemType.Set(cmd.Dto.ObjectPictureUrl);
                    ItemDesc.Set(cmd.Dto.ObjectDescription);
                    ItemName.Set(cmd.Dto.ObjectName);
                })
                .Execute();
        }

        public void OnClick()
        {
            AppViewModel.Popups.CloseAllPopups();

            bool showButton;
            var context = new GlobalMissionItemContext();
            using (var user = Model.Base.AppModel.ReadUser())
            {
                context.Set(user, _prototypeId, _count);
                var quest = user.Quests.GetByPrototype(_prototypeId);
                // The popup button depends on whether the quest for this prototype is found in the
                // user model during the click.
                showButton = quest != null;
            }

            // Copies this item's current property values into the popup state.
            AppViewModel.Popups.Open(PopupType.GMBonusPopup, new GMBonusPopupContext.State
            {
                Count = Count.Value,
                ItemType = ItemType.Value,
                GMColor = GMColor.Value,
                ItemDesc = ItemDesc.Value,
                ItemName = ItemName.Value,
                ShowButton = showButton
            });
        }
    }
}
