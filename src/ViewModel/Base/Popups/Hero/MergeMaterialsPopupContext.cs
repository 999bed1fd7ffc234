/*
 * Shows a four-into-one material merge and runs the upgrade command for it. Set fills four source
 * slots at the material's grade and one result slot at the next grade. A single counter passed by
 * reference is shared across the five calls, so the slots show a count that steps down. After a
 * successful merge, the local count drops by four, a reward notification is pushed and Set runs
 * again to redraw the slots.
 */
using System.Reflection;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Hero.Commands;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Hero;
using UnityEngine;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Popups.Hero
{
    public class MergeMaterialsPopupContext : PopupContext<MergeMaterialsPopupContext.State>
    {
        public readonly MaterialContext Material1 = new MaterialContext();
        public readonly MaterialContext Material2 = new MaterialContext();
        public readonly MaterialContext Material3 = new MaterialContext();
        public readonly MaterialContext Material4 = new MaterialContext();
        public readonly MaterialContext MainMaterial = new MaterialContext();
        public readonly StringProperty MaterialName = new StringProperty();
        public readonly StringProperty GradeName = new StringProperty();
        public readonly IntProperty Grade = new IntProperty();
        public readonly StringProperty SourceCountLabel = new StringProperty();
        public readonly AnimatorTriggerProperty MergeAnimStateId = new AnimatorTriggerProperty();

        protected override void Set()
        {
            // Missing data is logged and leaves every property as it was.
            if (CurrentState.Data == null)
            {
                LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType).Error("Error creating MergeMaterialsPopupContext - no MaterialData provided");
                return;
            }

            // Indexer lookup by material type id.
            var craftItemType = StaticData.Current.HeroData.CraftMaterialById[CurrentState.Data.TypeId];
            MaterialName.Set(craftItemType.Name);
            GradeName.Set(Localizer.Instance.Localize(string.Format("forms-hero_gradeName_{0}", CurrentState.Data.Grade)));
            Grade.Set(CurrentState.Data.Grade);            

            // The counter goes down after each of the first three slots only. A count of 6 shows
            // 6, 5, 4, 3 and then 3 for the result. A count of 2 shows 2, 1, 0, 0, 0 because the
            // counter stops at zero.
            var count = CurrentState.Data.Count;
            SetMaterialProperties(Material1, CurrentState.Data.Grade, ref count);
            SetMaterialProperties(Material2, CurrentState.Data.Grade, ref count); 
            SetMaterialProperties(Material3, CurrentState.Data.Grade, ref count); 
            SetMaterialProperties(Material4, CurrentState.Data.Grade, ref count, false);     
            SetMaterialProperties(MainMaterial, CurrentState.Data.Grade + 1, ref count, false);

            // Shows the original count, not the decremented counter.
            SourceCountLabel.Set(CurrentState.Data.Count);
        }


        private void SetMaterialProperties(MaterialContext mat, int grade, ref int downCounter, bool needToGoDown = true)
        {
            if (CurrentState.Data == null)
                return;

            mat.SetData(
                new MaterialItemData()
                    {
                        Count = downCounter,
                        Grade = grade,
                        TypeId = CurrentState.Data.TypeId
                    },
                false,
                null,
                true,
                true);

            if (needToGoDown && downCounter > 0)
                downCounter--;
        }


        public void ClosePopup()
        {
            Close(false);
        }


        public void OnMergeButtonClick()
        {
            // With fewer than four materials, only a warning notification is pushed and no command
            // is sent.
            if (CurrentState.Data.Count < 4)
            {
                AppModel.Notifications.PushLocalizedNotification(
                    Localizer.Instance.Localize("forms-forgeForm_mergeMaterialsPopupWarning"),
                    NotificationGroupId.None);
                return;
            }
            CallMergeCommand();
            // The trigger is set right after Execute is called, not inside the success callback.
            MergeAnimStateId.Set((int)MergeMaterialsAnimType.None);
        }


        private void CallMergeCommand(bool allMaterials = false)
        {
            var material = CurrentState.Data;
            if (material == null)
            {
                return;
            }
            // With allMaterials the count is rounded down to a multiple of four, for example 10
            // gives 8. The default path always asks for 4.
            var count = allMaterials ? material.Count - material.Count % 4
                                        : 4;
            new UpgradeMaterialCmd(material.TypeId, material.Grade, count)
                .IfOk(
                    cmd =>
                        {
                            var experienceDeltaCraftReward = ((UpgradeMaterialCmd)cmd).Response.Value;
                            // Lowers the local count so the Set call below redraws the slots with
                            // what remains.
                            CurrentState.Data.Count -= 4;

                            bool heroIsDead;
                            using (UserReadContext user = AppModel.ReadUser())
                            {
                                // The user is read only briefly to get the hero's state, and a
                                // dead hero gets no experience part in the reward text.
                                heroIsDead = user.Hero.State == Model.Base.Gameplay.Hero.Data.HeroState.Dead;
                            }

                            // The reward text is the material name followed by "(1)", plus the
                            // hero experience amount when the hero is alive.
                            var s = new System.Text.StringBuilder().AppendFormat(
                                "{0}(1)", StaticData.Current.HeroData.CraftMaterialById[material.TypeId].Name);

                            if (!heroIsDead)
                            {
                                s.AppendFormat(
                                    ", {0}({1})", Localizer.Instance.Localize("forms-common_heroExperience_name"), experienceDeltaCraftReward
                                    );
                            }

                            AppModel.Notifications.PushLocalizedNotification(
                                    Localizer.Instance.Localize("notification-reward", s),
                                    NotificationGroupId.Rewards);

                            Set();
                        }).Execute();
        }


        public class State
        {
            public MaterialItemData Data;
        }
    }
}
