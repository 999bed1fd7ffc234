/*
 * Drives the building info form. It resolves the scene object named by the form state, fills the
 * info tab, chooses which resources the header shows, and reacts when a building of the same type
 * finishes. Subscribe throws without a state, stores the building type id that OnBuildingFinished
 * compares against, and subscribes to the object's level, buyable and type change events. Refresh
 * resolves the object again, sets the title and header mode, and then calls OnRefresh. The nested
 * State class carries the finders, slot and mode, set through whichever constructor the caller
 * picks.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Artifacts;
using Assets.ViewModel.Base.Forms.Cyberlab;
using Assets.ViewModel.Base.Forms.Radar;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Assets.ViewModel.Base.Forms.Wonder;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Items.Data;

namespace Assets.ViewModel.Base.Forms.BuildingInfo
{
    public class BuildingInfoContext : FormContext<BuildingInfoContext.State>
    {
        #region HeaderResources display mode id's.
        /// <summary>
        /// Header layouts; the chosen value is exposed as an int through
        /// HeaderResourcesDisplayModeId.
        /// </summary>
        private enum HeaderResourcesDisplayMode
        {
            PrimaryAndGears,
            Primary,
            OnlyCrystals
        }
        #endregion

        public readonly BuildingInfoTabContext BuildingInfo = new BuildingInfoTabContext();
        public readonly IntProperty HeaderResourcesDisplayModeId = new IntProperty();

        /// <summary>
        /// Optional callback, run at the end of each Refresh after the title and header mode are
        /// set.
        /// </summary>
        public Action OnRefresh;

        /// <summary>
        /// Type id of the shown building, set in Subscribe. OnBuildingFinished opens a follow-up
        /// form only for a finished building of this type.
        /// </summary>
        private int _buildingTypeId;

        public BuildingInfoContext()
        {
        }

        protected override void Subscribe(UserReadContext user)
        {
            if (CurrentState == null)
                throw new InvalidOperationException("Cannot initialize BuildingInfoViewModel, wrong state.");
            // If the finder resolves to nothing for this user, setup stops here: no events are
            // subscribed and the type id is not stored.
            SceneObject soRef = CurrentState.SoFinder.GetCorrespondingObject(user);
            if (soRef == null)
                return;
            // CurrentSoFinder is pointed at an object only by the State constructor that takes a
            // current object; whatever it resolves to is passed on as is.
            BuildingInfo.Set(soRef, CurrentState.SlotId, CurrentState.CurrentSoFinder.GetCorrespondingObject(user), CurrentState.Mode);
            _buildingTypeId = soRef.TypeId;
            Subscriber.Enable(soRef.ConstructionInfo.Constructable.OnLevelChanged);
            Subscriber.Enable(soRef.BuyableOnChanged);
            Subscriber.Enable(soRef.ConstructionInfo.Constructable.OnTypeChanged);
			Subscriber.Enable(user.Sector.OnBuildingFinished, OnBuildingFinished);
        }

        /// <summary>
        /// Opens the form belonging to the just-finished building, such as the radar locations tab
        /// for an Industrial Radar or the matching unit shop tab for a troop building. Buildings of
        /// another type, and types with no case, open nothing. Every path returns true.
        /// </summary>
        private bool OnBuildingFinished(SceneObject sceneObject)
        {
			if (this._buildingTypeId != sceneObject.TypeId)
				return true;
			switch (sceneObject.TypeId)
			{
			case BuildingTypeId.BuildingIdIndustrialRadar:
				var radarState = new RadarContext.State
				{
					TabToOpen = RadarContext.Tab.RadarLocations
				};
				AppViewModel.Forms.Open(FormType.RadarForm, radarState);
				break;
			case BuildingTypeId.BuildingIdCyborgLaboratory:
				var cyberlabState = new CyberlabContext.State
				{
					TabToOpen = CyberlabContext.Tab.InvitedFriends,
					ForceOpened = true
				};
				AppViewModel.Forms.Open(FormType.CyberlabForm, cyberlabState);
				break;
			case BuildingTypeId.BuildingIdTradeGate:
				var tradeGatewayState = new TradeGatewayContext.State
				{
					TabToOpen = TradeGatewayContext.Tab.Resources
				};
				AppViewModel.Forms.Open(FormType.TradeGatewayForm, tradeGatewayState);
				break;
			case BuildingTypeId.BuildingIdArsenal:
				var artifactsState = new ArtifactsContext.State();
				AppViewModel.Forms.Open(FormType.ArtifactsForm, artifactsState);
				break;
			case BuildingTypeId.BuildingIdConsulate:
				var embassyState = new Embassy.EmbassyContext.State
				{
					TabToOpen = Embassy.EmbassyContext.Tab.AllianceInfo
				};
				AppViewModel.Forms.Open(FormType.EmbassyForm, embassyState);
				break;
			case BuildingTypeId.BuildingIdBioreactor:
				AppViewModel.Forms.Open(FormType.BioreactorForm, null);
				break;

            case BuildingTypeId.BuildingIdBarracks:
            case BuildingTypeId.BuildingIdDefensiveUnits:
            case BuildingTypeId.BuildingIdSpecialForcesUnits:
                // Barracks, defensive and special forces buildings open the infantry tab only when
                // the sector is not in wizard mode; the other unit buildings open their tab
                // regardless.
                if (!AppViewModel.SceneManager.MainSceneContext.Sector.WizardMode)
                {
                    var state = new UnitShop.UnitShopContext.State
                    {
                        TabToOpen = UnitShop.UnitShopContext.Tab.Infantry
                    };
                    AppViewModel.Forms.Open(FormType.UnitShopForm, state);
                }
                break;
            case BuildingTypeId.BuildingIdMotorizedInfantryFactory:
                {
                    var state = new UnitShop.UnitShopContext.State
                    {
                        TabToOpen = UnitShop.UnitShopContext.Tab.Armoured
                    };
                    AppViewModel.Forms.Open(FormType.UnitShopForm, state);
                }
                break;
            case BuildingTypeId.BuildingIdArtillerySystemsCenter:
                {
                    var state = new UnitShop.UnitShopContext.State
                    {
                        TabToOpen = UnitShop.UnitShopContext.Tab.Artillery
                    };
                    AppViewModel.Forms.Open(FormType.UnitShopForm, state);
                }
                break;
            case BuildingTypeId.BuildingIdAirbase:
                {
                    var state = new UnitShop.UnitShopContext.State
                    {
                        TabToOpen = UnitShop.UnitShopContext.Tab.Aerospace
                    };
                    AppViewModel.Forms.Open(FormType.UnitShopForm, state);
                }
                break;

			}
			return true;
        }

        protected override void Initialize(UserReadContext user)
        {
            // Going back is offered only when there is a previous form.
            this.CanGoBack.Set(AppViewModel.Forms.PreviousForm != null);
        }

        protected override void Refresh(UserReadContext user)
        {
            // The object is resolved again rather than kept from Subscribe. If it is gone, the
            // title, the header mode and the OnRefresh call are all skipped.
            SceneObject soRef = CurrentState.SoFinder.GetCorrespondingObject(user);
            if (soRef == null)
                return;

            TitleText.Set(soRef.Type.Name);

            SaleableLevelInfo[] levelInfos = soRef.Type.SaleableInfo.LevelInfos;
            // Below the maximum, the price is read at index Level, which under the
            // level-equals-index-plus-one numbering seen in UnlocksTech is the next level; at the
            // maximum, the last entry is used. For example, Level 3 of 10 reads entry 3, and Level
            // 10 reads entry 9.
            var levelPrice = (soRef.Level < soRef.MaxLevel) ? levelInfos[soRef.Level].Price : levelInfos[soRef.MaxLevel - 1].Price;

            bool isBuildForMilitary = false;
            // Military status comes from the top level's required items: the building counts as
            // military when they include the construction item.
            var requiredItemsCountByTypeId = levelInfos[soRef.MaxLevel - 1].RequiredItemsCountByTypeId;
            if (requiredItemsCountByTypeId != null)
                isBuildForMilitary = requiredItemsCountByTypeId.ContainsKey((int)ItemTypeId.ConstractionItem);

            // Any uranium, titanite or money cost selects a primary-resource header, with gears
            // added for military buildings. A price with none of these shows crystals only.
            if (levelPrice.Uranium > 0 || levelPrice.Titanite > 0 || levelPrice.Money > 0)
            {
                if (isBuildForMilitary)
                    HeaderResourcesDisplayModeId.Set((int)HeaderResourcesDisplayMode.PrimaryAndGears);
                else
                    HeaderResourcesDisplayModeId.Set((int)HeaderResourcesDisplayMode.Primary);
            }
            else
                HeaderResourcesDisplayModeId.Set((int)HeaderResourcesDisplayMode.OnlyCrystals);

            if (OnRefresh != null)
                OnRefresh();
        }

        /// <summary>
        /// Carries what the form needs to open: the finder for the shown building, an optional
        /// finder for a current object, the slot and the display mode.
        /// </summary>
        public class State
        {
            public int? SlotId;
            public BuildingInfoContext.BuildingInfoMode Mode;

            public SceneObjectFinder SoFinder = new SceneObjectFinder();
            public SceneObjectFinder CurrentSoFinder = new SceneObjectFinder();

            public State()
            {
            }

            public State(SceneObject sceneObjectRef)
            {
                SoFinder.SetObject(sceneObjectRef);
                Mode = BuildingInfoContext.BuildingInfoMode.Full;
            }

            /// <summary>
            /// Builds a not-yet-owned building of the given type and forces its level to
            /// requiredLevel, so the form shows that level with no slot.
            /// </summary>
            public State(SceneObjectType type, BuildingInfoContext.BuildingInfoMode mode, int requiredLevel)
            {
                SlotId = null;
                Mode = mode;
                SceneObject buildingRef = SceneObjectFactory.MakeBuyingBuilding(type);
                buildingRef.ConstructionInfo.Level = requiredLevel;
                SoFinder.SetObject(buildingRef);
            }

            /// <summary>
            /// Points the finder at the shop object for the type; the slot may be null.
            /// </summary>
            public State(SceneObjectType type, int? slotId)
            {
                SlotId = slotId;
                Mode = BuildingInfoContext.BuildingInfoMode.Full;
                SoFinder.SetShopSceneObjectByType(type);
            }

            public State(SceneObjectType type, int? slotId, SceneObject currentSotRef)
            {
                SlotId = slotId;
                Mode = BuildingInfoContext.BuildingInfoMode.Full;

                SoFinder.SetShopSceneObjectByType(type);
                CurrentSoFinder.SetObject(currentSotRef);
            }

            /// <summary>
            /// Resolves the type from static data by id and opens it with no slot in Full mode.
            /// </summary>
            public State(int sotId)
                : this(StaticData.GetObjectType(sotId), null)
            {
            }
        }

        /// <summary>
        /// Display mode passed through State into the info tab.
        /// </summary>
        public enum BuildingInfoMode
        {
            Shortened,
            Full,
            Info,
            /// <summary>
            /// No mode: the construction info is not shown.
            /// </summary>
            None
        }
    }
}
