/*
 * Holds resource conversion job types from JSON, finds one by id, lists the timed ones, and works
 * out a job's duration shortened by the user's active SectorMiningBiochips effects.
 */
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Json;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Model.Base.Gameplay.Static.Data {
    public class StaticResourcesConversionData
    {
        public const int GoldMoneyJobTypeId = 100;

        [Json.Json("t")]
        public List<ResourcesConversionJobType> ConversionJobTypes;

        public ResourcesConversionJobType GetType( int id )
        {
            return ConversionJobTypes.Find( t => t.Id == id );
        }

        public List<ResourcesConversionJobType> GetJobsWithTime()
        {
            // Job types whose DurationHours is zero or below are left out.
            return ConversionJobTypes.Where( jobType => jobType.DurationHours > 0 ).ToList();
        }

        public double? DurationHoursWithEffects(UserReadContext user, int typeId)
        {
            var jobType = GetType(typeId);
            // A missing job type or a job without a duration ends early with null.
            if (jobType?.DurationHours == null)
            {
                return null;
            }

            // Sums the values of every applied effect over all active stats of this kind into one
            // percentage.
            var sectorMiningBiochipsPercent = user.EntityEffects.GetFilteredStats(
                new[] { EntityStatKindId.SectorMiningBiochips },
                EntityEffects.EntityEffectsManager.StatEffectsByActivation.Active).Sum(statKvp =>
                    statKvp.Value.AppliedEffects.Sum(effect => effect.Value)
                );

            // With effects summing to 100, a 10-hour job takes 10 / (1 + 1) = 5 hours.
            var result = jobType.DurationHours / (1 + sectorMiningBiochipsPercent / 100);
            // A sum of -300 gives 10 / (1 - 3) = -5, which is raised to 0.
            if (result != null && result < 0)
            {
                result = 0;
            }

            return result;
        }
    }
}
