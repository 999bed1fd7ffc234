/*
 * Read-only list of every static wonder bonus, with no kind or in-use filtering. It also shows the
 * tournament timer.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System.Collections.Generic;

namespace Assets.ViewModel.Base.Forms.Wonder
{
    public class WonderBonusViewContext : FormContext
    {
        public readonly Collection<WonderBonusSelectItemContext> Items = new Collection<WonderBonusSelectItemContext>();
        public readonly WonderTournamentTimerContext WonderTimer = new WonderTournamentTimerContext();

        protected sealed override void Initialize(UserReadContext user)
        {
            // The items and timer are built in Initialize, not Refresh, so they are filled once
            // and not rebuilt on later refreshes.
            CanGoBack.Set(true);
            var bonuses = StaticData.Current.WonderData.Bonuses;
            List<WonderBonusSelectItemContext> contextes = new List<WonderBonusSelectItemContext>();
            for (int i = 0; i < bonuses.Count; i++)
            {
                // No OnClick is assigned, so clicking a row here does nothing.
                contextes.Add(new WonderBonusSelectItemContext(bonuses[i]));
            }
            Items.Set(contextes);
            WonderTimer.Set(Model.Base.AppModel.LocationNotes.GetWonderNote());
        }
    }

}
