/*
 * Index helpers for typed per-grade and per-level arrays, which treat out-of-range input
 * differently: a bad grade throws, while a bad level returns null.
 */
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Hero.Data;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    public static class GradableTypeInfoExtensions
    {
        /// <summary>
        /// Grades are 0-based, so the enum value is used directly as the array index. Any value
        /// outside 0..Length-1 throws ClientLogicException instead of returning null.
        /// </summary>
        public static T GetGradeInfo<T>(this IGradableTypeInfo<T> info, ItemGradeId grade)
            where T : class
        {
            var gradeId = (int)grade;
            if (gradeId < 0 || gradeId > info.GradeInfos.Length - 1)
            {
                throw new ClientLogicException(ErrorCode.Generic_InvalidObjectGrade, "Object grade is out of range");
            }

            return info.GradeInfos[gradeId];
        }
    }

    public static class LeveledTypeInfoExtensions
    {
        /// <summary>
        /// Levels are 1-based and default to 1. With three entries, level 3 reads index 2, while 0
        /// or 4 returns null rather than throwing.
        /// </summary>
        public static T GetLevelInfo<T>(this ILeveledTypeInfo<T> info, int level = 1)
            where T : class
        {
            if (level < 1 || level > info.LevelInfos.Length)
            {
                return null;
            }

            return info.LevelInfos[level - 1];
        }
    }
}
