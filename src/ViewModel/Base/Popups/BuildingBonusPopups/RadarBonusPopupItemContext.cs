/*
 * Fills the three text cells of a radar's bonus row from one BuildingLevelInfo: the mine radar
 * radius with a localized km unit, extra infestations as '+n items', and the first stat effect as
 * a percent.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups.BuildingBonusPopups
{
  public class RadarBonusPopupItemContext : BaseBonusPopupItemContext
  {
    public readonly StringProperty FirstBonus = new StringProperty();
    public readonly StringProperty SecondBonus = new StringProperty();
    public readonly StringProperty ThirdBonus = new StringProperty();

    public RadarBonusPopupItemContext(int level, bool needHighlight, BuildingLevelInfo levelInfo) : base(level, needHighlight)
    {
      if (levelInfo == null)
        return;
      // Without a radius FirstBonus stays unset, while the two cells below fall back to '-'.
      if (levelInfo.MineRadarRadius.HasValue)
        FirstBonus.Set(string.Format("{0} {1}", levelInfo.MineRadarRadius, Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-km")));
      SecondBonus.Set(levelInfo.ExtraInfestationsToAdd.HasValue ? string.Format("+{0} {1}", levelInfo.ExtraInfestationsToAdd, Localizer.Instance.Localize("model-data-scenes-types-info-buildingTypeInfo-items")) : string.Format("-"));
      // Only the first stat effect is shown, even when there are more.
      ThirdBonus.Set(levelInfo.StatEffects != null && levelInfo.StatEffects.Count > 0 ? string.Format("{0}%", levelInfo.StatEffects[0].ValueTextSigned) : string.Format("-"));
    }
  }
}
