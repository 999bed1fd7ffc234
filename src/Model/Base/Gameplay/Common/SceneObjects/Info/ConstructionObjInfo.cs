/*
 * Construction state of a scene object: level, start and finish times, and flags. Update compares
 * an incoming copy with the current values, queues level and construction events on the linked
 * Constructable, and then copies the fields. LeftTime measures against the server clock, while
 * Progress measures against the normalization time of the current read context.
 */
using System;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.Users;
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjects.Info
{
    public class ConstructionObjInfo : IUpdatable<ConstructionObjInfo>
    {
        [JsonAttribute("l")]
        public int Level;
        [JsonAttribute("s")]
        public DateTime? ConstructionStartTime;
        [JsonAttribute("f")]
        public DateTime? ConstructionFinishTime;

        [JsonAttribute(".s")]
        public long? ConstructionSeconds;

        /// <summary>Флаг, наличия у игрока возможности мгновенного завершения строительства (а не только на текущем клиенте).</summary>
        [JsonSkipAttribute]
        public bool InstantFinish;

        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Constructable _constructable;
        public Constructable Constructable
        {
            // Resolved lazily through ConstructionWrapperReadOnly on first access and cached, so
            // later reads return the same instance.
            get { return _constructable ?? (_constructable = ConstructionWrapperReadOnly.GetConstructable(this)); }
        }

        public TimeSpan? LeftTime
        {
            get
            {
                if (!ConstructionFinishTime.HasValue)
                    return null;
                var delta = ConstructionFinishTime.Value - AppModel.ServerTime.UtcNow;
                // Clamped at zero: once the finish time has passed, the result is an empty span
                // rather than a negative one.
                return delta.TotalSeconds > 0 ? delta : new TimeSpan(0);
            }
        }

        public bool LeftLessThanDay
        {
            get
            {
                var left = LeftTime;
                // False when no finish time is set, since LeftTime is then null.
                return left.HasValue && left.Value.TotalHours < 24;
            }
        }

        public void Update(UserEditContext user, ConstructionObjInfo other)
        {
            if (other == null)
                return;

            // Changes are detected against the old values, so these checks must come before the
            // assignments below; if moved after them, no event would be queued.
            if (Level != other.Level)
                Constructable.OnLevelChanged.Enqueue();
            if (ConstructionStartTime != other.ConstructionStartTime ||
                ConstructionFinishTime != other.ConstructionFinishTime)
            {
                // A new start time means construction started; a change that leaves no start time
                // is treated as finished.
                if (other.ConstructionStartTime.HasValue)
                    Constructable.OnConstructionStarted.Enqueue();
                else
                    Constructable.OnConstructionFinished.Enqueue();
            }

            // Only Level and the two times are copied; ConstructionSeconds and InstantFinish keep
            // their current values.
            Level = other.Level;
            ConstructionStartTime = other.ConstructionStartTime;
            ConstructionFinishTime = other.ConstructionFinishTime;
        }

        public int CalcHash()
        {
            var hash = Level;
            hash = hash*397 ^ ConstructionStartTime.GetHashCode();
            hash = hash*397 ^ ConstructionFinishTime.GetHashCode();
            hash = hash * 397 ^ InstantFinish.GetHashCode();
            return hash;
        }

        /// <summary>
        /// True for a start time with no finish time yet; IsInProgress needs both.
        /// </summary>
        public bool IsStartingProgress
        {
            get { return ConstructionStartTime.HasValue && !ConstructionFinishTime.HasValue; }
        }

        public bool IsInProgress
        {
            get { return ConstructionFinishTime.HasValue && ConstructionStartTime.HasValue; }
        }

        public int? Progress
        {
            get
            {
                if (!ConstructionFinishTime.HasValue || !ConstructionStartTime.HasValue)
                    return null;

                var normalizationTime = UserReadContext.Current.Normalization.Time;
                if (!InstantFinish && normalizationTime > ConstructionFinishTime.Value)
                {
                    if (Normalizer.Mode == NormalizationMode.Full)
                        Log.Error("Construction finish time < NormalizationTime");
                    return 100;
                }

                // Example: start 10:00, finish 10:10 and normalization time 10:04 give left = 360
                // s and all = 600 s, so 100 * (1 - 0.6) = 40.
                var left = (ConstructionFinishTime.Value - normalizationTime).TotalSeconds;
                var all = (ConstructionFinishTime.Value - ConstructionStartTime.Value).TotalSeconds;
                return (int)(100 * (1 - left / all));
            }
        }
    }
}
