/*
 * Holds a slot of alternative quest bonuses. Clone makes a member-wise copy, then rebuilds the
 * Bonuses list from QuestBonuses.Clone so the clone's bundles are separate objects.
 */
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Quests.Data {
    public class SelectableBonusSlot {
        [JsonAttribute("d")] public bool IsDynamic; // Динамическое отображение в зависимости от статистики
        [JsonAttribute("l")] public List<QuestBonuses> Bonuses;
        [JsonAttribute("s")] public bool SkipStrategyUnitsCalc;
        [JsonAttribute(".l")] public string GroupTitleKey;

        public SelectableBonusSlot Clone() {
            var clone = (SelectableBonusSlot) MemberwiseClone();
            clone.Bonuses = new List<QuestBonuses>();
            foreach (var b in Bonuses) {
                clone.Bonuses.Add(b.Clone());
            }
            return clone;
        }
    }
}
