/*
 * Wraps the user's conversion data for commands and normalization. The read-only base exposes
 * HasData and CurrentJob. The editable subclass sets the current job, hands out job ids, and
 * credits or reverses a job's output on the shared ResourceWrapper.
 */
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.ResourcesConversion.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.ResourcesConversion
{
    public abstract class ResourcesConversionWrapperReadOnly
    {
        protected UserGameData GameData;
        protected ResourceWrapper Resources;

        public UserEvent ResourcesConversionJobChanged =
            new UserEvent("ResourcesConversionJob.ResourcesConversionJobChanged");

        protected ResourcesConversionWrapperReadOnly(User user, ResourceWrapper resources)
        {
            GameData = user.GameData.MustBeUpdatable();
            Resources = resources;
        }

        public bool HasData
        {
            get { return GameData.ResourcesConversionData != null; }
        }

        /// <summary>
        /// Throws NullReferenceException when the conversion data is null, so callers check HasData
        /// first.
        /// </summary>
        public ResourcesConversionJob CurrentJob
        {
            get { return GameData.ResourcesConversionData.CurrentJob; }
        }
    }

    public class ResourcesConversionWrapper : ResourcesConversionWrapperReadOnly
    {
        public ResourcesConversionWrapper(User user, ResourceWrapper resources) : base(user, resources)
        {
        }

        public new ResourcesConversionJob CurrentJob
        {
            get { return GameData.ResourcesConversionData.CurrentJob; }
            set { GameData.ResourcesConversionData.CurrentJob = value; }
        }

        /// <summary>
        /// Post-increment: it returns the current value and stores the next one. With NextJobId 7
        /// it returns 7 and leaves 8.
        /// </summary>
        public long IncrementJobId()
        {
            var prod = GameData.ResourcesConversionData;
            return prod.NextJobId++;
        }

        public void FinishJob(ResourcesConversionJob job)
        {
            Resources.Add(job.OutResources);
            AppModel.Notifications.Push("notification-bioplasmConversionEnd", NotificationGroupId.Building);

            // Compares by reference, so finishing a job object other than the current one credits
            // its output but keeps the current job.
            if (ReferenceEquals(GameData.ResourcesConversionData.CurrentJob, job))
                GameData.ResourcesConversionData.CurrentJob = null;
        }

        /// <summary>
        /// Reverses FinishJob's credit. Only a timed job becomes the current job again; an instant
        /// job never was one, so a running timed job stays current.
        /// </summary>
        public void UndoJob(ResourcesConversionJob job)
        {
            Resources.Substract(job.OutResources);
            if (job.ConversionFinishTime.HasValue)
                GameData.ResourcesConversionData.CurrentJob = job;
        }
    }
}
