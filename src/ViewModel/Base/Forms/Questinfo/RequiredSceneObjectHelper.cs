/*
 * Finds the scene object a quest is about. GetRequiredSceneObject dispatches on the first
 * completion. Building quests go through GetConstructionQuestSceneObject, technology quests read
 * the user's technology by SotId, and troop quests get a buyable object for the troop type. The
 * state-based methods return null when the state has no completions or no matching completion
 * field.
 */
using System.Linq;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Quests.Completions;

namespace Assets.ViewModel.Base.Forms.Questinfo
{
    public static class RequiredSceneObjectHelper
    {
        public static SceneObject GetConstructionQuestSceneObject(UserReadContext user, QuestState state)
        {
            if (state == null
                || state.Completions == null
                || state.Completions.Count == 0)
            {
                return null;
            }

            QuestCompletion qc = state.Completions[0];
            // A null first entry is tolerated here and handled like a missing building completion.
            QuestCompletionByBuilding byBuilding = qc == null ? null : qc.ByBuilding;
            if (byBuilding == null)
            {
                return null;
            }

            // New and Completed quests show the buyable template. An in-progress quest tries to
            // find the actual building being worked on. Any other state falls through to null.
            switch (state.StateId)
            {
                case QuestStateId.New:
                case QuestStateId.Completed:
                    return user.Buying.GetBuyingObject(StaticData.GetObjectType(byBuilding.SotId));

                case QuestStateId.InProgress:

                    // Single-building quest. For a level 1 target, search the buildings under
                    // construction for that type. For a higher level, take the building
                    // GetBuildingWithMaxLevel returns for the required level. If nothing is found,
                    // fall back to the buyable template.
                    if (byBuilding.CountRequired == 1)
                    {
                        var result = byBuilding.Level == 1
                            ? user.Sector.GetBuildingInConstructionProgress(true, false).FirstOrDefault(s => s.Type.Id == byBuilding.SotId)
                            : user.Sector.GetBuildingWithMaxLevel(byBuilding.SotId, 0, byBuilding.Level);
                        return result ?? user.Buying.GetBuyingObject(StaticData.GetObjectType(byBuilding.SotId));
                    }

                    var so = user.Buying.GetBuyingObject(StaticData.GetObjectType(byBuilding.SotId));

                    // Multi-building quest: a buyable object whose type is not a building gives
                    // null.
                    if (!so.Type.IsBuilding)
                    {
                        return null;
                    }

                    // Level 1 info decides the path. If that level costs resources or sets a
                    // storage limit, look for an existing building one level below the target; a
                    // target of level 3, for example, looks for a level 2 building. Otherwise, or
                    // when none exists, return the template.
                    var info = so.Type.BuildingInfo.GetLevelInfo(1);

                    if ((info.Resources != null && !info.Resources.IsEmpty()) ||
                        (info.StorageLimit != null && !info.StorageLimit.IsEmpty()))
                    {
                        var building = user.Sector.GetBuildings(byBuilding.SotId, 1)
                            .FirstOrDefault(s => s.Level == byBuilding.Level - 1);

                        return building ?? so;
                    }

                    return so;
            }
            return null;
        }

        public static SceneObject GetTechnologyQuestSceneObject(UserReadContext user, QuestState state)
        {
            if (state == null
                || state.Completions == null
                || state.Completions.Count == 0
                || state.Completions[0].ByTechnology == null)
            {
                return null;
            }
            // The technology comes from the user's own technology collection indexed by SotId, not
            // from the buying catalogue.
            return user.Technologies[state.Completions[0].ByTechnology.SotId];
        }

        /// <summary>
        /// Takes a scene object type directly, so no quest state checks apply here.
        /// </summary>
        public static SceneObject GetTroopsQuestSceneObject(UserReadContext user, SceneObjectType scType)
        {
            return user.Buying.GetBuyingObject(scType);
        }

        public static SceneObject GetRequiredSceneObject(UserReadContext user, QuestState state)
        {
            if (state == null
                || state.Completions == null
                || state.Completions.Count == 0)
            {
                return null;
            }

            if (state.Completions[0].ByBuilding != null)
            {
                return GetConstructionQuestSceneObject(user, state);
            }
            if (state.Completions[0].ByTechnology != null)
            {
                var stId = state.Completions[0].ByTechnology.SotId;
                return user.Technologies[stId];
            }
            if (state.Completions[0].ByTroops != null)
            {
                // The troop type id is cast to int for the static type lookup, and the buyable
                // object for that type is returned.
                var resultST = StaticData.GetObjectType((int)state.Completions[0].ByTroops.TroopsTypeId);
                return user.Buying.GetBuyingObject(resultST);
            }
            // Quests whose first completion has none of the three fields set, such as one with
            // only a raid location, have no required object.
            return null;
        }
    }
}
