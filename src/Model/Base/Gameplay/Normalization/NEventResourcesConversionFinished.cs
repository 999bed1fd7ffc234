/*
 * Completes a resources conversion job at its finish time. It passes the captured job to the
 * user's conversion model, then enqueues the job-changed event so listeners see the finished
 * state.
 */
using System;
using Assets.Model.Base.Gameplay.ResourcesConversion.Data;

namespace Assets.Model.Base.Gameplay.Normalization
{
    public class NEventResourcesConversionFinished : NEvent
    {
        /// <summary>
        /// The same job instance that was given when the event was created is the one handed to
        /// FinishJob.
        /// </summary>
        private readonly ResourcesConversionJob _job;

        public NEventResourcesConversionFinished(ResourcesConversionJob job, DateTime time)
			: base(time)
		{
            _job = job;
		}

        protected override void PostProcess(UserEditContext user, DateTime fromTime)
        {
            user.ResourcesConversion.FinishJob(_job);
            user.ResourcesConversion.ResourcesConversionJobChanged.Enqueue();
        }
    }
}
