using System.Collections.Generic;
using UnityEngine;

namespace Assets.Common.PerformanceProfiler
{
    /// <summary>
    /// Sets the engine's frame rate from what is going on: full speed while a finger is on the
    /// screen or the view scrolls on, else the highest rate that a caller asked for, else the
    /// default rate. Callers key their requests by a hash code of their own.
    /// </summary>
    public static class FPSManager
    {
        public enum FPSState
        {
            Fps20 = 20,
            Fps30 = 30
        }

        public const int DefaultFps = 30;
        public const int ActiveFps = 60;

        private static int _touchCount;
        private static readonly HashSet<int> ScrollAccelerations = new HashSet<int>();
        private static readonly List<KeyValuePair<FPSState, int>> FpsActions = new List<KeyValuePair<FPSState, int>>();

        /// <summary>
        /// Called when a touch begins, with the number of touches now on the screen.
        /// </summary>
        public static void AddTouchEvent(int touchCount)
        {
            _touchCount = touchCount;
            UpdateFrameRate();
        }

        /// <summary>
        /// Called when a touch ends, with the number of touches that still counts the ending one.
        /// </summary>
        public static void RemoveTouchEvent(int touchCount)
        {
            _touchCount = Mathf.Max(0, touchCount - 1);
            UpdateFrameRate();
        }

        public static void AddScrollAccelerationEvent(int hash)
        {
            ScrollAccelerations.Add(hash);
            UpdateFrameRate();
        }

        public static void RemoveScrollAccelerationEvent(int hash)
        {
            ScrollAccelerations.Remove(hash);
            UpdateFrameRate();
        }

        public static void AddFpsAction(FPSState state, int hash)
        {
            var action = new KeyValuePair<FPSState, int>(state, hash);
            if (!FpsActions.Contains(action))
            {
                FpsActions.Add(action);
            }
            UpdateFrameRate();
        }

        public static void RemoveFpsAction(FPSState state, int hash)
        {
            FpsActions.Remove(new KeyValuePair<FPSState, int>(state, hash));
            UpdateFrameRate();
        }

        public static void RemoveAllFpsAction(int hash)
        {
            FpsActions.RemoveAll(action => action.Value == hash);
            UpdateFrameRate();
        }

        private static void UpdateFrameRate()
        {
            int frameRate;
            if (_touchCount > 0 || ScrollAccelerations.Count > 0)
            {
                frameRate = ActiveFps;
            }
            else if (FpsActions.Count > 0)
            {
                frameRate = 0;
                foreach (var action in FpsActions)
                {
                    frameRate = Mathf.Max(frameRate, (int) action.Key);
                }
            }
            else
            {
                frameRate = DefaultFps;
            }
            Application.targetFrameRate = frameRate;
        }
    }
}
