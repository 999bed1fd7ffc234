/*
 * Fills an artifact detail popup from one of two kinds of state: a placed scene object in a
 * numbered slot, or a bare object type shown outside the arsenal. Set reads the user once and
 * derives name, rarity, level, price, duration, bonus and availability flags. The warnings text is
 * built from those flags afterwards, so it must run after them. Button handlers pass the touched
 * slot index to callbacks supplied in the state; use, sell and take-back then close the popup,
 * while to-storage and remove leave it open.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Artifacts;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Artifacts;
using Assets.ViewModel.Base.Popups;
using Assets.Views;

namespace Assets.ViewModel.Base.TDR.Popups
{
    public class ArtifactNavigationContext : PopupContext<ArtifactNavigationContext.State>
    {
        /// <summary>
        /// Type id of the arsenal building, compared with each active building's TypeId in
        /// OnOpenArsenalClicked.
        /// </summary>
        private const long ArsenalTypeId = 139;

        public readonly ArtifactCellContext Artifact = new ArtifactCellContext();

        public readonly ArtifactBonusDescriptionContext Bonus = new ArtifactBonusDescriptionContext();

        public readonly ResourcesContext Price = new ResourcesContext();

        public readonly StringProperty ArtifactName = new StringProperty();

        public readonly StringProperty ArtifactType = new StringProperty();

        public readonly StringProperty ArtifactDuration = new StringProperty();

        public readonly StringProperty ArtifactLevel = new StringProperty();

        public readonly StringProperty Warnings = new StringProperty();

        public readonly BoolProperty IsInStorage = new BoolProperty();

        public readonly BoolProperty IsInTemp = new BoolProperty();

        public readonly BoolProperty IsActive = new BoolProperty();

        public readonly BoolProperty IsSalable = new BoolProperty();

        public readonly BoolProperty IsUsable = new BoolProperty();

        public readonly BoolProperty IsUsableByLevel = new BoolProperty();

        public readonly BoolProperty CanMoveToStorage = new BoolProperty();

        public readonly BoolProperty NotEnoughTime = new BoolProperty();

        public readonly BoolProperty IsLocallyMoved = new BoolProperty();

        public readonly BoolProperty HasWarnings = new BoolProperty();

        public readonly BoolProperty NeedToOpenArsenal = new BoolProperty();

        public readonly BoolProperty OpenedFromGM = new BoolProperty();

        /// <summary>
        /// The whole body runs inside one user read context, which GatherWarnings also uses, so
        /// user data is read once and released when Set ends.
        /// </summary>
        protected override void Set()
        {
            using (UserReadContext user = AppModel.ReadUser())
            {
                if (CurrentState.SceneObject != null)
                {
                    Artifact.FillCell(CurrentState.SceneObject);
                }
                else
                {
                    Artifact.FillCell(CurrentState.SceneObjectType);
                }
                // Slot and storage flags are computed only for states built with the slot
                // constructor. The type-only constructor sets IsntFromArsenal, so this block is
                // skipped and this call leaves those flags unset.
                if (!CurrentState.IsntFromArsenal && CurrentState.SceneObject != null)
                {
                    IsLocallyMoved.Set(CurrentState.IsArtifactLocallyMoved);
                    // A locally moved artifact is treated as having no storage id but still counts
                    // as in storage, so it gets IsInStorage true while IsInTemp and IsActive stay
                    // false.
                    ArtifactStorageId storageId = (IsLocallyMoved.Value ? ArtifactStorageId.None : CurrentState.SceneObject.ArtifactInfo.StorageId);
                    IsInStorage.Set(IsLocallyMoved.Value || storageId == ArtifactStorageId.Storage);
                    IsInTemp.Set(storageId == ArtifactStorageId.TemporaryStorage);
                    IsActive.Set(storageId == ArtifactStorageId.Active);
                    // The artifact is usable only when it really sits in Storage and an active
                    // slot is free; a locally moved item never qualifies because its id was forced
                    // to None.
                    IsUsable.Set(CurrentState.ActiveSlotsAvailable && storageId == ArtifactStorageId.Storage);
                    // Remaining construction time is checked only for an item with no storage id
                    // that was not moved locally. With 23.5 hours left, NotEnoughTime becomes
                    // true; in every other case this call leaves NotEnoughTime unchanged.
                    if (!IsLocallyMoved.Value && storageId == ArtifactStorageId.None)
                    {
                        if (CurrentState.SceneObject.ConstructionInfo.LeftTime.HasValue)
                        {
                            NotEnoughTime.Set(CurrentState.SceneObject.ConstructionInfo.LeftTime.Value.TotalHours < 24);
                        }
                    }
                    // Moving to storage and selling both require that the item was not moved
                    // locally and has at least a day left. Storage also needs a free storage slot,
                    // and selling needs CanBeSold.
                    CanMoveToStorage.Set(!IsLocallyMoved.Value && !NotEnoughTime.Value && CurrentState.StorageSlotsAvailable);
                    IsSalable.Set(!IsLocallyMoved && !NotEnoughTime.Value && CurrentState.SceneObject.CanBeSold());
                }
                OpenedFromGM.Set(CurrentState.ArtifactFromGM);
                // NeedToOpenArsenal is true only for type-only states that were not opened from
                // GM.
                NeedToOpenArsenal.Set(CurrentState.IsntFromArsenal && !CurrentState.ArtifactFromGM);

                // Placed objects resolve their type from static data by TypeId, and type-only
                // states use the type they were built with. A null result skips name, rarity,
                // level, price and the level check.
                SceneObjectType objectType = CurrentState.SceneObject != null ? StaticData.GetObjectType(CurrentState.SceneObject.TypeId) : CurrentState.SceneObjectType;
                if (objectType != null)
                {
                    ArtifactTypeInfo artifactInfo = objectType.ArtifactInfo;
                    if (artifactInfo != null)
                    {
                        ArtifactName.Set(objectType.Name);
                        ArtifactType.Set(ArtifactUtils.GetRarenessNameById(artifactInfo.Rareness));
                        ArtifactLevel.Set(artifactInfo.Level);
                        Price.Set(artifactInfo.SellingPrice);
                        // The level check passes when the artifact level does not exceed the
                        // user's experience level; for example, level 5 against user level 5
                        // passes.
                        IsUsableByLevel.Set(artifactInfo.Level <= user.Experience.Level);
                    }
                }

                /// duration
                if (CurrentState.SceneObject != null)
                {
                    ArtifactObjInfo artifact = CurrentState.SceneObject.ArtifactInfo;
                    if (artifact != null)
                    {
                        // FromDays followed by TotalDays returns the same day count. So 7 days to
                        // live formats as 7, the localized day word and a trailing space.
                        string durationString = string.Format("{0} {1} ", TimeSpan.FromDays(artifact.DaysToLive).TotalDays, Localizer.SafeLocalize("utils-common-dateUtils-day"));
                        ArtifactDuration.Set(durationString);
                    }
                }
                else if (CurrentState.SceneObjectType != null)
                {
                    double artifactMultipleDurationInHours = 0;
                    // A null ActiveDays formats as 0 days.
                    if (CurrentState.SceneObjectType.ArtifactInfo.ActiveDays != null)
                    {
                        artifactMultipleDurationInHours = TimeSpan.FromDays(CurrentState.SceneObjectType.ArtifactInfo.ActiveDays.Value).TotalDays;
                    }
                    string durationString = string.Format("{0} {1} ", artifactMultipleDurationInHours, Localizer.SafeLocalize("utils-common-dateUtils-day"));
                    ArtifactDuration.Set(durationString);
                }

                // Warnings are gathered only for placed objects, and only after every flag above
                // is set, because GatherWarnings reads those flags.
                if (CurrentState.SceneObject != null)
                {
                    Bonus.Init(CurrentState.SceneObject);
                    GatherWarnings(user);
                }
                else if (CurrentState.SceneObjectType != null)
                {
                    Bonus.Init(CurrentState.SceneObjectType);
                }
            }
        }

        /// <summary>
        /// Adds one localized line per condition that holds, each ending in a newline, in this
        /// fixed order: time, active slots, storage slot, time subtraction, level, warehouse. Every
        /// check requires the item not to be locally moved, so such items get empty warnings.
        /// </summary>
        private void GatherWarnings(UserReadContext user)
        {
            string warnings = string.Empty;
            if (!IsLocallyMoved.Value && NotEnoughTime.Value)
            {
                warnings += Localization.Get("artifactsForm_warningNotEnoughTime") + "\n";
            }
            if (!IsLocallyMoved.Value && !IsUsable.Value && IsInStorage.Value)
            {
                warnings += Localization.Get("artifactsForm_warningNotEnoughActiveSlots") + "\n";
            }
            if (!IsLocallyMoved.Value && !CanMoveToStorage.Value)
            {
                warnings += Localization.Get("artifactsForm_warningNeedSlot") + "\n";
            }
            if (!IsLocallyMoved.Value && IsActive.Value)
            {
                warnings += Localization.Get("artifactsForm_warningAboutTimeSubstraction") + "\n";
            }
            // Uses SceneObject.GetArtifactLevel rather than the static type level that Set reads
            // for IsUsableByLevel.
            if (!IsLocallyMoved.Value && user.Experience.Level < CurrentState.SceneObject.GetArtifactLevel())
            {
                warnings += Localization.Get("artifactsForm_warningNotEnoughLevel") + "\n";
            }
            SceneObjectType objectType = StaticData.GetObjectType(CurrentState.SceneObject.TypeId);
            if (objectType != null)
            {
                ArtifactTypeInfo artifactInfo = objectType.ArtifactInfo;
                // Warns when CanAddWithoutLost rejects the artifact's selling price for the user's
                // resources.
                if (artifactInfo != null && !IsLocallyMoved.Value && !user.Resources.CanAddWithoutLost(artifactInfo.SellingPrice))
                {
                    warnings += Localization.Get("artifactsForm_warningNeedWarehouse") + "\n";
                }
            }
            Warnings.Set(warnings);
            // A length above one is reached as soon as one warning with non-empty text is
            // appended, since each warning carries its own newline.
            HasWarnings.Set(warnings.Length > 1);
        }

        /// <summary>
        /// When no use callback was supplied, nothing happens and the popup stays open.
        /// </summary>
        public void OnUseClicked()
        {
            if (CurrentState.OnUseAction != null)
            {
                CurrentState.OnUseAction(CurrentState.TouchedSlot);
                Close(false);
            }
        }

        /// <summary>
        /// Unlike use and sell, this handler leaves the popup open after the callback.
        /// </summary>
        public void OnToStorageClicked()
        {
            if (CurrentState.OnToStorageAction != null)
            {
                CurrentState.OnToStorageAction(CurrentState.TouchedSlot);
            }
        }

        /// <summary>
        /// Before selling, checks whether the price in Price.Resources, filled in Set, can be added
        /// to the user's resources. If not, a Yes/No box asks first; only Yes sells and closes, and
        /// any other result leaves the popup open.
        /// </summary>
        public void OnSellClicked()
        {
            if (CurrentState.OnSellAction != null)
            {
                bool isCanAdd = false;
                // The read context is released before the dialog opens, so the dialog callback
                // runs without it.
                using (UserReadContext user = AppModel.ReadUser())
                {
                    isCanAdd = user.Resources.CanAddWithoutLost(Price.Resources);
                }
                if (!isCanAdd)
                {
                    ButtonContext.AlertButtonData[] buttons = new[] { new ButtonContext.AlertButtonData { Type = DialogResult.Yes }, new ButtonContext.AlertButtonData { Type = DialogResult.No } };
                    AppViewModel.Dialogs.OpenMessageBox(Localization.Get("quests_claimReward_resources_warning_message"), buttons,
                        result =>
                        {
                            if (result == DialogResult.Yes)
                            {
                                CurrentState.OnSellAction(CurrentState.TouchedSlot);
                                Close(false);
                            }
                        });
                }
                else
                {
                    CurrentState.OnSellAction(CurrentState.TouchedSlot);
                    Close(false);
                }

            }
        }

        /// <summary>
        /// This handler also leaves the popup open after the callback.
        /// </summary>
        public void OnRemoveClicked()
        {
            if (CurrentState.OnRemoveAction != null)
            {
                CurrentState.OnRemoveAction(CurrentState.TouchedSlot);
            }
        }

        public void OnTakeBackClicked()
        {
            if (CurrentState.OnTakeBackAction != null)
            {
                CurrentState.OnTakeBackAction(CurrentState.TouchedSlot);
                Close(false);
            }
        }

        public void OnOpenArsenalClicked()
        {
            // This is true when an arsenal building (type 139) is among the active buildings,
            // which is when the form may open.
            bool hasArsenal = false;
            using (UserReadContext user = AppModel.ReadUser())
            {
                IEnumerable<SceneObject> activeBuildings = user.Sector.GetActiveBuildings();
                foreach (SceneObject building in activeBuildings)
                {
                    if (building.TypeId == ArsenalTypeId)
                    {
                        hasArsenal = true;
                        break;
                    }
                }
            }
            if (hasArsenal)
            {
                // The popup closes before the artifacts form opens with a new, empty state.
                Close(false);
                AppViewModel.Forms.Open(FormType.ArtifactsForm, new ArtifactsContext.State());
            }
            else
            {
                //building not found
                AppModel.Notifications.Push("Artifact_ArsenalBuildingNeeded");
            }
        }

        public void OnCloseClick()
        {
            Close(false);
        }

        /// <summary>
        /// The slot constructor gives an arsenal state with a placed object. The type constructor
        /// gives a type-only state with SceneObject null and TouchedSlot 0. The callbacks are
        /// public fields set after construction.
        /// </summary>
        public class State
        {
            public readonly SceneObject SceneObject;
            public readonly int TouchedSlot;
            public readonly bool IsArtifactLocallyMoved;
            public readonly bool ActiveSlotsAvailable;
            public readonly bool StorageSlotsAvailable;
            public Action<int> OnUseAction;
            public Action<int> OnToStorageAction;
            public Action<int> OnSellAction;
            public Action<int> OnRemoveAction;
            public Action<int> OnTakeBackAction;
            public bool IsntFromArsenal;
            public SceneObjectType SceneObjectType;
            public bool ArtifactFromGM;

            public State(int slotIdx, SceneObject _Object, bool isArtifactLocallyMoved, bool activeSlotsAvailable, bool storageSlotsAvailable)
            {
                IsArtifactLocallyMoved = isArtifactLocallyMoved;
                TouchedSlot = slotIdx;
                SceneObject = _Object;
                ActiveSlotsAvailable = activeSlotsAvailable;
                StorageSlotsAvailable = storageSlotsAvailable;
            }

            /// <summary>
            /// artifactFromGM defaults to false, so NeedToOpenArsenal is true unless the caller
            /// passes true.
            /// </summary>
            public State(SceneObjectType objectType, bool artifactFromGM = false)
            {
                IsntFromArsenal = true;
                SceneObjectType = objectType;
                ArtifactFromGM = artifactFromGM;
            }
        }
    }
}
