/*
 * Drives the artifact window: it keeps a 66-slot layout of artifact ids and mirrors it into three
 * cell collections, active slots 0–5, quarantine slots 6–15 and repository slots 16–65. In the
 * layout, -1 marks a locked slot, 0 an empty slot, and any other value is an artifact id. Moves
 * into active slots are first kept as local transitions and replayed over every fresh server
 * layout; they are sent to the server only when the player confirms activation. Storage moves,
 * removals and sales are sent at once. Slot clicks open a navigation popup, which calls back into
 * the listener methods at the end of the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Artifacts.Commands;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;
using Assets.ViewModel.Base.TDR.Popups;
using ArtifactNavigationContext = Assets.ViewModel.Base.Popups.ArtifactNavigationContext;
using UnityEngine;
using UnityEngine.Assertions;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Artifacts;

namespace Assets.ViewModel.Base.Forms.Artifacts
{
    /// <summary>
    /// Each refresh rebuilds _localLayout from the server layout plus the pending transitions, then
    /// redraws the cells, the bonus list and the titles.
    /// </summary>
    public class ArtifactsContext : FormContext<ArtifactsContext.State>, ArtifactNavigationContext.IListener
    {
        /// <summary>
        /// One pending move of an artifact between two global slot indices that has not yet been
        /// sent to the server.
        /// </summary>
        private class LocalTransition : IEquatable<LocalTransition>
        {
            public readonly int SlotIdxFrom;
            public readonly int SlotIdxTo;
            public readonly long ArtifactId;

            public LocalTransition(int idxFrom, int idxTo, long artifactId)
            {
                SlotIdxFrom = idxFrom;
                SlotIdxTo = idxTo;
                ArtifactId = artifactId;
            }

            /// <summary>
            /// Equality looks only at the artifact id, so List.Remove on _artifactsTransitions
            /// removes the first entry for that artifact, whatever its slots.
            /// </summary>
            public bool Equals(LocalTransition other)
            {
                return ArtifactId == other.ArtifactId;
            }
        }

        public class State
        {
            
        }

        public readonly BoolProperty EmptyLabelShow = new BoolProperty(false);
        public readonly BoolProperty ReadyToActivate = new BoolProperty();
        public readonly BoolProperty HasArtifactInActiveSlot = new BoolProperty();

        public readonly StringProperty RepositoryTitle = new StringProperty();
        public readonly StringProperty QuarantineTitle = new StringProperty();
        public readonly Collection<ArtifactBonusDescriptionContext> Bonuses = new Collection<ArtifactBonusDescriptionContext>();

        public readonly Collection<ArtifactCellContext> RepositoryCells = new Collection<ArtifactCellContext>();
        public readonly Collection<ArtifactCellContext> QuarantineCells = new Collection<ArtifactCellContext>();   
        public readonly Collection<ArtifactCellContext> ActiveCells = new Collection<ArtifactCellContext>();

        /// <summary>
        /// Pending moves in the order they were made; while this list is non-empty, ReadyToActivate
        /// is true.
        /// </summary>
        readonly List<LocalTransition> _artifactsTransitions = new List<LocalTransition>();
        /// <summary>
        /// Working copy of the layout indexed by global slot: the server layout with the pending
        /// transitions applied forward.
        /// </summary>
        readonly List<long> _localLayout = new List<long>();
        private static readonly Assets.Model.Base.Common.Logging.ILog Log = Assets.Model.Base.Common.Logging.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        private static Action<Model.Base.Network.GameServer.IGameCmd> cbf;

        /// <summary>
        /// Enables the base form's subscription to layout changes of the user's artifact data.
        /// </summary>
        protected override void Subscribe(Model.Base.Gameplay.UserReadContext user)
        {
            Subscriber.Enable(user.ArtifactData.LayoutChanged);
        }

        /// <summary>
        /// Order matters: the layout must be rebuilt before the cells are filled, and the cells
        /// must be filled before RefreshTexts counts them.
        /// </summary>
        protected override void Refresh(Model.Base.Gameplay.UserReadContext user)
        {
            base.Refresh(user);
            
            UpdateLocalLayout(user.ArtifactData.ArtifactsLayout);

            RefreshUICollections(user);

            RefreshTexts(user);
        }

        /// <summary>
        /// Builds all 66 cells once; each cell keeps its global index and reports clicks to
        /// OnSlotClicked.
        /// </summary>
        protected override void Initialize(Model.Base.Gameplay.UserReadContext user)
        {
            base.Initialize(user);

            TitleText.SetLocalizedValue("Artifact_Window_header");

            // SelectCollectionByIdx returns null only above 65, so the early return never fires
            // inside this range.
            for (int i = 0; i <= 65; ++i)
            {
                var collection = SelectCollectionByIdx(i);

                if (collection == null)
                {
	                return;
                }	                

                var cell = new ArtifactCellContext(i);
                collection.Add(cell);

                // Indices 6–15 get neither flag, which marks them as quarantine cells.
                cell.IsActive.Set(i <= 5);
                cell.IsInRepository.Set(i > 15 && i <= 65);

                cell.OnClickAction += OnSlotClicked;
                if (cell.IsActive.Value)
                {
                    // Active slots are grouped by kind in blocks of ActiveArtifactsNumberByKind;
                    // with a block size of 2, slot 3 gives floor(3/2) = 1, the second kind. Every
                    // active cell starts drawn as locked until the first refresh.
                    var kindIndex = (int)Math.Floor(i/(double)StaticData.Current.ArtifactData.ActiveArtifactsNumberByKind);
                    var kindId = (ArtifactKindId)kindIndex;

                    cell.FillCellAsEmptyActive(true, kindId);
                }                
            }
        }

        /// <summary>
        ///  Проверяет, перемещался ли конкретный артефакт локально
        /// </summary>
        /// <param name="artifactId">Код артефакта</param>
        /// <returns>True - перемецался, False - нет </returns>
        bool IsArtifactLocallyMoved(long artifactId)
        {
            // A slot counts as locally moved while any pending transition names this id, even if
            // it has since returned to its source slot.
            return _artifactsTransitions.Any(transition => transition.ArtifactId == artifactId);
        }

        /// <summary>
        /// Возвращает в исходное положение артефакт
        /// </summary>
        /// <param name="artifactId">Код артефакта</param>
        void TakeBackArtifact(long artifactId)
        {
            // The matches are copied to a list first because removing from _artifactsTransitions
            // while enumerating it would throw.
            var transitionsToCancel =
                _artifactsTransitions.Where(
                    transition => transition.ArtifactId == artifactId).ToList();

            foreach (var transition in transitionsToCancel)
            {
                ApplyTransition(transition, true);
                // Because Remove compares by artifact id, each pass removes one entry for this
                // artifact, so the list ends with none of its entries.
                _artifactsTransitions.Remove(transition);
            }

        }

        /// <summary>
        /// Применяет локальные перемещения артефактов к локальной раскладке.
        /// </summary>
        /// <param name="withCleanup">Чистить ли список перемещений?</param>
        /// <param name="reverseDirection">Применять перемещения в обратном направлении?</param>
        void ApplyLocalMovements(bool withCleanup, bool reverseDirection)
        {
            // Cleanup pops transitions from the front one at a time, which applies them in their
            // recorded order and empties the list.
            if (withCleanup)
            {
                while (_artifactsTransitions.Count > 0)
                {
                    ApplyTransition(_artifactsTransitions[0], reverseDirection);
                    _artifactsTransitions.RemoveAt(0);
                }
            }
            else
            {
                // Without cleanup the list is left as is, so the same moves can be replayed after
                // the next server layout.
                foreach (var transition in _artifactsTransitions)
                    ApplyTransition(transition, reverseDirection);
            }
        }

        /// <summary>
        /// Применяет перемещение артефакта между слотами к локальной раскладке
        /// </summary>
        /// <param name="reverseDirection">Назад - true, вперед - false. </param>
        void ApplyTransition(LocalTransition transition, bool reverseDirection)
        {
            // Reversal puts the id back in the source slot and clears the target slot; forward
            // does the opposite. Neither direction checks what the slot held before, so applying a
            // move that is already in the layout changes nothing.
            if (reverseDirection)
            {
                _localLayout[transition.SlotIdxFrom] = transition.ArtifactId;
                _localLayout[transition.SlotIdxTo] = 0;
            }
            else
            {
                _localLayout[transition.SlotIdxTo] = transition.ArtifactId;
                _localLayout[transition.SlotIdxFrom] = 0;
            }
        }

        /// <summary>
        /// Replaces the working layout with the given one and replays every pending move forward on
        /// top of it.
        /// </summary>
        void UpdateLocalLayout(IEnumerable<long> otherLayout)
        {
            _localLayout.Clear();
            _localLayout.AddRange(otherLayout);
            ApplyLocalMovements(false, false);
            ReadyToActivate.Set(_artifactsTransitions.Count > 0);
        }
        void RefreshUICollections(Model.Base.Gameplay.UserReadContext user)
        {
            // The layout and the three collections must reach their expected sizes; otherwise
            // nothing is redrawn and only an error is logged.
            if (_localLayout.Count < 65 || ActiveCells.Count < 6 || QuarantineCells.Count < 10 || RepositoryCells.Count < 50)
            {
                Debug.LogError("Wrong artifacts count");
                return;
            }

            ReadyToActivate.Set(_artifactsTransitions.Count > 0);

            // A layout longer than 66 entries stops the loop at index 66, where GlobalIdxToLocal
            // gives -1.
            for (int i = 0; i < _localLayout.Count; i++)
            {
                var localIdx = GlobalIdxToLocal(i);
                var currentCollection = SelectCollectionByIdx(i);

                if (localIdx < 0 || currentCollection == null)
	            {
                    return;
                }

                // Empty and locked slots are reset first, because a cell may still show an
                // artifact that has since moved away.
                SetEmptyCell(i, currentCollection);

                SceneObject artefact;
                // For 0, -1 or an unknown id the lookup leaves artefact null, so the cell stays as
                // SetEmptyCell drew it.
                user.ArtifactData.Artifacts.TryGetValue(_localLayout[i], out artefact);
                if (artefact != null)
                {
                    currentCollection[localIdx].FillCell(artefact);
                }
            }

            // Bonuses come from the user's server-side active artifacts, not from _localLayout, so
            // pending moves do not change the bonus list until they are applied.
            var activeArtefacts = user.ArtifactData.GetActiveArtifacts();

            var artefactDescriptionsList = new List<ArtifactUtils.Description>();

            foreach (var artefact in activeArtefacts)
            {
                var type = StaticData.GetObjectType(artefact.TypeId);

                if (type == null)
                {
	                continue;
                }

                var artefactTypeInfo = type.ArtifactInfo;

                if (artefactTypeInfo == null)
                {
	                continue;
                }


                var description = ArtifactUtils.ComposeDescriptionByType(artefactTypeInfo);

                artefactDescriptionsList.Add(description);
            }

            // Descriptions of similar bonuses are merged before being turned into contexts, so the
            // list can be shorter than the number of active artifacts.
            artefactDescriptionsList = ArtifactUtils.MergeSimilarBonuses(artefactDescriptionsList);

            var bonusContextCollection = new List<ArtifactBonusDescriptionContext>();

            foreach (var article in artefactDescriptionsList)
            {
                bonusContextCollection.Add(new ArtifactBonusDescriptionContext(article));
            }

            Bonuses.Set(bonusContextCollection);
            // The empty label appears only when no active artifact yields a description.
            EmptyLabelShow.Set(Bonuses.Count == 0);
        }

        /// <summary>
        /// Redraws a slot only when it holds -1 or 0; cells that hold an artifact are left for
        /// FillCell.
        /// </summary>
        void SetEmptyCell(int layoutIndex, Collection<ArtifactCellContext> currentCollection)
        {
            var localIndex = GlobalIdxToLocal(layoutIndex);

            var isLocked = (_localLayout[layoutIndex] == -1);
            var isEmpty = (_localLayout[layoutIndex] == 0);

            if (isLocked || isEmpty)
            {
                if (currentCollection == ActiveCells)
                {
                    // Uses the same kind grouping as Initialize, so an empty active slot shows the
                    // kind of artifact it accepts.
                    var kindIndex = (int)Math.Floor(layoutIndex / (double)StaticData.Current.ArtifactData.ActiveArtifactsNumberByKind);
                    var kindId = (ArtifactKindId)kindIndex;

                    currentCollection[localIndex].FillCellAsEmptyActive(isLocked, kindId);
                }
                else
                {
                    currentCollection[localIndex].FillCellAsEmpty(isLocked);
                }             
            }
        }

        /// <summary>
        /// Counts come from the cells just filled, so this must run after RefreshUICollections.
        /// </summary>
        void RefreshTexts(Model.Base.Gameplay.UserReadContext user)
        {
            var repCount = GetArtifactsNumByStorage(ArtifactStorageId.Storage);
            RepositoryTitle.Set(Localization.Get(
                "Artifact_StorageHeader") + "(" + repCount + "/" + user.ArtifactData.StorageSlotsAvailable + ")");

            var resCount = GetArtifactsNumByStorage(ArtifactStorageId.TemporaryStorage);
            // The quarantine capacity is the fixed size of its cell block, 10, while the
            // repository capacity comes from the user data.
            QuarantineTitle.Set(Localization.Get("Artifact_ReserveHeader") + "(" + resCount + "/" +
                                10 + ")");

            // Shown as a flag rather than a title, from the cells holding an artifact in slots
            // 0–5.
            var activeCount = GetArtifactsNumByStorage(ArtifactStorageId.Active);
            HasArtifactInActiveSlot.Set(activeCount > 0 );
        }
        
        /// <summary>
        /// Called after a successful activation: the pending moves are written into _localLayout
        /// and the list is emptied, so the next Refresh will not replay them.
        /// </summary>
        void OnUpdateCmdOkAfterApply(Model.Base.Network.GameServer.IGameCmd cmd)
        {
            ApplyLocalMovements(true, false);
            ReadyToActivate.Set(false);
            OnUpdateCmdOk(cmd);
        }

        /// <summary>
        /// Shared success path: closes the navigation popup and redraws the cells from a fresh read
        /// of the user.
        /// </summary>
        void OnUpdateCmdOk(Model.Base.Network.GameServer.IGameCmd cmd)
        {
            AppViewModel.OverlayForms.Close(PopupType.ArtifactNavigationPopup);

            using (var user = Model.Base.AppModel.ReadUser())
            {
                RefreshUICollections(user);
            }
        }

        /// <summary>
        /// On a failed command the form is only marked dirty, and the pending transitions are kept.
        /// </summary>
        void OnUpdateCmdFail(Model.Base.Network.GameServer.IGameCmd cmd)
        {
            MarkAsDirty();
        }

        /// <summary>
        /// With unsent moves, closing first asks whether to apply them; Ok sends the activation and
        /// closes the form, while Cancel or any other result leaves the form open.
        /// </summary>
        public override void OnCloseClick()
        {
            if (ReadyToActivate.Value)
            {
                var dialogData = new ButtonContext.AlertButtonData[2];
                dialogData[0] = new ButtonContext.AlertButtonData()
                {
                    Type = DialogResult.Ok,
                    ButtonCaption = Localization.Get("artifactsForm_artifactSet")
                };

                dialogData[1] = new ButtonContext.AlertButtonData()
                {
                    Type = DialogResult.Cancel,
                };
               


                AppViewModel.Dialogs.OpenMessageBox(
                    Localization.Get("artifactsForm_useArtifactsDescription"),
                    dialogData,
                    (result) =>
                    {

                        if (result == DialogResult.Ok)
                        {
                            OnActivateClicked();
                            AppViewModel.Forms.Close();
                        }
                           

                    }
                );
            }
            else
            {
                AppViewModel.Forms.Close();
            }
        }

        public void OnDragStarted(int idx)
        {
            Debug.Log("Artifact with index " + idx + " drag START");
        }

        public void OnDragEnd(int idx)
        {
            Debug.Log("Artifact with index " + idx + " drag END");
        }

        #region Buttons

        /// <summary>
        /// Sends the whole working layout, pending moves included, as a single update.
        /// </summary>
        public void OnActivateClicked()
        {
            var updateCmd = new UpdateArtifactsCmd(_localLayout);
            updateCmd
                .IfOk(OnUpdateCmdOkAfterApply)
                .IfError(OnUpdateCmdFail)
                .Execute();
        }

        /// <summary>
        /// Opens the buy-slot popup for a locked slot, or the navigation popup for a filled slot;
        /// clicks on empty slots do nothing.
        /// </summary>
        public void OnSlotClicked(int idx)
        {
            using (var user = Model.Base.AppModel.ReadUser())
            {
                Debug.Log("Artifact with index " + idx + " clicked");

                if (idx > 65)
	            {
	                return;
	            }

                var collection = SelectCollectionByIdx(idx);
                var localIdx = GlobalIdxToLocal(idx);

                if (collection == null || localIdx < 0)
                {
                    return;
                }
                    

                if (collection[localIdx].IsLocked)
                {
                    AppViewModel.OverlayForms.Open(PopupType.ArtifactBuySlotPopup, new ArtifactBuySlotContext.State(idx));
                }
                else if (collection[localIdx].IsArtifactPresent)
                {
                    // The id is taken from the working layout, so a locally moved artifact is
                    // found in its new slot.
                    var artifactId = _localLayout[idx];

                    var artifactIdKind = user.ArtifactData.GetArtifactKindById(artifactId);
                    if (artifactIdKind == null)
                    {
                        Log.ErrorFormat("OnSlotClicked : artifact kind null! {0}", artifactId);
                        return;
                    }

                    // The active-slot check reads the working layout, while the storage check
                    // reads the server layout.
                    var emptyInActiveExist = ArtifactWrapperReadOnly.GetEmptySlot(_localLayout,ArtifactStorageId.Active, artifactIdKind.Value) != -1;
                    var emptyInStorageExist = ArtifactWrapperReadOnly.GetEmptySlot(user.ArtifactData.ArtifactsLayout, ArtifactStorageId.Storage, artifactIdKind.Value) != -1;

                    var sceneObject = user.ArtifactData.GetArtifact(artifactId);
                    if (sceneObject == null)
                    {
                        Log.ErrorFormat("OnSlotClicked : user.ArtifactData.GetArtifact({0}) null", artifactId);
                        return;
                    }

                    
                    ArtifactNavigationContext.StateBase state = null;

                    // A locally moved artifact gets the inactive-slot state, whatever storage the
                    // server reports for it.
                    if (IsArtifactLocallyMoved(artifactId))
                    {
                        state = new ArtifactNavigationContext.InSlotInactiveState(sceneObject.Id, idx, this);
                    }
                    else
                    {
                        // Otherwise the state follows the server's storage id; any other storage
                        // id leaves state null and no popup opens.
                        switch (sceneObject.ArtifactInfo.StorageId)
                        {
                            case ArtifactStorageId.Active:
                                state = new ArtifactNavigationContext.InSlotActiveState(sceneObject.Id, idx, this, emptyInStorageExist);
                                break;
                            case ArtifactStorageId.TemporaryStorage:
                                state = new ArtifactNavigationContext.InTempStorage(sceneObject.Id, idx, this, emptyInStorageExist);
                                break;
                            case ArtifactStorageId.Storage:
                                state = new ArtifactNavigationContext.InStorageState(sceneObject.Id, idx, this, emptyInActiveExist);
                                break;
                        }
                    }

                    if (state != null)
                    {
                        AppViewModel.OverlayForms.Open(PopupType.ArtifactNavigationPopup, state);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a global slot to its index inside its collection: 3 stays 3, 7 becomes 1 in
        /// quarantine, 20 becomes 4 in the repository, and anything above 65 gives -1.
        /// </summary>
        int GlobalIdxToLocal(int toConvertIdx)
        {
            var localIdx = -1;

            if (toConvertIdx <= 5)
            {
                localIdx = toConvertIdx;
            }
            else if (toConvertIdx <= 15)
            {
                localIdx = toConvertIdx - 6;
            }
            else if (toConvertIdx <= 65)
            {
                localIdx = toConvertIdx - 16;
            }

            return localIdx;
        }

        /// <summary>
        /// Uses the same range boundaries as GlobalIdxToLocal, and returns null above 65.
        /// </summary>
        Collection<ArtifactCellContext> SelectCollectionByIdx(int globalIdx)
        {
            Collection<ArtifactCellContext> currentColletionOfCells = null;

            if (globalIdx <= 5)
            {
                currentColletionOfCells = ActiveCells;
            }
            else if (globalIdx <= 15)
            {
                currentColletionOfCells = QuarantineCells;
            }
            else if (globalIdx <= 65)
            {
                currentColletionOfCells = RepositoryCells;
            }

            return currentColletionOfCells;
        }

        /// <summary>
        /// Counts filled cells in the matching collection; a storage id not handled here gives 0.
        /// </summary>
        int GetArtifactsNumByStorage(ArtifactStorageId storageId)
        {
            var artifactCount = 0;

            Collection<ArtifactCellContext> cellCollection = null;
            if (storageId == ArtifactStorageId.Storage)
            {
                cellCollection = RepositoryCells;
            }
            else if (storageId == ArtifactStorageId.TemporaryStorage)
            {
                cellCollection = QuarantineCells;
            }
            else if (storageId == ArtifactStorageId.Active)
            {
                cellCollection = ActiveCells;
            }

            if ( cellCollection != null )
            foreach (var cell in cellCollection)
                if (cell.IsArtifactPresent)
                    artifactCount++;

            return artifactCount;
        }

        #endregion

        #region IArtifactNavigationListener implementation

        //use button
        public void OnUse(int slotId)
        {
            // Moves the artifact in slotId to an active slot only locally; nothing is sent to the
            // server here.
            using (var user = Model.Base.AppModel.ReadUser())
            {
                var artifactId = _localLayout[slotId];
                var artifactIdKind = user.ArtifactData.GetArtifactKindById(artifactId);
                if (artifactIdKind == null)
                {
                    Log.ErrorFormat("OnPopupUse : artifact kind null! {0}", artifactId);
                    return;
                }

                var newLayout = new List<long>();
                int toSlotId;

                try
                {
                    // The destination slot is returned so the move can be recorded; if no move is
                    // possible the exception is logged and nothing changes.
                    toSlotId = ArtifactWrapperReadOnly.BuildLayoutMoveUpdate(_localLayout, ref newLayout, artifactId, artifactIdKind.Value, ArtifactStorageId.Active);
                }
                catch (ClientLogicException e)
                {
                    Log.ErrorFormat("ArtifactsContext.OnPopupUse : {0}",e.Message);
                    return;
                }
                
                // Recording the move before UpdateLocalLayout means the replay re-applies it onto
                // newLayout, which already contains it, so it has no further effect.
                _artifactsTransitions.Add(new LocalTransition(slotId, toSlotId, artifactId));
                ReadyToActivate.Set(true);

                UpdateLocalLayout(newLayout);

                RefreshUICollections(user);
            }
        }

        //To storage button
        public void OnToStorage(int slotId)
        {
            // Sends a move to the repository at once, computed against the server layout rather
            // than the working layout.
            using (var user = Model.Base.AppModel.ReadUser())
            {
                var artifactId = _localLayout[slotId];
                var artifactIdKind = user.ArtifactData.GetArtifactKindById(artifactId);
                if (artifactIdKind == null)
                {
                    Log.ErrorFormat("OnPopupToStorage : artifact kind null! {0}", artifactId);
                    return;
                }

                var newLayout = new List<long>();

                // Pending moves are reversed so _localLayout matches the server state before the
                // storage move is built.
                ApplyLocalMovements(false, true);

                try
                {
                    ArtifactWrapperReadOnly.BuildLayoutMoveUpdate(_localLayout, ref newLayout, artifactId, artifactIdKind.Value, ArtifactStorageId.Storage);
                }
                catch (ClientLogicException e)
                {
                    Log.ErrorFormat("ArtifactsContext.OnPopupToStorage : {0}",e.Message);
                    // On failure the pending moves are applied forward again, which restores the
                    // working layout.
                    ApplyLocalMovements(false, false);
                    return;
                }


                // newLayout holds no pending moves, so the server receives only the storage move.
                var updateCmd = new UpdateArtifactsCmd(newLayout);
                updateCmd
                    .IfOk(OnUpdateCmdOk)
                    .IfError(OnUpdateCmdFail)
                    .Execute();

                // Replays the still-pending moves on top of the layout that was just sent.
                UpdateLocalLayout(newLayout);

                RefreshUICollections(user);
            }
        }

        //Sell button
        public void OnSell(int slotId)
        {
            // Removes the artifact from the working layout, then asks the server to sell it; only
            // a successful sale closes the popup.
            var artifactId = RemoveFromLayout(slotId);

            var sellCmd = new SellArtifactCmd(artifactId);
            sellCmd
                .IfOk((cmd) =>
                {
                    AppViewModel.OverlayForms.Close(PopupType.ArtifactNavigationPopup);
                })
                .Execute();
        }

        //Remove button
        public void OnRemove(int slotId)
        {
            // After removal the working layout, pending moves included, is sent as the new layout.
            RemoveFromLayout(slotId);

            var updateCmd = new UpdateArtifactsCmd(_localLayout);
            updateCmd
                .IfOk(OnUpdateCmdOk)
                .IfError(OnUpdateCmdFail)
                .Execute();
        }
        
        /// <summary>
        /// Undoes every pending move of the artifact in slotId and redraws; ReadyToActivate is
        /// recalculated during the redraw.
        /// </summary>
        public void OnTakeBack(int slotId)
        {
            using (var user = Model.Base.AppModel.ReadUser())
            {
                var artifactId = _localLayout[slotId];

                TakeBackArtifact(artifactId);
            

                RefreshUICollections(user);
            
            }
        }

        /// <summary>
        /// Returns the id that was in slotId; the caller decides which server command follows.
        /// </summary>
        long RemoveFromLayout(int slotId)
        {
            var artifactId = _localLayout[slotId];
            var currentCollection = SelectCollectionByIdx(slotId);

            // Any pending move is undone first, so the artifact is removed from its original slot
            // and no transition still points to it.
            if (IsArtifactLocallyMoved(artifactId))
            {
               TakeBackArtifact(artifactId);
            }

            // The removal is looked up by artifact id, not by slot, so it works after the artifact
            // has been moved back.
            var newLayout = ArtifactWrapperReadOnly.BuildLayoutRemove(_localLayout, artifactId);

            UpdateLocalLayout( newLayout );
            // The id was captured before the take-back, and slotId is now empty, so its cell is
            // drawn empty before the full redraw.
            SetEmptyCell(slotId, currentCollection);

            using (var user = Model.Base.AppModel.ReadUser())
            {
                RefreshUICollections(user);
            }

            return artifactId;
        }
        #endregion
    }
}
