/*
 * Builds one troops group section. It sets the localized group title, splits the group's troops
 * into attacking, defensive and recon dictionaries by kind, and hands each dictionary to its own
 * TroopsKindIdContext. The optional FilterKindId is passed to the split. The section is visible
 * only when at least one of the three resulting dictionaries is non-empty.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.TroopsInfo.TroopItem;
using Assets.ViewModel.Base.Forms.TroopsInfo.TroopsClassification;


namespace Assets.ViewModel.Base.Forms.TroopsInfo.TroopsClassification
{
    public class TroopsGroupIdContext : SimpleContext
    {
        /// <summary>
        /// Group input; the whole value is passed to TroopsInfoHelper for each of the three kinds
        /// together with that kind's dictionary.
        /// </summary>
        public struct Params
        {
            public Dictionary<SceneObjectType, TroopsCount> Troops;
            public TroopsGroupId GroupId;
            public TroopsKindId? FilterKindId;
            public TroopsUsageType TroopsUsageType;
            public TroopsOwnerType TroopsOwnerType;
            public int? EmitterLevel;
            public TroopMutationType TroopMutationType;
            public Dictionary<int, long> BunkerTroops;
        }
        #region ReadData

        public readonly BoolProperty IsVisible = new BoolProperty();
        public readonly StringProperty GroupTitle = new StringProperty();

        public readonly TroopsKindIdContext Attacking = new TroopsKindIdContext();
        public readonly TroopsKindIdContext Defensive = new TroopsKindIdContext();
        public readonly TroopsKindIdContext Recon = new TroopsKindIdContext();

        #endregion

        #region Data part

        /// <summary>
        /// The three out dictionaries from the sort feed both the kind contexts and the visibility
        /// check, so the sort must run before either.
        /// </summary>
        public void Set(UserReadContext user, Params data)
        {
            GroupTitle.SetLocalizedValue(TroopsLocalizationHelper.GetTroopsGroupIdTitle(data.GroupId));
                        
            Dictionary<SceneObjectType, TroopsCount> attackingTroops;
	        Dictionary<SceneObjectType, TroopsCount> defensiveTroops;
			Dictionary<SceneObjectType, TroopsCount> reconTroops;

            TroopsSortingHelper.SortTroopsByKindId(data.Troops, data.FilterKindId, out attackingTroops, out defensiveTroops, out reconTroops);

            Attacking.Set(user, TroopsInfoHelper.GetTroopKindIdParams(attackingTroops, TroopsKindId.Attacking, data));
            Defensive.Set(user, TroopsInfoHelper.GetTroopKindIdParams(defensiveTroops, TroopsKindId.Defensive, data));
            Recon.Set(user, TroopsInfoHelper.GetTroopKindIdParams(reconTroops, TroopsKindId.Recon, data));

            // With 0 attacking, 0 defensive and 2 recon troop types the section is visible; it is
            // hidden only when all three are empty.
            IsVisible.Set(attackingTroops.Count > 0 || defensiveTroops.Count > 0 || reconTroops.Count > 0);
        }

        #endregion
    }
}
