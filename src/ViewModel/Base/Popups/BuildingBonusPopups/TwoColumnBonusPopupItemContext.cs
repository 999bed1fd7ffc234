/*
 * Builds a two-cell bonus row for the research center and the senate; any other building type id
 * leaves both cells empty. FirstBonus holds the main acceleration percent and SecondBonus the
 * stat-effect text, both set in the constructor from a null-checked BuildingLevelInfo.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups.BuildingBonusPopups
{
	public class TwoColumnBonusPopupItemContext : BaseBonusPopupItemContext
	{
		public readonly StringProperty FirstBonus = new StringProperty();
		public readonly StringProperty SecondBonus = new StringProperty();

		public TwoColumnBonusPopupItemContext(int level, bool needHighlight, int buildTypeId, BuildingLevelInfo levelInfo) : base(level, needHighlight)
		{
			if (levelInfo == null)
				return;

			switch (buildTypeId)
			{
				case BuildingTypeId.BuildingIdResearchCenter:
					if (levelInfo.ResearchAcceleration.HasValue)
					{
						FirstBonus.Set(string.Format("+{0}%", levelInfo.ResearchAcceleration));

						string bottomLabelText = string.Empty;
						// Each stat effect becomes one line of 'value% description', and lines are
						// joined by newlines with none in front. For example, two effects give
						// 'v1% d1' with 'v2% d2' on the next line. A non-null but empty list
						// leaves the text empty rather than '-'.
						if (levelInfo.StatEffects != null)
						{
							for (int i = 0; i < levelInfo.StatEffects.Count; i++)
							{
								bottomLabelText += string.Format("{0}{1}% {2}", string.IsNullOrEmpty(bottomLabelText) ? string.Empty : "\n", levelInfo.StatEffects[i].ValueTextSigned,
									Localizer.Instance.Localize(BuildingBonusHelper.GetPopupStatEffectDescription(levelInfo.StatEffects[i].Stat)));
							}
						}
						else
						{
							bottomLabelText = "-";
						}
						SecondBonus.Set(bottomLabelText);
					}
					break;

				case BuildingTypeId.BuildingIdSenate:
					// The sign follows the language, as in the one-column senate cell. Below it,
					// only the first stat effect is shown, with the power-boost label.
					if (levelInfo.BuildingAcceleration.HasValue)
						FirstBonus.Set(string.Format("{0}{1}%", Localizer.IsRussian ? "+" : "-", levelInfo.BuildingAcceleration.Value));
					if (levelInfo.StatEffects != null && levelInfo.StatEffects.Count > 0)
						SecondBonus.Set(string.Format("{0}% {1}", levelInfo.StatEffects[0].ValueTextSigned, Localizer.Instance.Localize("forms-formBuildingInfo_senateBonusDecription_powerBoost")));
					else
						SecondBonus.Set("-");
					break;
			}
		}
	}
}
