using System;
using System.Globalization;
using System.Linq;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups
{
    /// <summary>
    /// A context that represents a detail with a text colored by white or blue depending on the detail
    /// </summary>
    public class DetailedStatsPopupItem : SimpleContext
    {
#region Bindable:
        /// <summary>
        /// The value of the detail
        /// </summary>
        public readonly StringProperty Value = new StringProperty();   

        /// <summary>
        /// The color set to the value text - white or blue depending on the sign of the value and the stat's direction
        /// </summary>
        public readonly IntProperty ValueColor = new IntProperty();

        /// <summary>
        /// Description for the item(if needed; used for the per hour sectors info)
        /// </summary>
        public readonly StringProperty Description = new StringProperty();

        /// <summary>
        /// The item icon to display
        /// </summary>
        public readonly IntProperty Icon = new IntProperty();

        /// <summary>
        /// The timer value for the effect in seconds
        /// </summary>
        public readonly DoubleProperty Timer = new DoubleProperty();

        /// <summary>
        /// Whether the timer is visible or not
        /// </summary>
        public readonly BoolProperty IsTimerVisible = new BoolProperty();
#endregion

        public DetailedStatsPopupItem Set(string value, string description, bool positive = true)
        {
            Value.Set(value);
            Description.Set(description);
            ValueColor.Set(positive ? (int)DetailedStatsPopupContext.InfoPopupValueColor.Blue : (int)DetailedStatsPopupContext.InfoPopupValueColor.White);
            // Icon 100 is the same value SetIcon uses for sources without their own icon.
            Icon.Set(100);
            return this;
        }

        static public DetailedStatsPopupItem CreateHeroStatItem(EntityStat stats,
            EffectSourceKindId sourceKindId, bool needPercent)
        {
            // Inactive effects count as zero, so a source with only expired or disabled effects
            // yields no row.
            var effectValues = stats.AppliedEffects
                        .Where((entityStatEffect => entityStatEffect.Source == sourceKindId))
                        .Sum((entityStatEffect => (entityStatEffect.IsActive ? entityStatEffect.Value : 0.0)));
            // The tolerance treats sums within 0.0001 of zero as zero, so floating-point rounding
            // does not leave a "+0" row.
            if (Math.Abs(effectValues) < 0.0001)
                return null;
            string locId = string.Empty;
            switch (sourceKindId)
            {
                case EffectSourceKindId.HeroSkill:
                    locId = Model.Base.Common.Localization.Localizer.Instance.Localize("forms-hero_skillsFormTitle");
                    break;
                case EffectSourceKindId.HeroItem:
                    locId = Model.Base.Common.Localization.Localizer.Instance.Localize("forms-senate_SectorStats_HeroEquipment");
                    break;
            }
            return new DetailedStatsPopupItem().Set(
                string.Format("{0}{1} {2}",effectValues >= 0 ? "+" : string.Empty,effectValues.ToString(CultureInfo.InvariantCulture),needPercent ? "%":string.Empty),
                locId,
                true);            
        }

        /// <summary>
        /// Sets the details data and specific fields if needed
        /// @param detailData is an instance with detail data, like text,value to display
        /// and the expiration date
        /// @param statDirection is the direction of the positive effect. Health stats should be negetive.
        /// For a positive direction a negative value is white and a positive one is blue;
        /// for a negative direction a negative value is blue and a positive one is white
        /// @param needPercent a bool that decides if there should be a percent behind the value
        /// </summary>
        public DetailedStatsPopupItem Set(EntityStatEffect detailData,
            bool statDirection, bool needPercent = true)
        {            
            SetIcon(detailData.Source);
            if(detailData.ExpiresOn != null)
            {
                // Only effects with time still left show the timer; an expiry already in the past
                // leaves the timer hidden.
                var time =(detailData.ExpiresOn.Value - Model.Base.AppModel.ServerTime.UtcNow);
                if(time.TotalSeconds>0)
                {
                    IsTimerVisible.Set(true);
                    Timer.Set(Math.Abs(time.TotalSeconds));
                }
            }

            ValueColor.Set((int)(statDirection
            ? (detailData.Value < 0 ? DetailedStatsPopupContext.InfoPopupValueColor.White : DetailedStatsPopupContext.InfoPopupValueColor.Blue)
            : (detailData.Value < 0 ? DetailedStatsPopupContext.InfoPopupValueColor.Blue : DetailedStatsPopupContext.InfoPopupValueColor.White)));

            // A zero-valued effect leaves Value empty, so the row shows only its description.
            if (detailData.Value.Equals(0) == false)
            {
                Value.Set(string.Format("{0} {1}",detailData.ValueTextSigned,needPercent ? "%" : string.Empty));
            }            
            using(var user = Model.Base.AppModel.ReadUserOrUseCurrent())
            {
                Description.Set(detailData.GetDescription(user));
            }
            return this;
        }

        /// <summary>
        /// Sets the icon depending on the source of the effect
        /// @param kindId the source kind used for deciding what icon to display
        /// </summary>
        private void SetIcon(EffectSourceKindId kindId)
        {
            switch (kindId)
            {
                case EffectSourceKindId.Artifact:
                    Icon.Set(0);
                    break;
                case EffectSourceKindId.Technology:
                    Icon.Set(1);
                    break;
                case EffectSourceKindId.AllianceAchievement:
                    Icon.Set(2);
                    break;
                case EffectSourceKindId.WonderBonus:
                    Icon.Set(3);
                    break;
                default:
                    Icon.Set(100);
                    break;
            }
        }        
    }
}
