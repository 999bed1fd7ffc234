/*
 * Fills a resource-production building's bonus row from its BuildingLevelInfo: the produced
 * resource as an icon id, a production amount, a local storage limit, and the first stat effect as
 * a percent.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups.BuildingBonusPopups
{
	public class ResourceProductionBonusPopupItemContext : BaseBonusPopupItemContext
	{
		public readonly IntProperty ResourceType = new IntProperty(-1);
		public readonly StringProperty FirstBonus = new StringProperty();
		public readonly StringProperty SecondBonus = new StringProperty();
		public readonly StringProperty AdditionalBonus = new StringProperty();

		public ResourceProductionBonusPopupItemContext(int level, bool needHighlight, BuildingLevelInfo levelInfo) : base(level, needHighlight)
		{
			if (levelInfo == null)
				return;

			// ResourceType keeps -1 for a level with no resources, though FirstBonus is still set
			// from them.
			if (!levelInfo.Resources.IsEmpty())
				ResourceType.Set((int)levelInfo.Resources.ToResourcesType());

			FirstBonus.Set(levelInfo.Resources.GetAny());

			// A missing local storage limit shows 0.
			SecondBonus.Set(levelInfo.LocalStorageLimit != null ? levelInfo.LocalStorageLimit.GetAny() : 0.0);

			// Only the first stat effect is used, and '-' stands in when there is none.
			if (levelInfo.StatEffects != null && levelInfo.StatEffects.Count > 0)
				AdditionalBonus.Set(string.Format("{0}%", levelInfo.StatEffects[0].ValueTextSigned));
			else
				AdditionalBonus.Set("-");
		}
	}
}
