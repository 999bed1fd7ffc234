/*
 * Builds the set of the current user's troops stationed at an emitter location that can be mutated
 * there, and maps troop groups to localized "mutation locked" messages. Troop selection goes
 * through TroopsFilterHelper: a filter query over the user's units first, then a narrowing by the
 * emitter tower's antigen.
 */
namespace Assets.Model.Base.Common.Misc
{
    using System.Collections.Generic;
    using Assets.Model.Base.Gameplay;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
    using Assets.Model.Base.Gameplay.Locations;
    using Assets.Model.Base.Gameplay.Troops;
    using Assets.Model.Base.Gameplay.Units;
    using Assets.ViewModel.Base.Controls;

    public static class TroopsInEmitterHelper
    {
        public static Dictionary<SceneObjectType, TroopsCount> GetTroopsInEmitter(UserReadContext user, Location emitter, bool? onlyHeroSquad = null, bool? withoutHeroSquad = null)
        {
            var result = new Dictionary<SceneObjectType, TroopsCount>();
            // Owner is the logged-in user. The target is the emitter's id negated, the form in
            // which these filters address a location rather than a user. The two nullable
            // hero-squad flags pass straight through, so null leaves that condition unset.
            var summaryFilterSettings = new TroopsFilterHelper.FilterSettings
                                        {
                                            OwnerId = AppModel.UserId,
                                            TargetId = -emitter.Id,
                                            MapObjTypeId = MapObjectTypeId.UserOrLocation,
                                            OnlyHeroSquad = onlyHeroSquad,
                                            WithoutHeroSquad = withoutHeroSquad
                                        };

            var troops = TroopsFilterHelper.GetFilteredTroops(user, TroopsFilterCategories.AllyUnitInEmitter, summaryFilterSettings);

            // When the filter finds no troops, the call returns a fresh empty dictionary without
            // consulting the antigen. Otherwise the result is whatever
            // GetAvailableForMutationTroops keeps for the tower's antigen.
            return troops.AotCount() == 0 ? result : TroopsFilterHelper.GetAvailableForMutationTroops(troops, emitter.GameData.TowerData.Antigen);
        }

        /// <summary>
        /// Only the four base groups have their own locked-mutation key. Their "2" variants, Robots
        /// and any other group fall back to the generic cannot-buy key. The chosen key is localized
        /// before returning.
        /// </summary>
        public static string GetUnavailableMutationDescription(TroopsGroupId type)
        {
            var desription = string.Empty;

            switch (type)
            {
                case TroopsGroupId.Infantry:
                    desription = "forms-EmitterForm_mutation_locked_infantry";
                    break;

                case TroopsGroupId.Armoured:
                    desription = "forms-EmitterForm_mutation_locked_armored";
                    break;

                case TroopsGroupId.Artillery:
                    desription = "forms-EmitterForm_mutation_locked_artillery";
                    break;

                case TroopsGroupId.Aerospace:
                    desription = "forms-EmitterForm_mutation_locked_aerospace";
                    break;

                default:
                    desription = "forms-UnitShopItemCell-canNotBuy";
                    break;
            }

            return Localization.Localizer.Instance.Localize(desription);
        }
    }
}
