/*
 * Picks the level whose preview is shown for a building. Types that are not defense, resource or
 * clicker buildings get 0. Defense buildings use their own level, with 0 raised to 1. Resource and
 * clicker buildings are snapped down to the nearest entry of a fixed threshold table.
 */
using System.Linq;

using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;

namespace Assets.Model.Base.Common.Misc
{
    public static class BuildingFormatHelper
    {   
        /// <summary>
        /// Thresholds for clicker buildings; here the lowest preview level is 2, not 1.
        /// </summary>
        private static readonly int[] ResourceClickersBuildingsLevels = { 2, 3, 5, 7, 10 };
        private static readonly int[] ResourceBuildingsLevels = { 1, 3, 5, 7, 10 };

        private static readonly int[] ResourceBuildings = new[]
                                                    {
                                                        SceneObjectType.ResourceBuildingUran,
                                                        SceneObjectType.ResourceBuildingTitanium
                                                    };

        private static readonly int[] ResourceClickerBuildings = new[]
                                                           {
                                                               SceneObjectType.ClickerBuilding,
                                                               SceneObjectType.ClickerBuildingUran,
                                                               SceneObjectType.ClickerBuildingTitanium
                                                           };

        private static readonly int[] DefenseBuildings = new[]
                                                   {
                                                       SceneObjectType.BarrierTower, 
                                                       SceneObjectType.MamaLane, 
                                                       SceneObjectType.RocketTower
                                                   };

        /// <summary>
        /// Convenience overload that takes the type and current level from the scene object.
        /// </summary>
        public static int GetBuildingPreviewLevel(SceneObject so)
        {
            return GetBuildingPreviewLevel(so.Type, so.Level);
        }

        public static int GetBuildingPreviewLevel(SceneObjectType sot, int level)
        {
            var isDefense = DefenseBuildings.Contains(sot.Id);
            var isResource = ResourceBuildings.Contains(sot.Id);
            var isResourceClicker = ResourceClickerBuildings.Contains(sot.Id);

            var isResourceBuilding = isDefense || isResource || isResourceClicker;

            if (!isResourceBuilding) return 0;
            // A defense building at level 0 previews as level 1; resource buildings use
            // ResourceBuildingsLevels, and the remaining case, clickers, uses
            // ResourceClickersBuildingsLevels.
            return isDefense ? level == 0 ? 1 : level : GetResourceBuildingLevel(isResource ? ResourceBuildingsLevels : ResourceClickersBuildingsLevels, level);
        }

        /// <summary>
        /// Returns the threshold arr[i] for the first i where level is below the next threshold, or
        /// the last threshold when level reaches it. With { 1, 3, 5, 7, 10 }, level 6 gives 5 and
        /// level 12 gives 10. A level below arr[0] still returns arr[0], so a clicker at level 0
        /// gives 2.
        /// </summary>
        private static int GetResourceBuildingLevel(int[] arr, int level)
        {
            var n = arr.Length;
            for (var i = 0; i < n; i++)
            {
                if ((i < n - 1 && level < arr[i + 1]) ||
                    (level >= arr[i] && i == n - 1)) return arr[i];
            }

            return 1;
        }
    }
}
