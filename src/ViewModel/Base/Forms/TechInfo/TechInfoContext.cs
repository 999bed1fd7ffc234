/*
 * Drives the technology info form. Its bindable properties describe one technology scene object:
 * level, descriptions, upgrade state, price, research progress, prerequisites, dependent items and
 * drawing parts. Its click handlers start buying, instant buying, boosting or cancelling that
 * object. The State names the object through a SceneObjectFinder, and every step re-resolves it
 * against the given user context, returning early when it is gone. Subscribe registers for
 * construction, level, buying, boost and own-drawing events; Refresh rebuilds everything through
 * SetTechInfo, while RefreshOnNormalized updates only progress, resources and price. Order inside
 * SetTechInfo matters because later steps read flags such as ProgressVisibility, IsDeveloped and
 * IsAvailable that earlier steps set.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.ViewModel.Base.Forms.Common;
using Assets.ViewModel.Base.Popups;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.ViewModel.Base.Forms.TechInfo
{
    /// <summary>
    /// Form context for a single technology; its nested State carries which object to show and
    /// whether the form was opened from the tech tree.
    /// </summary>
    public class TechInfoContext : FormContext<TechInfoContext.State>
    {
        public readonly StringProperty Level = new StringProperty();
        public readonly IntProperty TechId = new IntProperty();
        public readonly StringProperty CommonDescription = new StringProperty();
        public readonly StringProperty Description = new StringProperty();
        public readonly StringProperty IconUrl = new StringProperty();
        public readonly BoolProperty IsInvented = new BoolProperty();
        public readonly BoolProperty NeedsUpgrade = new BoolProperty();
        public readonly BoolProperty IsFullyUpgraded = new BoolProperty();
        public readonly BoolProperty IsUpgrade = new BoolProperty();
        /// <summary>
        /// Set to the same value as IsInvented (level above zero), so true selects the upgrade
        /// wording and false the first-research wording.
        /// </summary>
        public readonly BoolProperty UpgradeOrDevelopingLabel = new BoolProperty();
        public readonly BoolProperty IsUpgradable = new BoolProperty();
        public readonly RelatedObjItemContext DependedUnit = new RelatedObjItemContext();
        public readonly BoolProperty ShowDepended = new BoolProperty();
        /// <summary>
        /// Starts visible and is recomputed by SetProgress from the shop's cancel window on each
        /// refresh.
        /// </summary>
        public readonly BoolProperty ShowCancel = new BoolProperty(true);
        public readonly BoolProperty IsDeveloping = new BoolProperty();
        public readonly Collection<RelatedObjItemContext> DependedItems = new Collection<RelatedObjItemContext>();
        public readonly BoolProperty IsAvailable = new BoolProperty();
        public readonly TechnologySaleInfoContext SaleInfo = new TechnologySaleInfoContext();
        /// <summary>
        /// ProgressVisibility and ButtonVisibility are kept in step: the action button shows only
        /// while nothing is under construction and the technology is not at max level.
        /// </summary>
        public readonly BoolProperty ProgressVisibility = new BoolProperty(false);
        public readonly BoolProperty ButtonVisibility = new BoolProperty(true);
        public readonly StringProperty DevelopTime = new StringProperty();
        /// <summary>
        /// BoostCost holds the instant boost gold price truncated to an int, FreeBoost is true when
        /// that price is effectively zero, and ForceBoost is always its opposite.
        /// </summary>
        public readonly IntProperty BoostCost = new IntProperty();
        public readonly BoolProperty FreeBoost = new BoolProperty();
        public readonly BoolProperty ForceBoost = new BoolProperty();
        public readonly BoolProperty ShowDuration = new BoolProperty();
        public readonly StringProperty ExperienceString = new StringProperty();
        public readonly StringProperty TimeString = new StringProperty();
        public readonly BoolProperty ShowNextBonus = new BoolProperty();
        /// <summary>
        /// LeftTime and StartValue are only rewritten when the in-progress state flips, giving a
        /// progress bar a starting fraction and a remaining duration in seconds to animate over.
        /// </summary>
        public readonly FloatProperty LeftTime = new FloatProperty();
        public readonly FloatProperty StartValue = new FloatProperty();
        public readonly BoolProperty ShowRequiredLabel = new BoolProperty();
        public readonly BoolProperty IsRequirementsBlockAvailable = new BoolProperty();
        public readonly StringProperty RequiredTechString = new StringProperty();
        public readonly StringProperty RequiredBuildString = new StringProperty();
        public readonly BoolProperty RequiredTech = new BoolProperty();
        public readonly BoolProperty RequiredBuild = new BoolProperty();
        public readonly Collection<RelatedObjItemContext> RequiredObjects = new Collection<RelatedObjItemContext>();
        public readonly BoolProperty IsDrawingsBlockAvailable = new BoolProperty();
        public readonly StringProperty DrawingsCount = new StringProperty();
        public readonly Collection<DrawingContext> Drawings = new Collection<DrawingContext>();

        /// <summary>
        /// True at max level; SetPriceData returns at once when it is set.
        /// </summary>
        public readonly BoolProperty IsDeveloped = new BoolProperty();

        /// <summary>
        /// Not assigned within this class; when true, SetUpgradeData keeps IsUpgrade false.
        /// </summary>
        public readonly BoolProperty IsSpecific = new BoolProperty();
        public readonly StringProperty SpecificDescription = new StringProperty();
        public readonly StringProperty SpecificPropertyName = new StringProperty();
        public readonly Collection<TechInfoSpecificTableItemContext> SpecificTableItems = new Collection<TechInfoSpecificTableItemContext>();

        /// <summary>
        /// Last in-progress flag seen by SetProgress; a difference from the current flag triggers
        /// ResetProgress.
        /// </summary>
        private bool _wasInProgress;
        /// <summary>
        /// Blocks a second free boost command while one is running; cleared when the command
        /// finishes, is cancelled or fails.
        /// </summary>
        private bool _isBoostProcessInProgress;
        /// <summary>
        /// Level captured at Subscribe; SetTechInfo compares against it to detect that research
        /// completed while the form was open.
        /// </summary>
        private int _lastLevel;

        public class State
        {
            /// <summary>
            /// When false, a level change closes this form by returning to the previous one.
            /// </summary>
            public bool FromTechTree;
            /// <summary>
            /// Resolves the target object against whichever user context a refresh passes in.
            /// </summary>
            public SceneObjectFinder SoFinder = new SceneObjectFinder();

            public State()
            {
            }

            /// <summary>
            /// Targets an existing scene object directly.
            /// </summary>
            public State(SceneObject so)
            {
                SoFinder.SetObject(so);
            }

            /// <summary>
            /// Looks up the user's technology object for the type's id.
            /// </summary>
            public State(UserReadContext user, SceneObjectType type)
                : this(user.Technologies[type.Id])
            {
            }

            /// <summary>
            /// Opens a user read context only for the lookup and disposes it afterwards; later
            /// refreshes resolve through the finder with their own context.
            /// </summary>
            public State(int sceneObjectTypeId)
            {
                using (UserReadContext user = AppModel.ReadUserOrUseCurrent())
                    SoFinder.SetObject(user.Technologies[sceneObjectTypeId]);
            }

            public State(SceneObjectType type)
                : this(type.Id)
            {
            }
        }

        public TechInfoContext()
        {
        }

        protected override void Initialize(UserReadContext user)
        {
            // The form always offers back navigation.
            CanGoBack.Set(true);
        }

        protected override void Subscribe(UserReadContext user)
        {
            // Subscriptions depend on the resolved object, so nothing is registered if it cannot
            // be found.
            SceneObject so = CurrentState.SoFinder.GetCorrespondingObject(user);
            if (so == null)
                return;

            // Remembered here so SetTechInfo can notice a level change from a later event.
            _lastLevel = so.Level;
            Subscriber.EnableOnNormalized(user);
            Subscriber.Enable(so.ConstructionInfo.Constructable.OnConstructionStarted);
            // The filter reads TechId when an event fires, so it relies on SetCommonData having
            // set it; with no drawing type for the technology every drawing event is ignored.
            Func<SceneObject, bool> isOwnDrawing = o =>
            {
                SceneObjectType drawingType = StaticData.GetDrawingForTechnology(TechId);
                return drawingType != null && o.TypeId == drawingType.Id;
            };
            Subscriber.Enable(user.Drawings.OnAdded, isOwnDrawing);
            Subscriber.Enable(user.Drawings.OnRemoved, isOwnDrawing);
            Subscriber.Enable(so.ConstructionInfo.Constructable.OnLevelChanged);
            Subscriber.Enable(user.Buying.OnBuyingUpdated);
            Subscriber.Enable(so.BuyableOnChanged);
            // Boost events for other objects are filtered out by comparing ids.
            Subscriber.Enable<long>(user.Buying.OnBoostApplied, id => so.Id == id);
        }

        private void OnFinish()
        {
            // Opened from the tech tree, the form stays open after research finishes; otherwise
            // control returns to the previous form.
            if (CurrentState.FromTechTree == false)
                AppViewModel.Forms.OpenPrevious();
        }

        protected override void Refresh(UserReadContext user)
        {
            SceneObject so = CurrentState.SoFinder.GetCorrespondingObject(user);
            if (so == null)
                return;

            // Only fails when the model is active and static data is missing; an inactive model
            // skips this check.
            if (AppModel.IsActive && StaticData.Current == null)
                throw new InvalidOperationException("Cannot init TechInfo without StaticData");

            if (CurrentState == null)
                throw new InvalidOperationException("CurrentState is null");

            // Resetting the flag makes SetProgress see a change whenever construction is running,
            // so every full refresh reseeds the progress bar values.
            _wasInProgress = false;
            if (user.Technologies.HasActiveTechnology(so.TypeId, 1))
                CompleteBoostStep();

            SetTechInfo(user);
        }

        protected override void RefreshOnNormalized(UserReadContext user)
        {
            // Lighter refresh on normalization: only timers, resource prices and price data are
            // updated, not descriptions, prerequisites or drawings.
            SceneObject so = CurrentState.SoFinder.GetCorrespondingObject(user);
            if (so == null)
                return;

            SetProgress(user, so);
            SetResourcesData(user, so);
            SetPriceData(user, so);
        }

        private void Clear()
        {
            // The collections are emptied before each rebuild; SetDependedData adds to
            // DependedItems for the command center, so without this items would pile up across
            // refreshes.
            Drawings.Set(null);
            DependedItems.Set(null);
            RequiredObjects.Set(null);
        }

        private void SetTechInfo(UserReadContext user)
        {
            Clear();
            SceneObject so = CurrentState.SoFinder.GetCorrespondingObject(user);
            if (so == null)
                return;

            // A level different from the one seen at Subscribe means research finished, which may
            // close the form through OnFinish.
            if (so.Level != _lastLevel)
                OnFinish();

            TitleText.Set(so.Type.Name);

            // SetProgress runs first so that ProgressVisibility is current when SetUpgradeData
            // computes ButtonVisibility.
            SetProgress(user, so);
            SetCommonData(so);
            IsDeveloped.Set(so.Level == so.MaxLevel);

            SetUpgradeData(so);
            SetDependedData(so);
            SetPriceData(user, so);
            SetRequiredObjects(user, so);
            SetDrawingsData(user, so);
        }

        private void SetCommonData(SceneObject so)
        {
            if (so == null)
                return;

            // Builds the level line from a localized prefix, current and max level; for level 2 of
            // 5 the text is the prefix followed by "2/5".
            Level.Set(string.Format("{0} {1}/{2}", Localizer.Instance.Localize("form-formTechnologyInfo_level"), so.Level, so.MaxLevel));
            TechId.Set(so.Type.Id);
            // The icon always comes from the level 1 graphics entry, whatever the current level.
            IconUrl.Set(so.Type.GraphicsInfo.LevelDictionary[1].FrameName);
            // A learned technology shows its upgrade description; an unlearned one shows its bonus
            // description.
            CommonDescription.Set(so.Level > 0 ? so.Type.TechnologyInfo.UpgradeDescription : so.Type.TechnologyInfo.BonusDescription);
            Description.Set(so.Type.Description);
        }

        private void SetUpgradeData(SceneObject so)
        {
            bool isUpgrade = so.Level > 0;
            UpgradeOrDevelopingLabel.Set(isUpgrade);
            TechnologyLevelInfo techInfo = so.Type.TechnologyInfo.GetLevelInfo(so.Level);
            // An upgrade view needs a learned technology, a non-specific form and level info for
            // the current level.
            IsUpgrade.Set(isUpgrade && !IsSpecific && techInfo != null);
            IsInvented.Set(so.Level > 0);
            IsFullyUpgraded.Set(so.Level == so.MaxLevel);
            NeedsUpgrade.Set(IsInvented && !IsFullyUpgraded);
            // Reads ProgressVisibility as SetProgress left it earlier in the same rebuild.
            ButtonVisibility.Set(!ProgressVisibility && !IsFullyUpgraded);
            ShowNextBonus.Set(so.MaxLevel > so.Level);
            if (!IsUpgrade)
                return;

            // Dependent troops are only looked up for upgrades, and only the first one is shown in
            // DependedUnit.
            List<SceneObjectType> dependedTroops = StaticData.GetDependentTroops(so.Type, so.Level).ToList();
            if (dependedTroops.Count > 0)
            {
                DependedUnit.Set(dependedTroops[0]);
                ShowDepended.Set(true);
            }
            else
                ShowDepended.Set(false);
        }

        private void SetRequiredObjects(UserReadContext context, SceneObject so)
        {
            // Missing prerequisites are computed once and cached on the buyable; a null list is
            // treated here and in SetPriceData as nothing missing.
            if (so.Buyable.MissingObjects == null)
                so.Buyable.MissingObjects = context.Buying.GetMissingObjects(so.RequiredObjects);

            // The prerequisites block needs the technology to be unavailable, not yet started and
            // missing something.
            IsRequirementsBlockAvailable.Set(!IsAvailable && so.ConstructionInfo.ConstructionStartTime == null && so.Buyable.MissingObjects != null);

            if (so.Buyable.MissingObjects != null)
            {
                List<RelatedObjItemContext> items = new List<RelatedObjItemContext>();
                foreach (RequiredObject item in so.Buyable.MissingObjects)
                {
                    RelatedObjItemContext itemContext = new RelatedObjItemContext();
                    SceneObjectType objectType = StaticData.GetObjectType(item.TypeId);

                    // Unknown types are skipped, as are drawing types, which the drawings block
                    // shows instead.
                    if (objectType == null)
                        continue;

                    if (objectType.DrawingInfo != null)
                        continue;

                    itemContext.Set(objectType, item.Level, false);
                    items.Add(itemContext);
                }
                // If every missing entry was filtered out, the block is hidden and RequiredObjects
                // stays empty from Clear.
                if (items.Count > 0)
                    RequiredObjects.Set(items);
                else
                    IsRequirementsBlockAvailable.Set(false);
            }

            List<string> reqTechnologies = new List<string>();
            List<string> reqBuildings = new List<string>();
            // Splits the shown prerequisites into technology names and building names; items of
            // any other kind appear in neither string.
            if (IsRequirementsBlockAvailable && RequiredObjects.AotAny())
            {
                foreach (RelatedObjItemContext itemContext in RequiredObjects)
                {
                    if (itemContext.Type.IsTechnology)
                    {
                        // Level 1 or below shows only the name; level 3 shows the name followed by
                        // the localized level word and 3 in parentheses.
                        if (itemContext.RequiredLevel <= 1)
                            reqTechnologies.Add(itemContext.Type.Name);
                        else
                            reqTechnologies.Add(string.Format("{0} ({1} {2})", itemContext.Type.Name,
                                                              Localizer.Instance.Localize(
                                                                  "form-formTechnologyInfo_level"),
                                                              itemContext.RequiredLevel));
                    }
                    else if (itemContext.Type.IsBuilding)
                    {
                        if (itemContext.RequiredLevel <= 1)
                            reqBuildings.Add(itemContext.Type.Name);
                        else
                            reqBuildings.Add(string.Format("{0} ({1} {2})", itemContext.Type.Name,
                                                            Localizer.Instance.Localize(
                                                                "form-formTechnologyInfo_level"),
                                                            itemContext.RequiredLevel));
                    }
                }
            }

            // With no entries the joined strings are empty, which turns the matching flags and the
            // label off below.
            RequiredTechString.Set(string.Join(", ", reqTechnologies.ToArray()));
            RequiredBuildString.Set(string.Join(", ", reqBuildings.ToArray()));
            
            RequiredTech.Set(!string.IsNullOrEmpty(RequiredTechString));
            RequiredBuild.Set(!string.IsNullOrEmpty(RequiredBuildString));
            ShowRequiredLabel.Set(RequiredTech.Value || RequiredBuild.Value);
        }

        private void SetPriceData(UserReadContext context, SceneObject so)
        {
            // At max level no price or bonus data is rewritten, so these properties keep whatever
            // they last held.
            if (IsDeveloped)
                return;

            int experience = context.Experience.GetPoints(so, true);
            // Available means nothing missing and construction not yet started.
            IsAvailable.Set(so.Buyable.MissingObjects == null && !IsDeveloped && so.ConstructionInfo.ConstructionStartTime == null);

            if (IsAvailable)
            {
                SaleInfo.Experience.Set(experience);
                // Construction time comes back in ticks and is shown as a short duration string.
                SaleInfo.ConstructionSeconds.Set(DateFormatHelper.GetDateTimeString(new TimeSpan(context.ConstructionData.GetConstructionTicks(so)), DateFormatModes.Short));
                SetBuyStatus(so);
            }

            SetResourcesData(context, so);
            string newBonusString = string.Empty;
            List<string> newBonuses = new List<string>();
            var levelInfos = so.Type.TechnologyInfo.LevelInfos;
            // The learned-bonus text needs a learned technology and at least one level info entry;
            // otherwise the per-type unlearned text is used.
            if (so.Level > 0 && levelInfos.Length > 0)
            {
                // The defence-based text is used only when every level info carries a non-empty
                // defence bonus table.
                Func<TechnologyLevelInfo, bool> hasBonus = info => info.TroopsDefBonus != null && info.TroopsDefBonus.Count != 0;

                if (levelInfos.All(hasBonus))
                {
                    // Shows the increase from the previous level, taking each table's first value;
                    // with 15 at the current level and 10 before it the argument is "5%".
                    newBonuses.Add(string.Format(Localizer.Instance.Localize("form-formTechnologyInfo_newBonusDescription_defence"),
                                                 levelInfos[so.Level].TroopsDefBonus.First().Value -
                                                 levelInfos[so.Level - 1].TroopsDefBonus.First().Value + "%"));
                    // Attack and recon increases are added only when both adjacent levels have
                    // entries for them.
                    if (levelInfos[so.Level].TroopsAttackBonus != null && levelInfos[so.Level].TroopsAttackBonus.Count > 0 &&
                        levelInfos[so.Level - 1].TroopsAttackBonus != null && levelInfos[so.Level - 1].TroopsAttackBonus.Count > 0)
                    {
                        newBonuses.Add(string.Format(Localizer.Instance.Localize("form-formTechnologyInfo_newBonusDescription_attack"),
                                                     levelInfos[so.Level].TroopsAttackBonus.First().Value -
                                                     levelInfos[so.Level - 1].TroopsAttackBonus.First().Value + "%"));
                    }
                    if (levelInfos[so.Level].TroopsReconBonus != null && levelInfos[so.Level].TroopsReconBonus.Count > 0 &&
                        levelInfos[so.Level - 1].TroopsReconBonus != null && levelInfos[so.Level - 1].TroopsReconBonus.Count > 0)
                    {
                        newBonuses.Add(string.Format(Localizer.Instance.Localize("form-formTechnologyInfo_newBonusDescription_recon"),
                                                     levelInfos[so.Level].TroopsReconBonus.First().Value -
                                                     levelInfos[so.Level - 1].TroopsReconBonus.First().Value + "%"));
                    }
                    // Arguments are the comma-joined increases, the bonus description and the
                    // experience points.
                    newBonusString = string.Format(Localizer.Instance.Localize("form-formTechnologyInfo_newBonusDescription_learned"), string.Join(", ", newBonuses.ToArray()), so.Type.TechnologyInfo.BonusDescription, experience);
                }
                else
                    newBonusString = Localizer.Instance.Localize("form-formTechnologyInfo_bonusDescription_nolearned_" + so.TypeId, experience);
            }
            else
                newBonusString = Localizer.Instance.Localize("form-formTechnologyInfo_bonusDescription_nolearned_" + so.TypeId, experience);
            ExperienceString.Set(newBonusString);
        }

        private void SetResourcesData(UserReadContext user, SceneObject so)
        {
            // Prices and boost data are updated only while a next level exists above the current
            // one and within max level.
            if (so.NextLevel <= so.MaxLevel && so.NextLevel > so.Level)
            {
                // Missing resources are passed with each price so the sale info can show what is
                // lacking.
                SaleInfo.Price.Set(user.Shop.GetPrice(so.Type, so.NextLevel), string.Empty,
                    so.Buyable.MissingResources);
                
                SaleInfo.GoldMoneyPrice.Set(user.Shop.GetInstantPrice(so.Type, so.NextLevel), string.Empty,
                    so.InstantBuyable.MissingResources);

                SaleInfo.SetTechResearchItemsPrice(user, so);

                SetBoostData(user, so);
            }
        }

        private void SetBoostData(UserReadContext user, SceneObject so)
        {
            double price = user.Shop.GetInstantObjectBoostPrice(so).GoldMoney;
            BoostCost.Set((int)price);
            // The small tolerance treats a near-zero floating price as free; at 0.00005 gold
            // BoostCost shows 0 and FreeBoost is true.
            FreeBoost.Set(price <= 0.0001);
            ForceBoost.Set(FreeBoost.Value == false);
        }

        private void SetBuyStatus(SceneObject so)
        {
            // The upgrade button is enabled only for the CanBeBought status.
            IsUpgradable.Set(so.Buyable.Status == BuyableStatus.CanBeBought);
        }

        private void SetDrawingsData(UserReadContext user, SceneObject so)
        {
            if (so == null)
                return;
            List<DrawingContext> drawings = new List<DrawingContext>();
            SceneObjectType drawingType = StaticData.GetDrawingForTechnology(so.TypeId);
            if (drawingType == null)
                return;
            // The total part count comes from the drawing type, collected parts from the user's
            // drawing object, which may not exist yet.
            int drawingsMaxParts = drawingType.DrawingInfo.PartsCount;
            SceneObject drawing = user.Drawings.GetDrawingForTechnology(so.TypeId);
            int drawingsUsersParts = drawing == null ? 0 : drawing.DrawingInfo.PartsCollected;
            // Shows collected parts over total, e.g. 3 of 8 collected gives the localized label
            // followed by "3/8".
            string drawingsCountString = string.Format("{0} {1}/{2}", Localizer.Instance.Localize("forms-formBlackMarket_drawings"), drawingsUsersParts, drawingsMaxParts);
            DrawingsCount.Set(drawingsCountString);

            drawings = new List<DrawingContext>();
            // One context per part: collected when its count is above zero, a 1-based index, its
            // count, and whether the technology is learned.
            for (int i = 0; i < drawingsMaxParts; i++)
            {
                DrawingContext drawingContext = new DrawingContext().Set(so.Type, drawing != null && drawing.DrawingInfo.DrawingParts[i] > 0, i + 1,
                                                                drawing == null ? 0 : drawing.DrawingInfo.DrawingParts[i], so.Level > 0);
                drawings.Add(drawingContext);
            }

            Drawings.Set(drawings);
        }

        /// <summary>
        /// Wraps each requirement in a related-object item context.
        /// </summary>
        private List<RelatedObjItemContext> GetRequiredObjList(IEnumerable<RequiredObject> requiredObjects)
        {
            return requiredObjects.Select((item, i) =>
                                          {
                                              RelatedObjItemContext itemContext = new RelatedObjItemContext();
                                              itemContext.Set(item, false);
                                              return itemContext;
                                          }).ToList();
        }

        private void SetDependedData(SceneObject so)
        {
            var depenedRequired = StaticData.GetDepenedRequireds(so.Type);
            // Avoids copying when the static data already returned a list, since items are read by
            // index below.
            var dependedRequiredObjs = (depenedRequired as List<RequiredObject>) ?? depenedRequired.ToList();

            // Level 0 means the technology is still being researched for the first time.
            IsDeveloping.Set(so.Level == 0);
            // Picks "finish in" wording during construction and upgrade-time wording otherwise.
            TimeString.Set(Localizer.Instance.Localize(so.ConstructionInfo.IsInProgress
                                                           ? "forms-formTechTree-controls-tecjObjectView-finishIn"
                                                           : "forms-formTechTree-controls-tecjObjectView-upGradeTime"));
            if (dependedRequiredObjs.AotAny())
            {
                // The command center shows only its first dependent entry.
                if (so.TypeId == (int)TechnologyTypeId.CommandCenter)
                {
                    RelatedObjItemContext relatedObjItemContext = new RelatedObjItemContext();
                    relatedObjItemContext.Set(dependedRequiredObjs[0], false);
                    DependedItems.Add(relatedObjItemContext);
                }
                else
                {
                    List<RelatedObjItemContext> items = GetRequiredObjList(dependedRequiredObjs);

                    // Orders items as other kinds first, then troops, then buildings; List.Sort is
                    // unstable, so order within one kind is not kept.
                    items.Sort((context, itemContext) =>
                        {
                            SceneObjectType contextType = context.Type;
                            SceneObjectType itemContextType = itemContext.Type;
                            if (contextType.IsBuilding)
                            {
                                return itemContextType.IsBuilding ? 0 : 1;
                            }

                            if (itemContextType.IsBuilding)
                            {
                                return -1;
                            }

                            if (contextType.IsTroop)
                            {
                                return itemContextType.IsTroop ? 0 : 1;
                            }

                            if (itemContextType.IsTroop)
                            {
                                return -1;
                            }

                            return 0;
                        });
                    DependedItems.Set(items);
                }
            }
        }

        /// <summary>
        /// Also called on normalization, so timers and visibility stay current without a full
        /// rebuild.
        /// </summary>
        public void SetProgress(UserReadContext user, SceneObject so)
        {
            bool progress = so.ConstructionInfo.IsInProgress;
            // Cancel is offered only while the shop reports a cancel time window and the object is
            // built.
            ShowCancel.Set(user.Shop.GetCancelTimeLeftSeconds(so) != null && so.IsBuilt);
            ProgressVisibility.Set(progress);
            ButtonVisibility.Set(!ProgressVisibility.Value && !IsFullyUpgraded.Value);
            if (_wasInProgress != progress)
            {
                ResetProgress(so);
                _wasInProgress = progress;
            }
            // Once construction has started, a remaining time of at least one second shows a
            // countdown; less than a second hides it.
            if (so.ConstructionInfo.ConstructionStartTime != null)
            {
                if (so.ConstructionInfo.LeftTime != null && so.ConstructionInfo.LeftTime.Value.TotalSeconds >= 1)
                {
                    ShowDuration.Set(true);
                    DevelopTime.Set(
                        DateFormatHelper.GetDateTimeString(
                            so.ConstructionInfo.LeftTime == null
                                ? new TimeSpan()
                                : so.ConstructionInfo.LeftTime.Value, DateFormatModes.Full));
                }
                else
                {
                    ShowDuration.Set(false);
                }
            }
            else if (so.Level < so.MaxLevel)
            {
                // Not started and below max level: shows the full construction duration, converted
                // from ticks to seconds, without the countdown.
                DevelopTime.Set(
                    DateFormatHelper.GetDateTimeString(TimeSpan.FromSeconds(user.ConstructionData.GetConstructionTicks(so) / TimeSpan.TicksPerSecond),
                                                       DateFormatModes.Full));
                ShowDuration.Set(false);
            }
        }

        private void ResetProgress(SceneObject so)
        {
            if (so.ConstructionInfo.LeftTime != null && so.ConstructionInfo.Progress != null)
            {
                // Progress is a percentage and becomes a fraction, e.g. 40 gives 0.4.
                StartValue.Set(so.ConstructionInfo.Progress.Value / 100.0f);
                LeftTime.Set((float)so.ConstructionInfo.LeftTime.Value.TotalSeconds);
            }
            else
            {
                StartValue.Set(0);
                // Without timing data the bar starts at zero with infinite remaining time, so it
                // does not advance.
                LeftTime.Set(float.PositiveInfinity);
            }
        }

        /// <summary>
        /// Resolves the object without an explicit user context; the optional resources are
        /// forwarded to the buy command.
        /// </summary>
        private void BuyTechnology(Resources missingResources = null, Resources resourcesPrice = null)
        {
            SceneObject so = CurrentState.SoFinder.GetCorrespondingObject();
            if (so == null)
                return;

            // The IfStarting callback runs once the command begins.
            new BuyTechnologyCmd(so, missingResources, resourcesPrice).IfStarting(cmd => SetBoostStep()).Execute();
        }

        private void InstantBuyTechnology(Resources missingResources = null, Resources resourcesPrice = null)
        {
            SceneObject so = CurrentState.SoFinder.GetCorrespondingObject();
            if (so == null)
                return;

            // The extra true argument requests an instant purchase.
            new BuyTechnologyCmd(so, missingResources, resourcesPrice, true).IfStarting(cmd => SetBoostStep()).Execute();
        }

        public void OnBuyClick()
        {
            // A fully upgraded technology that is not in progress only shows a notification.
            if (ProgressVisibility == false && IsFullyUpgraded)
            {
                AppModel.Notifications.Push("forms-alertTechExchange-basic_tech_studied", NotificationGroupId.None);
                return;
            }
            SceneObject so = CurrentState.SoFinder.GetCorrespondingObject();
            if (so == null)
                return;
            // The check receives BuyTechnology as a callback, so it can perform the purchase
            // itself; when it returns false nothing more happens here.
            if (!ConstructionHelper.CheckConstructionAvailability(
                so,
                BuyTechnology))
                return;
            BuyTechnology();
        }

        public void OnInstantBuyClick() 
        {
            if (ProgressVisibility == false && IsFullyUpgraded)
            {
                AppModel.Notifications.Push("forms-alertTechExchange-basic_tech_studied", NotificationGroupId.None);
                return;
            }
            SceneObject so = CurrentState.SoFinder.GetCorrespondingObject();
            if (so == null)
                return;
            if (!ConstructionHelper.CheckConstructionAvailability(
                so,
                InstantBuyTechnology, true))
                return;
            Resources price;
            // A short-lived read context is opened just to read the instant price for the next
            // level.
            using (UserReadContext user = AppModel.ReadUser())
                price = user.Shop.GetInstantPrice(so.Type, so.NextLevel);

            // Prices at or above the static threshold need confirmation; with a threshold of 50, a
            // price of 80 opens the dialog and 30 buys at once.
            if (price.GoldMoney >= StaticData.Current.CrystalsToShowInstantUpgradeAlert)
            {
                ButtonContext.AlertButtonData[] buttons =
                    {
                        new ButtonContext.AlertButtonData
                        {
                            Type = DialogResult.Ok,
                            ColorType = ButtonContext.ButtonColorType.Crystal,
                            ButtonCaption = Localizer.Instance.Localize("global-app_ok"),
                            GoldMoney = price.GoldMoney
                        },
                        new ButtonContext.AlertButtonData { Type = DialogResult.Cancel }
                    };
                AppViewModel.Dialogs.OpenMessageBox(
                    Localizer.Instance.Localize("popups-upgrade-confirmInstantUpgrade_message"),
                    buttons, result =>
                        {
                            // Only the Ok result buys; Cancel or closing the dialog does nothing.
                            if (result == DialogResult.Ok)
                                InstantBuyTechnology();
                        });
            }
            else
            {
                InstantBuyTechnology();
            }
        }

        public void OnBoostClick()
        {
            SceneObject so = CurrentState.SoFinder.GetCorrespondingObject();
            if (so == null)
                return;

            // A free boost runs the boost command directly; a paid boost opens the boost popup for
            // this object instead.
            if (FreeBoost)
            {
                // Ignores repeated clicks while the earlier free boost command has not ended.
                if (_isBoostProcessInProgress)
                    return;

                _isBoostProcessInProgress = true;

                new BuyBoostTdrCmd(BoostTypeId.InstantTechnology, so).IfCancelledOrError(
                    cmd => { _isBoostProcessInProgress = false; })
                    .IfStarting(cmd => CompleteBoostStep())
                    .IfFinished(cmd => { _isBoostProcessInProgress = false; }).Execute();
            }
            else
                AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(so));
        }

        public void OnCancelClick()
        {
            SceneObject so = CurrentState.SoFinder.GetCorrespondingObject();
            if (so == null)
                return;

            // The form is marked dirty both when cancelling starts and when it fails or is
            // cancelled, forcing a fresh refresh either way.
            new CancelBuyCmd(so).IfCancelledOrError(cmd => { MarkAsDirty(); }).IfStarting(cmd =>
                {
                    MarkAsDirty();
                    DisbaleWizard();
                }).Execute();
        }

        private static void SetBoostStep()
        {
        }

        private static void CompleteBoostStep()
        {
        }

        private static void DisbaleWizard()
        {
        }
    }
}
