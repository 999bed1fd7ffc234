/*
 * Display model for one wonder bonus: its id, its name and one entry per stat effect. Set copies
 * the bonus fields and rebuilds the effect list. A user read context is opened once for all the
 * effect descriptions and disposed when they are done.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Wonder
{
    public class WonderBonusContext : SimpleContext
    {

        #region WonderBonusEffect

        public class WonderBonusEffect : SimpleContext
        {
            public readonly StringProperty Value = new StringProperty();
            public readonly StringProperty ValueDescription = new StringProperty();

            public WonderBonusEffect(UserReadContext user, EntityStatEffect effect)
            {
                // The signed value text gets a percent sign, so "+5" becomes "+5%".
                Value.Set(string.Format("{0}%", effect.ValueTextSigned));
                ValueDescription.Set(effect.GetDescription(user, true, null));
            }
        }

        #endregion



        public readonly IntProperty BonusId = new IntProperty();
        public readonly StringProperty BonusName = new StringProperty();
        public readonly StringProperty Effects = new StringProperty();
        public readonly Collection<WonderBonusEffect> BonusEffects = new Collection<WonderBonusEffect>();

        public void Set(WonderBonus bonus)
        {
            BonusId.Set(bonus.Id);
            BonusName.Set((string)bonus.Name);

            FillEffects(bonus.Effects);
        }

        private void FillEffects(List<Model.Base.Gameplay.EntityEffects.Data.EntityStatEffect> effects)
        {
            List<WonderBonusEffect> effectsCache = new List<WonderBonusEffect>();

            // A user read context is opened only when there are effects. An empty effect list
            // skips it.
            if (effects.Count > 0)
            {
                using (UserReadContext user = Model.Base.AppModel.ReadUserOrUseCurrent())
                {
                    for (int i = 0; i < effects.Count; i++)
                    {
                        effectsCache.Add(new WonderBonusEffect(user, effects[i]));
                    }
                }
            }

            // The list is set even when empty, which clears effects left over from an earlier
            // bonus.
            BonusEffects.Set(effectsCache);
        }

    }

}
