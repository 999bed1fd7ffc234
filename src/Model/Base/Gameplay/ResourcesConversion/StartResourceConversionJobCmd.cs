/*
 * Starts a conversion of resources by type in the order Validate, PreEdit, Edit, and Undo on
 * failure. Validate resolves the type, decides whether the job is instant (no duration, or 0
 * hours), checks the inputs and projected storage, and keeps its results in fields that the later
 * steps reuse. PreEdit pays the input right away. An instant job is finished at once. A timed job
 * gets an id and times and becomes the current job. Edit copies the server's job for timed jobs
 * and schedules a local notification. Undo refunds the input and reverses whichever branch PreEdit
 * took.
 */
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.ResourcesConversion.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.ResourcesConversion
{
    public class StartResourceConversionJobCmd : UserEditCmd<StartResourceConversionJobCmd.Input, StartResourceConversionJobCmd.Output>
    {
        public class Input
        {
            [Json.JsonAttribute("i")]
            public int TypeId;

            [Json.JsonAttribute("f")]
            public int ScaleFactor = 1;
        }

        public class Output
        {
            [Json.JsonAttribute("j")]
            public ResourcesConversionJob Job;
        }

        public StartResourceConversionJobCmd(int typeId, int scaleFactor)
        {
            Init("StartConversionJob", new Input { TypeId = typeId, ScaleFactor = scaleFactor });
        }

        #region member fields...

        private ResourcesConversionJob _job;
        private ResourcesConversionJobType _jobType;
        private Resources _inResources;
        private Resources _outResources;
        private bool _instantJob;

        #endregion

        protected override void Validate(UserReadContext user, Input input)
        {
            _jobType = StaticData.Current.ResourcesConversionData.GetType(input.TypeId);

            if (_jobType == null)
                throw new ClientLogicException(ErrorCode.ResourcesConversion_TypeNotFound, "Conversion type not found");

            // Only instant jobs may run while a timed job is in progress.
            _instantJob = _jobType.DurationHours == null || _jobType.DurationHours == 0;

            if (!_instantJob && user.ResourcesConversion.CurrentJob != null)
            {
                throw new ClientLogicException(ErrorCode.ResourcesConversion_JobAlreadyInProgress, "Another job is already in progress");
            }

            if (_instantJob && input.ScaleFactor < 1)
            {
                throw new ClientLogicException(ErrorCode.ResourcesConversion_InvalidScaleFactor, "Invalid scale factor for instant job");
            }

            _inResources = _jobType.InResources;
            _outResources = _jobType.OutResources;

            // The scale factor is only used for instant jobs. A timed job always uses the type's
            // base amounts, whatever the input says.
            if (_instantJob && input.ScaleFactor > 1)
            {
                _inResources = Resources.Scale(_inResources, input.ScaleFactor);
                _outResources = Resources.Scale(_outResources, input.ScaleFactor);
            }

            if (!user.Resources.IsEnough(_inResources))
                throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enough resources to start given connection");

            var limitResources =
                NEventBase.CalculateSectorResources(user, user.Normalization.Time, false).Limit;

            // Projected stock is a clone of current resources, plus the running job's pending
            // output, plus the new output, minus the new input. With 100 in stock, 50 pending, 30
            // out and 20 in, the projection is 160, and that total is checked against the sector
            // limit.
            var tempResources = user.Resources.Raw.Clone();

            if (user.ResourcesConversion.CurrentJob != null)
                tempResources.Add(user.ResourcesConversion.CurrentJob.OutResources);

            tempResources.Add(_outResources);
            tempResources.Substract(_inResources);

            if (!limitResources.CanSubstract(tempResources))
                throw new ClientLogicException(ErrorCode.ResourcesConversion_StorageLimitWillBeExceeded, "Storage limit will be exceeded after conversion");
        }

        protected override void PreEdit(UserEditContext user, Input input)
        {
            // Uses the amounts Validate fixed, so scaling is applied here too.
            user.Resources.Substract(_inResources);

            _job = new ResourcesConversionJob {TypeId = _jobType.Id, InResources = _inResources, OutResources = _outResources};

            if (_instantJob)
            {
                user.ResourcesConversion.FinishJob(_job);
            }
            else
            {
                // The job id comes from the local counter, and the finish time is the
                // normalization time plus DurationHours. Edit later overwrites these with the
                // server's values.
                _job.Id = user.ResourcesConversion.IncrementJobId();
                _job.ConversionStartTime = user.Normalization.Time;
                _job.ConversionFinishTime = user.Normalization.Time.AddHours(_jobType.DurationHours.Value);

                user.ResourcesConversion.CurrentJob = _job;
            }

            user.ResourcesConversion.ResourcesConversionJobChanged.Enqueue();
        }

        protected override void Edit(UserEditContext user, Input input, Output output)
        {
            if (!_instantJob)
            {
                // The notification id is the server job id cast to int.
                user.ResourcesConversion.CurrentJob.Update(user, output.Job);
                AppModel.LocalNotifications.ScheduleBiochipsConversion((int)output.Job.Id,
                    output.Job.ConversionFinishTime.Value);
            }
        }

        protected override bool Undo(UserEditContext user, Input input)
        {
            // The refund comes first. An instant job then has its credited output taken back. A
            // timed job only stops being current, because its output was never credited.
            user.Resources.Add(_inResources);

            if (_instantJob)
            {
                user.ResourcesConversion.UndoJob(_job);
            }
            else
            {
                user.ResourcesConversion.CurrentJob = null;
            }

            // For an instant job, _job.Id was never assigned and keeps its default of 0.
            AppModel.LocalNotifications.CancelBiochipsConversion((int) _job.Id);
            user.ResourcesConversion.ResourcesConversionJobChanged.Enqueue();

            return false;
        }
    }
}
