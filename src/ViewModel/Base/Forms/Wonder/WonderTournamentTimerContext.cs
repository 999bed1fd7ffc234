/*
 * Decides whether a wonder location shows a countdown and how long it is. During a tournament it
 * counts to the siege start; during a siege it counts to the siege close. Both are measured from
 * server UTC time. The value only changes when Set is called again.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Locations.Wonder;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base;
using JetBrains.Annotations;

namespace Assets.ViewModel.Base.Forms.Wonder
{
    public class WonderTournamentTimerContext : SimpleContext
    {
        public readonly BoolProperty IsVisible = new BoolProperty();
        public readonly DoubleProperty TournamentTimer = new DoubleProperty();
        public readonly StringProperty TimerDescription = new StringProperty();

        public void Set(LocationNote locNote)
        {
            // A missing note or missing wonder info hides the timer.
            if (locNote == null || locNote.WonderInfo == null)
            {
                IsVisible.Set(false);
                return;
            }

            // Stays 0 in any other state, or when the matching time is missing, which hides the
            // timer. TimerDescription then keeps its previous text.
            double timeInSeconds = 0;

            if(locNote.WonderInfo.SiegeState == WonderState.Tournament && locNote.WonderInfo.SiegeStartTime.HasValue)
            {
                timeInSeconds = (locNote.WonderInfo.SiegeStartTime.Value - AppModel.ServerTime.UtcNow).TotalSeconds;
                TimerDescription.Set(Localization.Get("forms-wonderInfo_tournamentTimer_description"));
            }
            else if (locNote.WonderInfo.SiegeState == WonderState.Siege && locNote.WonderInfo.SiegeCloseTime.HasValue)
            {
                timeInSeconds = (locNote.WonderInfo.SiegeCloseTime.Value - AppModel.ServerTime.UtcNow).TotalSeconds;
                TimerDescription.Set(Localization.Get("forms-wonderInfo_tournamentTimer_endDescription"));
            }

            // Example: a siege start 90 seconds after server now gives 90 and shows the timer. A
            // start that has already passed gives a negative value and hides it.
            if (timeInSeconds > 0)
            {
                TournamentTimer.Set(timeInSeconds);
                IsVisible.Set(true);
            }
            else
            {
                IsVisible.Set(false);
            }
        }
    }

}
