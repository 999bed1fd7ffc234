/*
 * Edits which troop kinds a bunker auto-hides. Set shows the control only when the object's type
 * matches BunkerTypeId and its level info lists auto-hide groups, then loads the sector's
 * not-auto-hide kinds. TroopKindsIndexes holds, as ints, the base kinds absent from that list.
 * While the context is enabled, each change to that property sends a SetNotAutoHideCmd with the
 * complement. On success the cached list is updated, and on error the property is reset from the
 * cache.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Misc;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Forms.BuildingInfo
{
    public class AutoHideBunkerContext : SimpleContext
    {
        /// <summary>
        /// This is compared with the scene object's TypeId, and any other object leaves the context
        /// untouched.
        /// </summary>
        private const int BunkerTypeId = 150;

        public readonly Property<List<int>> TroopKindsIndexes = new Property<List<int>>(new List<int>());
        public readonly BoolProperty IsVisible = new BoolProperty();
        private List<TroopsKindId> _troopKindsIds;

        /// <summary>
        /// Only these three kinds are offered, so kinds outside this list never appear in the
        /// indexes and are never sent.
        /// </summary>
        private readonly List<TroopsKindId> _baseTroopKindsIds = new List<TroopsKindId>
        {
            TroopsKindId.Attacking,
            TroopsKindId.Defensive,
            TroopsKindId.Recon
        };

        public AutoHideBunkerContext() { }

        protected override void OnEnabled()
        {
            TroopKindsIndexes.OnChange += UpdateSettings;
        }

        protected override void OnDisabled()
        {
            TroopKindsIndexes.OnChange -= UpdateSettings;
        }

        public void Set(UserReadContext user, SceneObject sceneObject)
        {
            if (sceneObject.TypeId != BunkerTypeId)
                return;

            IsVisible.Set(sceneObject.GetBuildingLevelInfo().TroopsAutoHideGroups != null
                 && sceneObject.GetBuildingLevelInfo().TroopsAutoHideGroups.Count > 0);
            // The list is kept so that a failed command can restore the previous selection.
            _troopKindsIds = user.Sector.TroopsKindIdsNotAutoHide;
            SetTroopKindsIndexes(_troopKindsIds);
        }

        private void UpdateSettings()
        {
            var cmd = new SetNotAutoHideCmd(GetNotSelectedTroopKinds(TroopKindsIndexes.Value));
            // On error the property is rolled back to the last list that Set loaded or a command
            // accepted.
            cmd.IfOk(_ => { _troopKindsIds = GetNotSelectedTroopKinds(TroopKindsIndexes.Value); })
                .IfError(_ => SetTroopKindsIndexes(_troopKindsIds)).Execute();
        }
        
        void SetTroopKindsIndexes(List<TroopsKindId> indexes)
        {
            // Unsubscribing around the Set keeps this programmatic change from firing
            // UpdateSettings and sending a command back. The handler is re-attached only if the
            // context is enabled.
            OnDisabled();

            var troopKindsIndexes = new List<int>();

            for (var i = 0; i < _baseTroopKindsIds.Count; i++)
            {
                // A null list counts as empty, so every base kind is included. A list holding only
                // Recon gives Attacking and Defensive.
                if (indexes == null || !indexes.Contains(_baseTroopKindsIds[i]))
                {
                    troopKindsIndexes.Add((int)_baseTroopKindsIds[i]);
                }
            }
            TroopKindsIndexes.Set(troopKindsIndexes);
            if (Enabled)
                OnEnabled();
        }

        /// <summary>
        /// This is the inverse of SetTroopKindsIndexes: it returns the base kinds whose int value
        /// is absent from the indexes. Indexes holding only Attacking give Defensive and Recon.
        /// </summary>
        List<TroopsKindId> GetNotSelectedTroopKinds(List<int> indexes)
        {
            var selectedTroopKinds = new List<TroopsKindId>();
            for (var i = 0; i < _baseTroopKindsIds.Count; i++)
            {
                if (!indexes.Contains((int)_baseTroopKindsIds[i]))
                {
                    selectedTroopKinds.Add(_baseTroopKindsIds[i]);
                }
            }
            return selectedTroopKinds;
        }
    }
}
