/*
 * SellDrawingCmd is a user edit command registered as "SellDrawing" with the sold part. Edit
 * removes that part, credits the Resources price it receives, refreshes buying state and pushes a
 * sale notification.
 */
namespace Assets.Model.Base.Gameplay.Technologies.Commands {
    using Assets.Model.Base.Gameplay.Static;
    using Assets.Model.Base.Network.GameServer;
    using Assets.Model.Base.Gameplay.Users.Data;
    using Assets.Model.Base.Gameplay.Common;

    public class SellDrawingCmd : UserEditCmd<DrawingPart, Resources> {
        public SellDrawingCmd(DrawingPart part) {
            Init("SellDrawing", part);
        }

        protected override void Edit(UserEditContext user, DrawingPart soldDrawing, Resources sellPrice) {
            user.Drawings.RemoveDrawingPart(soldDrawing);
            user.Resources.Add(sellPrice);
            user.Buying.Update(true, false, true);
            AppModel.Notifications.Push("notification-technologies_drawingPartSell", NotificationGroupId.None);
        }
    }
}
