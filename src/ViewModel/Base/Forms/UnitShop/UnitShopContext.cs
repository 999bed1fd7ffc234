/*
 * View models for the unit shop form and the cells of its production queue. UnitShopContext holds
 * four unit tabs and one queue tab, maps the requested tab or scroll target onto TabIndex, and
 * keeps only the selected tab enabled; on each refresh it also totals the orders in five factory
 * queues. UnitShopInnerQueueItemContext shows one queue cell for a troop type, possibly merging
 * several orders of that type, and opens either the unit info form or a queue details popup when
 * tapped. TroopsQueueGroup is a thin wrapper that answers sprite, name and orders for one queue
 * type.
 */
using System.Globalization;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Controls.GlobalEventsNotification;
using Assets.ViewModel.Base.Forms.UnitInfo;
using Assets.ViewModel.Base.Popups;
using System;
using Assets.Model.Base.Common.Misc;

namespace Assets.ViewModel.Base.Forms.UnitShop
{
    /// <summary>
    /// A cell is built by Set, then optionally grown with AddCount; Refresh runs on
    /// OnTroopsOrderChanged and rebuilds the Count text.
    /// </summary>
    public class UnitShopInnerQueueItemContext : RefreshableContext
    {

        public readonly StringProperty Count = new StringProperty();

        /// <summary>
        /// Number of orders merged into this cell; a value of 1 changes what OnOpenCallback opens.
        /// </summary>
        public readonly IntProperty NumSlotsAggregated = new IntProperty();

        public readonly Property<SceneObjectType> TroopType = new Property<SceneObjectType>();

        public readonly BoolProperty IsDefensiveUnit = new BoolProperty();
        public readonly BoolProperty IsAttackingUnit = new BoolProperty();
        public readonly BoolProperty IsReconUnit = new BoolProperty();
        public readonly BoolProperty IsSelectable = new BoolProperty();
        public readonly BoolProperty IsInStrategyGroup = new BoolProperty();
        public readonly BoolProperty IsFocused = new BoolProperty();

        public readonly StringProperty IconUrl = new StringProperty();
        public readonly BoolProperty IsBundleImage = new BoolProperty();

        /// <summary>
        /// Marks the cell holding the first order, which switches Count to the progress form.
        /// </summary>
        private bool _isFirstOrder;
        /// <summary>
        /// Sum of TotalCount over every order merged into the cell; Set resets it and AddCount
        /// grows it.
        /// </summary>
        long _totalCount;

        /// <summary>
        /// The order is kept through the finder and looked up on each access rather than stored
        /// directly.
        /// </summary>
        private readonly TroopsOrderFinder _orderFinder = new TroopsOrderFinder();
        public TroopsOrder Order { get { return _orderFinder.GetCorrespondingObject(); } }

       

        public UnitShopInnerQueueItemContext Set(SceneObjectType sot, TroopsOrder order, bool isFirstOrder = false)
        {
            // Type-derived flags and the icon are recomputed only when a different, non-null type
            // arrives; a null sot keeps the previous type.
            if (TroopType.Value != sot && sot != null)
            {
                TroopType.Set(sot);

                var troopKindId = sot.TroopsInfo.KindId;

                IsAttackingUnit.Set(troopKindId == TroopsKindId.Attacking);
                IsDefensiveUnit.Set(troopKindId == TroopsKindId.Defensive);
                IsReconUnit.Set(troopKindId == TroopsKindId.Recon);

                // The icon is taken from level 1 of the graphics info.
                IconUrl.Set(sot.GraphicsInfo.LevelDictionary[1].FrameName);

                var st = (TroopsTypeId) sot.Id;
                IsBundleImage.Set(st.IsMutant() || st.IsImperial() || st.IsSpecialForce());
            }

            this._isFirstOrder = isFirstOrder;

            var currentOrder = _orderFinder.GetCorrespondingObject();

            if (order != null)
            {   
                // A non-null order restarts aggregation: the total becomes this order's count and
                // the slot count becomes 1. A null order leaves both untouched.
                _totalCount = order.TotalCount;
                NumSlotsAggregated.Set(1);
                // The Count text is rebuilt here only when the tracked order changes; otherwise it
                // waits for the next Refresh.
                if (currentOrder != order)
                {
                    _orderFinder.SetObject(order);
                    UpdateCount();
                }
            }

            return this;
        }

        /// <summary>
        /// Merges another order of the same type. Set with TotalCount 5 followed by AddCount(5)
        /// twice gives a total of 15 over 3 slots; the Count text is not rebuilt here.
        /// </summary>
        public void AddCount(long count)
        {
            _totalCount += count;
            NumSlotsAggregated.Set(NumSlotsAggregated + 1);
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Troops.Factory.OnTroopsOrderChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            UpdateCount();
        }

        public void OnOpenCallback()
        {
            // Ignored when the app is inactive or no type has been set.
            if (!AppModel.IsActive || TroopType.Value == null) return;

            if (NumSlotsAggregated == 1)
            {
                AppViewModel.Forms.Open(FormType.UnitInfoForm,
                    new UnitInfoContext.State(TroopType.Value, UnitWrapperReadOnly.UnitSource.Default, null, TroopsOwnerType.Own, false));
            }
            else
            {
                // For merged cells, the popup gets the slot count, the overall total and the
                // tracked order's TotalCount as the size of one cell.
                AppViewModel.Popups.Open(PopupType.UnitQueueDetailsPopup,
                    new UnitQueueDetailsPopupContext.State
                    {
                        UnitSot = TroopType.Value,
                        CellsCount = NumSlotsAggregated.Value,
                        TotalUnitsCount = _totalCount,
                        UnitsInOneCell = _orderFinder.GetCorrespondingObject().TotalCount,
                    });
            }
        }

        void UpdateCount()
        {
            // Does nothing until an order is tracked.
            var order = _orderFinder.GetCorrespondingObject();
            if (order != null)
            {
                // The first order shows which unit is in production out of the total: a total of
                // 15 with 12 pending gives "(4/15)". Other cells show the plain total, formatted
                // with the invariant culture.
                Count.Set(_isFirstOrder ? 
                    string.Format("({0}/{1})", _totalCount - order.PendingCount + 1, _totalCount) : 
                    _totalCount.ToString(CultureInfo.InvariantCulture));
            }
        }
    }

    /// <summary>
    /// Every member except the constructor delegates to the queue type, so instances are created
    /// through Make.
    /// </summary>
    public class TroopsQueueGroup
    {
        protected TroopsQueueGroup()
        {
            _groupId = TroopsGroupId.Infantry;
        }

        private TroopsGroupId? _groupId;
        private TroopsQueueTypeId _troopsQueueType;

        public static TroopsQueueGroup Make(TroopsQueueTypeId troopsQueueType)
        {
            var group = new TroopsQueueGroup();
            // Groups built by Make carry no group id and are identified only by their queue type.
            group._groupId = null;
            group._troopsQueueType = troopsQueueType;

            return group;
        }

        public bool IsBioplasm
        {
            // True only for the biochips queue.
            get { return _troopsQueueType == TroopsQueueTypeId.Biochips; }
        }

        public string ToSprite()
        {
            return _troopsQueueType.ToSprite();
        }

        public string GetName()
        {
            return _troopsQueueType.ToLocalizedName();
        }

        public TroopsOrder GetFirstOrder(UserReadContext user)
        {
            return user.Troops.Factory.GetFirstOrder(_troopsQueueType);
        }

        public TroopsOrder[] GetOrders(UserReadContext user)
        {
            return user.Troops.Factory.GetOrders(_troopsQueueType);
        }
    }

    public class UnitShopContext : FormContext<UnitShopContext.State>
    {
        public class State
        {
            /// <summary>
            /// Overwritten by CheckTabToOpen whenever a scroll target is given.
            /// </summary>
            public Tab TabToOpen;
            /// <summary>
            /// Id of a troop type to scroll to. Its group decides the tab, and it is cleared once
            /// the user moves to a different tab.
            /// </summary>
            public int? ScrollToSceneObjectTypeId = null;
        }

        /// <summary>
        /// Values 0 to 4 double as TabIndex values, with Queue as 4; each alias shares the number
        /// of the tab it points to.
        /// </summary>
        public enum Tab
        {
            Infantry,
            Armoured,
            Artillery,
            Aerospace,
            Queue,
            /// <summary>
            /// The shop's troop kinds by their unit groups: cybernetic (human) units on the infantry
            /// tab, androids on the artillery tab, unit carriers on the aerospace tab.
            /// </summary>
            Cybernetic = Infantry,
            Android = Artillery,
            UnitCarriers = Aerospace
        }

        public readonly UnitShopTabContext Infantry = new UnitShopTabContext(Tab.Infantry);
        public readonly UnitShopTabContext Armoured = new UnitShopTabContext(Tab.Armoured);
        public readonly UnitShopTabContext Artillery = new UnitShopTabContext(Tab.Artillery);
        public readonly UnitShopTabContext Aerospace = new UnitShopTabContext(Tab.Aerospace);
        public readonly UnitShopQueueTabContext Queue = new UnitShopQueueTabContext();

        /// <summary>
        /// The one tab context kept enabled; it is null until TabIndexOnChange first runs.
        /// </summary>
        IContext _currentTab;

        public readonly IntProperty QueuesCount = new IntProperty();
        public readonly GlobalEventsNotificationContext GlobalEventsNotification = new GlobalEventsNotificationContext(Quest.GlobalEventNotificationKey.UnitShop);
        public readonly IntProperty TabIndex = new IntProperty();

        protected override void Initialize(UserReadContext user)
        {
            base.Initialize(user);
            CheckEmptyState();

            // Subscribed once here, so every later TabIndex change swaps the enabled tab.
            TabIndex.OnChange += TabIndexOnChange;

            TitleText.SetLocalizedValue("forms-formUnitShop-title");
            if (!AppModel.IsActive)
                MarkAsDirty();
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Troops.OnTroopsChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            // Static data is required only while the app is active; otherwise the refresh goes on
            // without it.
            if (AppModel.IsActive && StaticData.Current == null)
            {
                throw new InvalidOperationException("Cannot init UntiShop without StaticData");
            }

            CheckEmptyState();
            // Runs before the index is read, so a scroll target's group overrides TabToOpen.
            CheckTabToOpen();
            // Resets the queue scroll only when switching to the queue tab from another tab, not
            // when that tab is already shown.
            if (CurrentState.TabToOpen == Tab.Queue && (int)CurrentState.TabToOpen != TabIndex.Value)
            {
                Queue.InitScrollReset();
            }

            var tabIndex = (int) CurrentState.TabToOpen;
            // A changed index relies on the OnChange subscription to switch tabs. An unchanged
            // index calls the handler directly, so the tab is still enabled on every refresh.
            if (tabIndex != TabIndex)
            {
                TabIndex.Set(tabIndex);
            }
            else
            {
                TabIndexOnChange();
            }

            // Total number of orders across the infantry, armoured, artillery, aerospace and
            // biochips queues.
            QueuesCount.Set(
                user.Troops.Factory.GetOrders(TroopsQueueTypeId.Infantry).Length +
                user.Troops.Factory.GetOrders(TroopsQueueTypeId.Armoured).Length +
                user.Troops.Factory.GetOrders(TroopsQueueTypeId.Artillery).Length +
                user.Troops.Factory.GetOrders(TroopsQueueTypeId.Aerospace).Length +
                user.Troops.Factory.GetOrders(TroopsQueueTypeId.Biochips).Length
                );
        }

        private void CheckTabToOpen()
        {
            if (CurrentState.ScrollToSceneObjectTypeId != null)
            {
                var troopsId = (TroopsTypeId) CurrentState.ScrollToSceneObjectTypeId;
                var sot = StaticData.GetObjectType((int) troopsId);

                // Each base group and its "2" variant map to the same tab; any other group leaves
                // TabToOpen as it was.
                switch (sot.TroopsInfo.GroupId)
                {
                    case TroopsGroupId.Infantry:
                    case TroopsGroupId.Infantry2:
                        CurrentState.TabToOpen = Tab.Infantry;
                        break;
                    case TroopsGroupId.Armoured:
                    case TroopsGroupId.Armoured2:
                        CurrentState.TabToOpen = Tab.Armoured;
                        break;
                    case TroopsGroupId.Artillery:
                    case TroopsGroupId.Artillery2:
                        CurrentState.TabToOpen = Tab.Artillery;
                        break;
                    case TroopsGroupId.Aerospace:
                    case TroopsGroupId.Aerospace2:
                        CurrentState.TabToOpen = Tab.Aerospace;
                        break;
                }
            }
        }

        private void TabIndexOnChange()
        {
            var tab = (Tab)TabIndex.Value;
            // Moving to a tab other than the requested one drops the scroll target, so it is not
            // applied to the new tab.
            if (tab != CurrentState.TabToOpen)
                CurrentState.ScrollToSceneObjectTypeId = null;
            CurrentState.TabToOpen = tab;
            // Disables the previous tab before enabling the next, so only one tab context is
            // enabled once this returns.
            if (_currentTab != null)
                _currentTab.Disable();

            switch (tab)
            {
                case Tab.Infantry:
                    _currentTab = Infantry;
                    break;
                case Tab.Armoured:
                    _currentTab = Armoured;
                    break;
                case Tab.Artillery:
                    _currentTab = Artillery;
                    break;
                case Tab.Aerospace:
                    _currentTab = Aerospace;
                    break;
                case Tab.Queue:
                    _currentTab = Queue;
                    break;
                // An index outside 0 to 4 throws.
                default:
                    throw new InvalidOperationException("Tab doesn't exists");
            }

            if (_currentTab != null)
                _currentTab.Enable();
        }

        /// <summary>
        /// Only the selected tab and the notification are enabled along with the form; the other
        /// tabs stay disabled.
        /// </summary>
        protected override void EnableChildren()
        {
            if (_currentTab != null)
                _currentTab.Enable();

            GlobalEventsNotification.Enable();
        }

        protected override void DisableChildren()
        {
            if (_currentTab != null)
                _currentTab.Disable();

            GlobalEventsNotification.Disable();
        }
    }
}
