using Assets.Model.Base.Gameplay.Normalization;

namespace Assets.Model.Base.Gameplay.ResourcesConversion
{
    /// <summary>
    /// Lazily created singleton, built with double-checked locking.
    /// </summary>
    public class ResourcesConversionNormalizable : INormalizable
    {
        private static ResourcesConversionNormalizable _instance;

        private static readonly object SyncObj = new object();

        public static ResourcesConversionNormalizable Instance
        {
            get
            {
                if (_instance == null)
                    lock (SyncObj)
                    {
                        if (_instance == null)
                            _instance = new ResourcesConversionNormalizable();
                    }

                return _instance;
            }
        }

        /// <summary>
        /// Returns a finish event once the current job's finish time is at or before the given
        /// time. A job with a null finish time yields no event.
        /// </summary>
        public INEvent GetNextEvent(UserEditContext user, System.DateTime time)
        {
            if (!user.ResourcesConversion.HasData)
                return null;

            var job = user.ResourcesConversion.CurrentJob;
            if (job == null || !job.ConversionFinishTime.HasValue || job.ConversionFinishTime > time)
                return null;

            return new NEventResourcesConversionFinished(job, job.ConversionFinishTime.Value);
        }
    }
}
