/*
 * Holds construction timing for a boost view and derives remaining time and percent progress from
 * it. The data comes from explicit start and finish times, from a copied ConstructionObjInfo, or
 * from a Unit reference. Each getter first asks the UnitFinder for the user's matching unit and,
 * if one is found, returns that unit's own LeftTime or Progress. Otherwise it compares the stored
 * times with user.Normalization.Time and returns null when the times it needs are missing.
 */
using System;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Units;

namespace Assets.ViewModel.Base.Forms.Boost
{
    public class ConstructionViewModelInfo
    {
        public int Level;
        public DateTime? ConstructionStartTime;
        public DateTime? ConstructionFinishTime;
        public bool InstantFinish;

        /// <summary>
        /// Each getter asks this finder first; only the Unit constructor gives it an object.
        /// </summary>
        readonly UnitFinder _unitsFinder = new UnitFinder();

        public ConstructionViewModelInfo() { }

        public ConstructionViewModelInfo(DateTime? start, DateTime? finish)
        {
            ConstructionStartTime = start;
            ConstructionFinishTime = finish;
        }

        public ConstructionViewModelInfo(ConstructionObjInfo other)
        {
            // A null source leaves every field at its default, so the stored times stay null and
            // the time-based paths of both getters return null.
            if (other == null)
                return;
            Level = other.Level;
            ConstructionStartTime = other.ConstructionStartTime;
            ConstructionFinishTime = other.ConstructionFinishTime;
            InstantFinish = other.InstantFinish;
        }

        public ConstructionViewModelInfo(Unit unitsRef)
        {
            _unitsFinder.SetObject(unitsRef);
        }

        static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        public TimeSpan? GetLeftTime(UserReadContext user)
        {
            Unit unit = _unitsFinder.GetCorrespondingObject(user);
            if (unit != null)
            {
                return unit.LeftTime;
            }
            // This goes negative once the finish has passed, for example finish 10:10 with now
            // 10:12 gives minus two minutes, because nothing clamps it here.
            return ConstructionFinishTime.HasValue ? ConstructionFinishTime.Value - user.Normalization.Time : new TimeSpan?();
        }

        public int? GetProgress(UserReadContext user)
        {
            Unit unit = _unitsFinder.GetCorrespondingObject(user);
            if (unit != null)
            {
                return unit.Progress;
            }
            if (!ConstructionFinishTime.HasValue || !ConstructionStartTime.HasValue)
            {
                return new int?();
            }
            DateTime now = user.Normalization.Time;
            // Past the finish, progress is pinned to 100 with a warning unless InstantFinish is
            // set. With InstantFinish the ratio below still runs, with a negative leftSec.
            if (!InstantFinish && now > ConstructionFinishTime.Value)
            {
                Log.Warn("Construction finish time < NormalizationTime");
                return 100;
            }
            double leftSec = (ConstructionFinishTime.Value - now).TotalSeconds;
            double fullSec = (ConstructionFinishTime.Value - ConstructionStartTime.Value).TotalSeconds;
            // For example, start 10:00, finish 10:10 and now 10:04 give leftSec 360 and fullSec
            // 600, so progress is 40. When start equals finish, fullSec is zero and progress is
            // reported as 100.
            if (fullSec == 0)
            {
                return 100;
            }
            // The cast truncates toward zero, so 39.9 becomes 39.
            return (int)(100 * (1 - leftSec / fullSec));
        }
    }
}
