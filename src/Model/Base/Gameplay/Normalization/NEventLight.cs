/*
 * Final event for light normalization. Instead of replaying per-object events, it accrues sector
 * and troop hourly rates over the elapsed interval. It then applies the resource threshold and
 * caches the computed rates on the user's resources.
 */
using System;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;

namespace Assets.Model.Base.Gameplay.Normalization
{
    public class NEventLight : NEventBase
    {
        public NEventLight(DateTime time) : base(time)
        {
        }

        protected override void NormalizeResources(UserEditContext user, DateTime fromTime, DateTime toTime)
        {
            var sectorResources = CalculateSectorResources(user, toTime, AppModel.Settings.Features.LocalStorage.Enabled);
            var mercenary = CalculateTroopsResources(user);
            // Troop income is folded into the real hourly rate, so the mined amount below already
            // includes it.
            sectorResources.RealPerHour.Add(mercenary);

            double hours = (toTime - fromTime).TotalHours;
            var generated = new Common.Resources();

            // A zero or negative interval adds nothing, but the threshold and cache steps below
            // still run.
            if (hours > 0)
            {
                UpdateLocalStorages(sectorResources, hours, generated);

                var mined = Common.Resources.Scale(sectorResources.RealPerHour, hours);

                user.Resources.Add(mined);
                // Negative money is charged to the account first and clamped only in the generated
                // total. For example, -50 money lowers the account by 50 but counts as 0
                // generated.
                if (mined.Money < 0)
                    mined.Money = 0;
                
                generated.Add(mined);
            }

            ApplyThreshold(user.Resources, sectorResources, generated);
            user.Resources.Cache(sectorResources, mercenary);
        }
    }
}
