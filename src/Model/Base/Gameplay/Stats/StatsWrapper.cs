/*
 * StatsWrapper adds the write side to the read-only stats view. Each gameplay event method raises
 * or lowers a counter on StatsData, or adds resources to a running total, and GetValue in the base
 * class later reports these by StatsTypeId. Construction first runs the base constructor, which
 * requires updatable common and stats data, and then pushes unlocked achievements to the social
 * services. The cancel methods undo their counterparts by subtracting the same kind of amount.
 */
namespace Assets.Model.Base.Gameplay.Stats {
    using System;
    using System.Collections.Generic;
    using Assets.Model.Base.Common;
    using Assets.Model.Base.Gameplay.Alliances.Data;
    using Assets.Model.Base.Gameplay.Troops;
    using Assets.Model.Base.Gameplay.Users;
    using System.Linq;
    using Assets.Model.Base.Gameplay.Common.SceneObjects;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
    using Assets.Model.Base.Gameplay.Common;
    using Assets.Model.Base.Gameplay.Static;

    public class StatsWrapper : StatsWrapperReadOnly {
        public StatsWrapper(User user) : base(user) {
            // This runs after the base constructor has assigned CommonData and StatsData, so the
            // achievements it reads belong to this user.
            ProcessSocialAchievements();
        }

        /// <summary>
        /// These new properties hide the base read-only views. Code holding a StatsWrapper gets the
        /// live list and can replace it; code holding a StatsWrapperReadOnly gets a read-only
        /// wrapper or an empty sequence.
        /// </summary>
        public new List<int> BoughtTroopKitIds {
            get { return CommonData.BoughtTroopKitIds; }
            set { CommonData.BoughtTroopKitIds = value; }
        }

        public new List<int> BoughtResourceKitIds {
            get { return CommonData.BoughtResourceKitIds; }
            set { CommonData.BoughtResourceKitIds = value; }
        }

        public new List<AllianceAchievementForUser> AllianceAchievements {
            get { return StatsData.AllianceAchievements; }
            set { StatsData.AllianceAchievements = value; }
        }

        public void MinedResources(Resources res) {
            // res is passed through Threshold with an empty Resources and GetMaxValue() as bounds
            // before it is added to the MinedResources total, which GetValue reads for the mining
            // stats.
            res.Threshold(new Resources(), Resources.GetMaxValue());
            StatsData.MinedResources.Add(res);
        }

        public void ObjectFinished(SceneObject sceneObject) {
            var level = sceneObject.Level;
            // Only finished objects at level one or more are counted; anything else throws before
            // any counter changes.
            if (level == 0 || sceneObject.InProgress) {
                throw new InvalidOperationException("Object has zero level or is constructing");
            }

            var isBuilding = sceneObject.BuildingInfo != null;
            var isFunctional = isBuilding && sceneObject.Type.BuildingInfo.IsFunctional;
            var isTechnology = sceneObject.TechnologyInfo != null;
            if (!isTechnology && !isBuilding) {
                throw new ArgumentException("Method could be called for buildings or technologies only", "sceneObject");
            }

            // Any level above 1 counts as an upgrade, except level 2 of the three listed building
            // types. For example, a functional uranium mine reaching level 2 adds to
            // FunctionalBuildingsFinished, and reaching level 3 adds to
            // FunctionalBuildingsUpgraded.
            bool upgraded = level > 1;
            if (level == 2) {
                if (sceneObject.TypeId == BuildingTypeId.BuildingIdHousingEstate || sceneObject.TypeId == BuildingTypeId.BuildingIdUraniumMine ||
                    sceneObject.TypeId == BuildingTypeId.BuildingIdTitaniumShaft) {
                    upgraded = false;
                }
            }

            if (isBuilding) {
                if (isFunctional && !upgraded) {
                    StatsData.FunctionalBuildingsFinished++;
                }
                if (isFunctional && upgraded) {
                    StatsData.FunctionalBuildingsUpgraded++;
                }
                // Non-functional buildings are counted on every level, whether or not upgraded is
                // set. The turret id lists are only consulted when DefensiveKind is non-null, so a
                // building with a null kind always lands in DecorBuildingsFinished.
                if (!isFunctional) {
                    BuildingTypeInfo building = sceneObject.Type.BuildingInfo;
                    if ((building.DefensiveKind != null) && ((building.DefensiveKind == DefensiveKind.Gate) || (building.DefensiveKind == DefensiveKind.Gravitation) ||
                        (building.DefensiveKind == DefensiveKind.Tower) || (building.DefensiveKind == DefensiveKind.DefenseObjects) || (building.DefensiveKind == DefensiveKind.Robot) || BuildingTypeId.BuildingIdsTurrets.Contains(sceneObject.TypeId)
                        || BuildingTypeId.BuildingIdsMissileTurrets.Contains(sceneObject.TypeId))) {
                        StatsData.DefensiveBuildingsFinished++;
                    } else {
                        StatsData.DecorBuildingsFinished++;
                    }
                }
            }

            // An object carrying both building and technology info is counted in both sections.
            if (isTechnology) {
                if (upgraded) {
                    StatsData.TechnologiesUpgraded++;
                } else {
                    StatsData.TechnologiesLearned++;
                }
            }
        }

        public void ReinforcementSent(Troops troops) {
            if (StatsData == null) {
                return;
            }
            // The sent total grows by the troops' capacity as computed by Capacity(false).
            StatsData.ReinforcementTroopsSent += troops.Capacity(false);
        }

        public void ReinforcementCanceled(Troops troops) {
            // Cancellation subtracts the plain sum of unit counts over CountByType.
            StatsData.ReinforcementTroopsSent -= troops.CountByType.Sum(pair => pair.Value);
        }

        public void TroopsBuilt(Troops troops) {
            foreach (var pair in troops.CountByType) {
                TroopsBuilt(StaticData.GetObjectType(pair.Key), pair.Value);
            }
        }

        /// <summary>
        /// This reuses TroopsBuilt with negated counts, so each affected kind and group counter
        /// drops. Cancelling 5 attacking infantry lowers both AttackingTroopsBuilt and
        /// InfantryTroopsBuilt by 5.
        /// </summary>
        public void TroopsBuiltCanceled(Troops troops) {
            foreach (var pair in troops.CountByType) {
                TroopsBuilt(StaticData.GetObjectType(pair.Key), -pair.Value);
            }
        }

 
        public void CaravanSended() {
            StatsData.CaravansSent++;
        }

        public void CaravanCanceled() {
            // The decrement has no lower bound, so more cancels than sends drive the counter
            // negative.
            StatsData.CaravansSent--;
        }

       

        /// <summary>
        /// Each unit is counted twice, once by kind and once by group, and paired groups such as
        /// Infantry and Infantry2 share one counter. An unknown kind throws before anything
        /// changes, but an unknown group throws after the kind counter has already been updated.
        /// </summary>
        public void TroopsBuilt(SceneObjectType type, long count) {
            switch (type.TroopsInfo.KindId) {
                case TroopsKindId.Attacking:
                    StatsData.AttackingTroopsBuilt += count;
                    break;
                case TroopsKindId.Defensive:
                    StatsData.DefensiveTroopsBuilt += count;
                    break;
                case TroopsKindId.Recon:
                    StatsData.ReconTroopsBuilt += count;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            switch (type.TroopsInfo.GroupId) {
                case TroopsGroupId.Infantry:
                case TroopsGroupId.Infantry2:
                    StatsData.InfantryTroopsBuilt += count;
                    break;
                case TroopsGroupId.Artillery:
                case TroopsGroupId.Artillery2:
                    StatsData.ArtilleryTroopsBuilt += count;
                    break;
                case TroopsGroupId.Armoured:
                case TroopsGroupId.Armoured2:
                    StatsData.ArmouredTroopsBuilt += count;
                    break;
                case TroopsGroupId.Aerospace:
                case TroopsGroupId.Aerospace2:
                    StatsData.AerospaceTroopsBuilt += count;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void OpenedTreasureBox(Resources treasureBox) {
            StatsData.TreasuresCollected.Add(treasureBox);
        }

        public void ClanAccepted(int alliesCount) {
            // ClanMembers keeps the largest count seen; an equal or smaller alliesCount leaves it
            // unchanged.
            if (alliesCount > StatsData.ClanMembers) {
                StatsData.ClanMembers = alliesCount;
            }
        }
    }
}
