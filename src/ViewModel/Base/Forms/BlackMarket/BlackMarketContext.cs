/*
 * Holds the black market form's child contexts: three unit tabs that differ only in tab kind,
 * skins, items, the super hospital panel and event notifications. Initialize reads the optional
 * State to set the back button, the starting tab and the items sub-tab. It also routes the
 * infirmary tab's sub-tab index into the super hospital panel, so that panel can open the wonder
 * form on the matching sub-tab. Each normalized refresh updates the hospital countdown from the
 * nearest lost-unit time.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.GlobalEventsNotification;

namespace Assets.ViewModel.Base.Forms.BlackMarket
{
    public class BlackMarketContext : FormContext<BlackMarketContext.State>
    {
        public readonly BMUnitsTabContext UnitsTab = new BMUnitsTabContext(BMUnitsTabContext.UnitsTabKind.SimpleUnitsTab);
        public readonly BMUnitsTabContext StrategyUnitsTab = new BMUnitsTabContext(BMUnitsTabContext.UnitsTabKind.StrategyUnitsTab);
        public readonly BMUnitsTabContext InfirmaryTab = new BMUnitsTabContext(BMUnitsTabContext.UnitsTabKind.InfantryTab);
        public readonly SkinsTabContext SkinsTab = new SkinsTabContext();
        public readonly InfirmaryTabSuperHospitalContext InfirmaryTabSuperHospital = new InfirmaryTabSuperHospitalContext();

        public readonly GlobalEventsNotificationContext GlobalEventsNotification = new GlobalEventsNotificationContext(Quest.GlobalEventNotificationKey.BlackMarket);
        public readonly ItemsContext Items = new ItemsContext();

        public readonly IntProperty GlobalTabIndex = new IntProperty();

        public readonly StringProperty HospitalTimer = new StringProperty();
        public readonly BoolProperty HospitalIsEmpty = new BoolProperty();

        /// <summary>
        /// Open parameters; every use checks CurrentState for null first, so opening with no state
        /// is valid.
        /// </summary>
        public class State
        {
            public bool NeedToGoBack;
            public BMTabs TabToOpen;
            public BMNestedTab? SubTabToOpen;
            public Action OnCloseAction;
        }

        /// <summary>
        /// Values are cast to int and stored in GlobalTabIndex.
        /// </summary>
        public enum BMTabs
        {
            Items = 0,
            Skins = 1,
            StrategyUnits = 2,
            Units = 3,
            Hospital = 4,
            /// <summary>
            /// Resource packs and weapons are sold on the items tab.
            /// </summary>
            Conversion = Items,
            Weapons = Items
        }

        public enum BMNestedTab
        {
            First = 0,
            Second = 1,
            /// <summary>
            /// The special offers are the additional items of the second sub tab.
            /// </summary>
            Special = Second
        }

        public BlackMarketContext()
        {

        }

        protected override void Initialize(UserReadContext user)
        {
            base.Initialize(user);
            CanGoBack.Set(CurrentState != null && CurrentState.NeedToGoBack);
            // With no state, the form opens on Items (0).
            GlobalTabIndex.Set((int)(CurrentState != null ? CurrentState.TabToOpen : BMTabs.Items));
            TitleText.SetLocalizedValue("forms-common_black_market");
            // Links the infirmary tab to the super hospital panel before any refresh, so
            // HospitalSubTabIndex follows the infirmary sub-tab.
            InfirmaryTab.SetOnChangeSubTabIndexCallback(OnHospitalSubTabIndexChanged);
            if (CurrentState != null && CurrentState.SubTabToOpen != null)
            {
                // The requested sub-tab goes only to the items tab; Special resolves to index 1.
                Items.SetItemsTab((int) CurrentState.SubTabToOpen.Value);
            }
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.EnableOnNormalized();
        }

        protected override void RefreshOnNormalized(UserReadContext user)
        {
            var nearestUnitTime = user.Troops.GetNearestLostUnitTime();
            // A null time means no lost units. HospitalIsEmpty is set and the timer keeps its
            // previous text.
            if (nearestUnitTime == null)
            {
                HospitalIsEmpty.Set(true);
                return;
            }
            HospitalIsEmpty.Set(false);
            // Shows the time remaining from server UTC now until the nearest lost unit's time, in
            // short format.
            HospitalTimer.Set(DateFormatHelper.GetDateTimeString(nearestUnitTime.Value - AppModel.ServerTime.UtcNow, DateFormatModes.Short));
        }

        public override void OnCloseClick()
        {
            if (CurrentState != null && CurrentState.OnCloseAction != null)
            {
                // A supplied close action replaces the default close entirely; base.OnCloseClick
                // is not called.
                CurrentState.OnCloseAction();
            }
            else
            {
                base.OnCloseClick();
            }
        }

        public void OnHospitalSubTabIndexChanged(int newIndex)
        {
            InfirmaryTabSuperHospital.HospitalSubTabIndex = newIndex;
        }
    }
}
