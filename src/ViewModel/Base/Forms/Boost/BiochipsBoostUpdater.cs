/*
 * Drives the boost popup for the current biochips conversion job. It reads the job from
 * user.ResourcesConversion.CurrentJob and uses the job's start and finish times for three things:
 * the progress percentage with the remaining time, the crystal price, and the construction timing
 * info. Every method does nothing or returns empty values when there is no current job or either
 * time is missing. Buying and the per-item contexts both use the job id given at construction.
 */
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.ResourcesConversion.Data;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Boost
{
   public class BiochipsBoostUpdater : BoostUpdater
   {
      /// <summary>
      /// Only passed to the buy command and to item contexts. The job itself is always looked up
      /// from the user's current job, not by this id.
      /// </summary>
      private readonly int _jobId;

      public BiochipsBoostUpdater(BoostContext context, int jobId) : base(context)
      {
         _jobId = jobId;
         BoostType = BoostTypeId.InstantBiochips;
      }

      public override void ExecuteCmdIfNeeded()
      {
         // No cost check happens here. BoostContext.OnBoost checks for missing crystals before
         // calling this.
         new BuyBoostTdrCmd(BoostType, _jobId).Execute();
      }

      protected override void UpdateSpecificProperties(UserReadContext user)
      {
         var currentJob = user.ResourcesConversion.CurrentJob;
         if (currentJob == null)
            return;
         if (!currentJob.ConversionFinishTime.HasValue || !currentJob.ConversionStartTime.HasValue)
            return;

         var now = user.Normalization.Time;
         var timeLeft = (currentJob.ConversionFinishTime.Value - now).TotalSeconds;
         var totalTime = (currentJob.ConversionFinishTime.Value - currentJob.ConversionStartTime.Value).TotalSeconds;
         // Progress is the elapsed share as a percentage, truncated by the int cast. Example:
         // start 0 s, finish 100 s, now 25 s gives timeLeft 75, totalTime 100, and 100 × (1 −
         // 0.75) = 25. Once now passes the finish time, timeLeft is negative and the value goes
         // above 100.
         var startValue = (int) (100d * (1d - timeLeft/totalTime));

         // The same remaining span as timeLeft, kept as a TimeSpan for the left-time display.
         var productionLeftTime = currentJob.ConversionFinishTime.Value - user.Normalization.Time;

         UpdateStartValueAndLeftTime(startValue, productionLeftTime);
      }

      public override Resources GetBoostCost(UserReadContext user)
      {
         var currentJob = user.ResourcesConversion.CurrentJob;
         if (currentJob == null)
            return new Resources();
         if (!currentJob.ConversionFinishTime.HasValue || !currentJob.ConversionStartTime.HasValue)
            return new Resources();

         // The price depends only on the remaining time until the conversion finishes.
         return user.Shop.GetInstantBiochipsConversionBoostPrice(currentJob.ConversionFinishTime.Value - user.Normalization.Time);
      }

      protected override ConstructionViewModelInfo GetConstructionInfo(UserReadContext user)
      {
         var currentJob = user.ResourcesConversion.CurrentJob;
         if (currentJob == null)
         {
            return new ConstructionViewModelInfo();
         }
         // The nullable times are passed through as they are, even when one of them is missing.
         return new ConstructionViewModelInfo(currentJob.ConversionStartTime, currentJob.ConversionFinishTime);
      }

      protected override BoostItemContext CreateBoostItemContext(UserReadContext user, ItemType itemType, int count, BoostTypeId boostTypeId, Resources price)
      {
         return new BiochipsBoostItemContext(user, itemType, count, boostTypeId, price, _jobId);
      }

   }
}
