/*
 * Backs the bunker form: a building info tab for the sector's bunker, the user's troops currently
 * in the bunker, and battle parameters for those troops. Initialize finds the bunker and creates a
 * payload with the bunker order. Each Refresh refills the troop list, copies its counts into that
 * payload, then recomputes the battle parameters from it. Unit and troop change events trigger
 * refreshes.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Forms.SendTroops;
using Assets.ViewModel.Base.Forms.TroopsSending;
using Assets.Views.Base.Forms;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;

namespace Assets.ViewModel.Base.Forms.Bunker
{
    public class BunkerContext : FormContext<BunkerContext.State>
    {
        /// <summary>
        /// Research has the same value as BuildingInfo, 0, so both name the first tab.
        /// </summary>
        public enum Tab { BuildingInfo, TroopsInfo, Research = BuildingInfo }

        public readonly BoolProperty IsEmpty = new BoolProperty();
        public readonly StringProperty EmptyText = new StringProperty();
        public readonly BuildingInfoTabContext BuildingInfoTab = new BuildingInfoTabContext();
        public readonly TroopsGroupsContext BunkerTroops = new TroopsGroupsContext();
        public readonly TroopsBattlePrametersContext BattleParameters = new TroopsBattlePrametersContext();
        /// <summary>
        /// Created with 1, the numeric value of Tab.TroopsInfo.
        /// </summary>
        public readonly IntProperty TabIndex = new IntProperty(1);
        private readonly SceneObjectFinder _soFinder = new SceneObjectFinder();
        /// <summary>
        /// Payload with the Bunker order whose troop counts mirror the bunker list; the battle
        /// parameters are computed from it.
        /// </summary>
        private TroopsPayload _troopsPayload;

        protected override void Initialize(UserReadContext user)
        {
            _soFinder.SetObject(user.Sector.GetBuildingByType(BuildingTypeId.BuildingIdBunker));
            BattleParameters.Set(AppModel.UserId, MapObjectTypeId.UserOrLocation);
            _troopsPayload = new TroopsPayload { Order = TroopsOrderId.Bunker, Troops = new Troops() };
            TitleText.Set(Localization.Get("forms-formHelp_military_question7_name"));
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Units.OnUnitAdded);
            Subscriber.Enable(user.Units.OnUnitRemoved);
            Subscriber.Enable(user.Units.OnUnitStateChanged);
            Subscriber.Enable(user.Troops.OnTroopsChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            // Troops are set first so the payload holds current counts when RefreshParameters
            // reads it.
            SetBunkerTroops(user);
            BuildingInfoTab.Set(_soFinder.GetCorrespondingObject(user));
            BattleParameters.RefreshParameters(user, _troopsPayload, user.Id);
        }

        private void OnSendClicked()
        {
            SendTroopsForm.ToBunker();
        }

        private void OnRecallClicked()
        {
            SendTroopsForm.FromBunker();
        }

        private void SetBunkerTroops(UserReadContext user)
        {
            var bunkerTroops = TroopsFilterHelper.GetFilteredTroops(user, TroopsFilterCategories.ThisUserInBunker);
            BunkerTroops.Set(user, new TroopsGroupsContext.State
                {
                    TroopsCountByType = bunkerTroops,
                    Title = "form-formCommandCenter_tabMySector_bunker_control",
                    FilterCategories = TroopsFilterCategories.ThisUserInBunker,
                    OwnerId = AppModel.UserId
                });
            
            // The list is empty when the filter returns null or AotAny is false for the result.
            IsEmpty.Set(bunkerTroops == null || !bunkerTroops.AotAny());
            EmptyText.SetLocalizedValue("form-formCommandCenter_tabMySector_empty_list");
            BunkerTroops.SetViewMode();
            // The payload's troops receive the filtered result, so the battle parameters cover
            // exactly the troops shown in the bunker list.
            if (_troopsPayload != null && _troopsPayload.Troops != null)
                _troopsPayload.Troops.CountByType = bunkerTroops;
        }

        public class State
        {
            public Tab TabToOpen;
        }
    }
}
