/*
 * Gives a constructible's build time in seconds: 0 with no ConstructionInfo, its
 * ConstructionSeconds when set, and otherwise the value for the given level, default 1, from the
 * type's saleable info.
 */
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;

namespace Assets.Model.Base.Gameplay.Normalization
{
	public static class NConstructibleExtensions
	{
		public static long GetConstructionSeconds(this INConstructible nConstructible, int level = 1)
		{
			if (nConstructible.ConstructionInfo == null)
				return 0;
			return nConstructible.ConstructionInfo.ConstructionSeconds ?? nConstructible.Type.SaleableInfo.GetLevelInfo(level).ConstructionSeconds;
		}
	}
}
