/*
 * Moves a troop's transform along a GlobalMapTroopsTrajectory in three timed phases. It waits
 * StartTime at From, flies for _flyingTime by interpolation, then holds at the end point for
 * FinishTime. AlreadyMoved counts seconds of progress toward MovingTime. Update advances it in
 * batches of at least UpdateDelay real-time seconds and feeds each position to the trajectory's
 * shadow. CheckState raises OnStateChanged whenever the phase changes. Set recomputes the flight
 * length and the interpolation parameter, so it must run after the phase times change; SetFixes
 * and OnEnable call it. Awake finds the trajectory here or on an ancestor.
 */
using System;
using UnityEngine;

namespace Assets.Views.Base.GlobalMap.Troops
{
    public class GlobalMapTroopsTweener : MonoBehaviour
    {
        /// <summary>
        /// Minimum real time, in seconds, that must accumulate before Update acts.
        /// </summary>
        private const float UpdateDelay = 0.032f;

        public float MovingTime;
        public float AlreadyMoved;

        public float StartTime;
        public float FinishTime;
        /// <summary>
        /// Null means the flight ends exactly at To.
        /// </summary>
        public float? FinishDistance;

        public GlobalMapTroopsTrajectory Trajectory;

        public Action<GlobalMapTroopState> OnStateChanged;

        private float _flyingTime;

        private float _time;
        private float _delay;

        private GlobalMapTroopState _state;

        public void SetFixes(float startTime, float finishTime, float finishDistance)
        {
            StartTime = startTime;
            FinishTime = finishTime;
            FinishDistance = finishDistance;
            Set(MovingTime, AlreadyMoved);
        }

        public void Set(float movingTime, float alreadyMoved)
        {
            MovingTime = movingTime;
            AlreadyMoved = alreadyMoved;

            // Flight is what remains after both waits, at least 1. Example: MovingTime 3,
            // StartTime 2, FinishTime 2 gives -1, raised to 1, which keeps the divisions below
            // positive.
            _flyingTime = MovingTime - StartTime - FinishTime;

            if (_flyingTime < 1)
            {
                _flyingTime = 1;
            }

            // Time already spent in the start phase stays counted, so only the rest of the start
            // wait remains and the flight keeps its full length.
            if (AlreadyMoved > StartTime + _flyingTime)
            {
                // Progress already past the flight skips the finish wait. Example: MovingTime 10,
                // StartTime 2, FinishTime 2, flight 6, AlreadyMoved 9 becomes 11. Update then
                // neither moves nor advances, and the state becomes ToIdle.
                AlreadyMoved = MovingTime + 1;
            }

            if (AlreadyMoved >= StartTime && AlreadyMoved < StartTime + _flyingTime)
            {
                // Resume mid-flight: StartTime 2, flight 6, AlreadyMoved 5 gives _time 0.5.
                _time = (AlreadyMoved - StartTime) / _flyingTime;
            }
            else
            {
                _time = 0;
            }
        }

        public void OnEnable()
        {
            // Reported as idle on each enable, before progress is recomputed.
            _state = GlobalMapTroopState.ToIdle;

            if (OnStateChanged != null)
            {
                OnStateChanged(_state);
            }


            Set(MovingTime, AlreadyMoved);
        }

        public void Awake()
        {
            FindTrajectory(gameObject);
        }

        public void Update()
        {
            if (Trajectory == null)
            {
                return;
            }

            _delay += RealTime.deltaTime;

            if (_delay < UpdateDelay)
            {
                return;
            }

            if (AlreadyMoved < StartTime)
            {
                // During the start wait the troop sits at From.
                transform.localPosition = Trajectory.From;
            }
            else if (AlreadyMoved < StartTime + _flyingTime)
            {
                // Each batch adds its share of the flight, capped at 1.
                _time += _delay / _flyingTime;

                _time = _time > 1
                           ? 1
                           : _time;

                transform.localPosition = Trajectory.CalculatePoint(_time, FinishDistance);
            }
            else if (AlreadyMoved < StartTime + _flyingTime + FinishTime)
            {
                transform.localPosition = Trajectory.CalculatePoint(1, FinishDistance);
            }

            Trajectory.UpdateShadow(transform.localPosition);

            if (AlreadyMoved < MovingTime)
            {
                transform.rotation = Trajectory.CalculateRotation();
                // Progress advances after positioning, so this batch was placed by the previous
                // progress value.
                AlreadyMoved += _delay;
            }

            CheckState();

            if (_time >= 1)
            {
                _time = 0;
            }

            _delay = 0;
        }

        private void CheckState()
        {
            // Exactly zero progress leaves the state unchanged, so it stays ToIdle from OnEnable.
            if (AlreadyMoved.Equals(0))
            {
                return;
            }

            var oldState = _state;
            var finishStart = StartTime + _flyingTime;

            if (AlreadyMoved < StartTime)
            {
                _state = GlobalMapTroopState.ToStart;
            }
            else if (AlreadyMoved >= StartTime && AlreadyMoved < finishStart)
            {
                _state = GlobalMapTroopState.ToFlying;
            }
            else if (AlreadyMoved >= finishStart && AlreadyMoved < finishStart + FinishTime)
            {
                _state = GlobalMapTroopState.ToFinish;
            }
            else if (AlreadyMoved >= finishStart + FinishTime)
            {
                _state = GlobalMapTroopState.ToIdle;
            }

            if (oldState != _state)
            {
                if (OnStateChanged != null)
                {
                    OnStateChanged(_state);
                }
            }
        }

        private void FindTrajectory(GameObject trajectoryHolder)
        {
            if (Trajectory == null)
            {
                Trajectory = trajectoryHolder.GetComponent<GlobalMapTroopsTrajectory>();

                if (Trajectory == null)
                {
                    // Walks up the parents; if no ancestor has a trajectory, reaching the root
                    // gives a null parent and the call throws.
                    FindTrajectory(trajectoryHolder.transform.parent.gameObject);
                }
            }
        }
    }
}
