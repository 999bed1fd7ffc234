/*
 * Holds the wonder bonuses read from JSON and answers lookups by bonus id. Cache must run after
 * Bonuses is filled and before either lookup, because both read the dictionary it builds. Cache
 * also marks every effect's source as a wonder bonus. GetWonderEffects builds on GetWonderBonus.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Json;

namespace Assets.Model.Base.Gameplay.Static.Data
{
    public class StaticWonderData
    {
        [JsonSkip] private Dictionary<int, WonderBonus> _wonderBonuses;

        [JsonAttribute("b")] public List<WonderBonus> Bonuses;

        [JsonAttribute("e")] public int BonusEditEnabledFrequencyHours = 12;

        public StaticWonderData()
        {
        }

        public void Cache()
        {
            // ToDictionary throws on a duplicate Id, so bonus ids must be unique.
            _wonderBonuses = Bonuses.ToDictionary(b => b.Id);
            foreach (WonderBonus b in Bonuses)
            foreach (var e in b.Effects)
                e.Source = EntityEffects.Data.EffectSourceKindId.WonderBonus;
        }

        public WonderBonus GetWonderBonus(int bonusId)
        {
            WonderBonus bonus;

            // An unknown id leaves bonus null, and null is returned instead of an exception.
            _wonderBonuses.TryGetValue(bonusId, out bonus);
            return bonus;
        }

        public List<EntityEffects.Data.EntityStatEffect> GetWonderEffects(int bonusId)
        {
            List<EntityEffects.Data.EntityStatEffect> effects = null;

            WonderBonus b = GetWonderBonus(bonusId);
            if (b == null)
                return null;
            foreach (EntityEffects.Data.EntityStatEffect effect in b.Effects)
            {
                // The list is created only on the first effect, so a bonus with no effects returns
                // null, the same as an unknown id; otherwise the new list shares the bonus's
                // effect objects.
                if (effects == null)
                    effects = new List<EntityEffects.Data.EntityStatEffect>();
                effects.Add(effect);
            }

            return effects;
        }
    }

    public class WonderBonus
    {
        [JsonAttribute("e")] public List<EntityEffects.Data.EntityStatEffect> Effects;

        [JsonAttribute("i")] public int Id;

        [JsonAttribute("k")] public WonderBonusKind Kind;

        [JsonAttribute("n")] public LocalizedText Name;
    }
}
