/*
 * Fills bindable properties for a global-mission progress bar from a quest and its state. The
 * scale marks come from the quest's positive completion bonus map, and the text shows current
 * progress over the largest key. Set returns this so the call can be chained.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using static Assets.Views.Base.TDR.ScaledProgress;
using System.Collections.Generic;
using System.Linq;

namespace Assets.ViewModel.Base.Common
{
    public class ScaledProgressContext : SimpleContext
    {
        public readonly IntProperty Value = new IntProperty();
        public readonly StringProperty Progress = new StringProperty();
        public readonly Property<List<SkaleData>> Scales = new Property<List<SkaleData>>();
        public readonly StringProperty GMColor = new StringProperty();

        public ScaledProgressContext Set(Quest quest, QuestState state)
        {
            GMColor.Set(quest.GlobalMissionColor.LabelsColor);

            var skales = new List<SkaleData>();

            // A null or empty bonus map counts as max 0 and shows the no-progress state.
            var max = quest.PositiveComplitionBonus != null ? quest.PositiveComplitionBonus.Keys.DefaultIfEmpty().Max() : 0;
           
            // In this branch Value is left as it was and only Scales and Progress change.
            if (max <= 0)
            {
                Scales.Set(skales);
                Progress.Set("NO PROGRESS");
            }
            else
            {
                foreach (var produce in quest.PositiveComplitionBonus)
                {
                    // Each key becomes a mark position, cast to int, and each value is formatted
                    // into a localized title.
                    skales.Add(new SkaleData {Value = (int) produce.Key, Title = Localizer.Instance.Localize("forms-GlobalMission-scaleFormat", produce.Value)});
                }

                Scales.Set(skales);

                var completionData = state.GlobalMissionComplition;
                Value.Set(completionData != null ? (int)completionData.BonusTotalCurrent : 0);
                // With BonusTotalCurrent 40 and a largest key of 100, the text is "40/100".
                // Without completion data, Value is 0 and the text is empty.
                Progress.Set(completionData != null ? completionData.BonusTotalCurrent + "/" + max : string.Empty);
            }

            return this;
        }


    }
}
