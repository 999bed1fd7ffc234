/*
 * Row item for the embassy table, turning one level's ally count, cyborg rates and first stat
 * effect into display strings; null level info leaves them all at their defaults.
 */
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups.BuildingBonusPopups
{
	public class EmbassyBonusPopupItemContext : BaseBonusPopupItemContext
	{
		public readonly StringProperty FirstBonus = new StringProperty();

		public readonly StringProperty SecondBonus = new StringProperty();

		public readonly StringProperty ThirdBonus = new StringProperty();

		public readonly StringProperty AdditionalBonus = new StringProperty();

		public EmbassyBonusPopupItemContext(int level, bool needHighlight, BuildingLevelInfo levelInfo)
			: base(level, needHighlight)
		{
			if (levelInfo == null)
				return;
			FirstBonus.Set($"+{levelInfo.NumberOfAllies}");
			// Missing cyborg values show as "-" instead of a "+" followed by an empty number.
			SecondBonus.Set(levelInfo.CyborgsPerDay.HasValue ? $"+{levelInfo.CyborgsPerDay}" : "-");
			ThirdBonus.Set(levelInfo.CyborgsTotalLimit.HasValue ? $"+{levelInfo.CyborgsTotalLimit}" : "-");
			// Only the first stat effect is shown, as its signed text with a percent sign; a null
			// or empty list gives "-".
			AdditionalBonus.Set((levelInfo.StatEffects != null && levelInfo.StatEffects.Count > 0) ? $"{levelInfo.StatEffects[0].ValueTextSigned}%" : $"-");
		}
	}
}
