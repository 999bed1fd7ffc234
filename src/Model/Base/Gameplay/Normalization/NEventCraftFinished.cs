/*
 * When the hero's current craft order reaches its time, the hero is notified first and then the
 * order's finish time is cleared. The notification call therefore still sees the finish time set.
 */
using System;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.Normalization
{
    public class NEventCraftFinished : NEvent
    {
        public NEventCraftFinished(DateTime time)
            : base(time)
        {
        }

        protected override void PostProcess(UserEditContext user, DateTime fromTime)
        {
            user.Hero.NotifyCraftFinish();
            user.Hero.CurrentCraftOrder.ConstructionFinishTime = null;
        }
    }
}
