/*
 * Keeps an ordered queue of callbacks that take a user read context, with no duplicates, and runs
 * them on the main thread when Refresh or TryRefresh is called. A list keeps the run order and a
 * set mirrors it for fast membership checks; the two must agree, and a mismatch is logged as an
 * error. While a pass is running, removals null out list slots instead of shifting them, so the
 * loop's indices stay valid. Callbacks enqueued during a pass are appended and run in a later pass
 * of the same call. Refresh gets the user through ReadUser and TryRefresh through TryReadUser.
 */
using System;
using System.Collections.Generic;

using Assets.Model.Base;
using static Assets.Model.Base.AppModel;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Common.Contextes
{
    public class RefreshableContextQueue
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(RefreshableContextQueue));

        private bool _processing;
        private readonly List<Action<UserReadContext>> _refreshes = new List<Action<UserReadContext>>();
        private readonly HashSet<Action<UserReadContext>> _setRefreshes = new HashSet<Action<UserReadContext>>();

        public void Enqueue(Action<UserReadContext> refresh)
        {
            MainThread.CheckCurrent();

            if (refresh == null)
            {
                throw new ArgumentNullException("refresh");
            }

            // A failed Add means the callback is already queued; its old slot is vacated and the
            // callback is appended again, so it now runs last while its set entry stays.
            if (!_setRefreshes.Add(refresh))
            {
                var index = _refreshes.IndexOf(refresh);
                if (index < 0)
                {
                    Log.ErrorFormat("{0}: refresh has not been found in list but exists in set (must never happens)", refresh.Target?.GetType().Name);
                }
                else
                {
                    SafeRefreshRemoveByIndex(index);
                    Log.WarnFormat("{0}: double adding, refresh has been moved to the end of the queue (must never happens)", refresh.Target?.GetType().Name);
                }
            }
            _refreshes.Add(refresh);
        }

        public void Dequeue(Action<UserReadContext> refresh)
        {
            MainThread.CheckCurrent();

            if (refresh == null)
            {
                throw new ArgumentNullException("refresh");
            }

            if (_setRefreshes.Remove(refresh))
            {
                var index = _refreshes.IndexOf(refresh);
                if (index < 0)
                {
                    Log.ErrorFormat("{0}: refresh has not been found in list on removing (must never happens)", refresh.Target?.GetType().Name);
                }
                else
                {
                    SafeRefreshRemoveByIndex(index);
                }
            }
        }

        private void SafeRefreshRemoveByIndex(int i)
        {
            // Nulling the slot first makes a running ProcessRefreshes skip it; RemoveAt only
            // happens outside processing, because shifting the list mid-pass would make the loop
            // skip or repeat entries.
            _refreshes[i] = null;
            if (!_processing)
            {
                _refreshes.RemoveAt(i);
            }
        }

        public void Refresh()
        {
            Refresh(false);
        }

        public bool TryRefresh()
        {
            return Refresh(true);
        }

        /// <summary>
        /// Returns false only when no user context could be obtained, and the queue is then kept
        /// for a later call; exceptions are logged and still count as true. The processing flag is
        /// cleared on every path.
        /// </summary>
        private bool Refresh(bool tryLockUserContext)
        {
            try
            {
                MainThread.CheckCurrent();

                if (_refreshes.Count == 0)
                {
                    return true;
                }

                // A nested call, for example from inside a callback, does nothing; anything it
                // would run is still in the list and is picked up by the pass already in progress.
                if (_processing)
                {
                    Log.Warn("Refresh is called but queue is already under processing");
                    return true;
                }

                _processing = true;

                using (var user = TryGetUser(tryLockUserContext))
                {
                    if (user == null)
                    {
                        _processing = false;
                        return false;
                    }

                    ProcessRefreshes(user);
                }
            }
            catch (Exception ex)
            {
                Log.Error(@"REFRESH ERROR: " + ex.Message, ex);
            }

            _processing = false;
            return true;
        }

        private UserReadContext TryGetUser(bool tryLockUserContext)
        {
            if (!AppModel.IsActive)
            {
                return null;
            }

            if (!tryLockUserContext)
            {
                return AppModel.ReadUser();
            }

            return AppModel.TryReadUser();
        }

        /// <summary>
        /// Runs passes until one adds nothing new. Example: list [A,B], and A enqueues C. With
        /// count=2, A and B run, leaving [null,null,C]; 2 != 3, so RemoveRange(0,2) leaves [C]; the
        /// next pass runs C, 1 == 1, the list is cleared and the loop ends. Each set entry is
        /// removed before its callback runs, so a callback can enqueue itself for the next pass.
        /// </summary>
        private void ProcessRefreshes(UserReadContext user)
        {
            while (true)
            {
                var count = _refreshes.Count;

                for (var i = 0; i != count; ++i)
                {
                    var refresh = _refreshes[i];
                    if (refresh == null)
                        continue;

                    _setRefreshes.Remove(refresh);
                    _refreshes[i] = null;
                    try
                    {
                        refresh(user);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(@"Refresh error: " + ex.Message, ex);
                    }
                }

                if (count == _refreshes.Count)
                {
                    _refreshes.Clear();
                    break;
                }

                _refreshes.RemoveRange(0, count);
            }
        }
        /// <summary>
        /// Empties both the list and the set together so they stay in agreement.
        /// </summary>
        public void ClearRefreshQueue() {
            _refreshes.Clear();
            _setRefreshes.Clear();
        }
    }
}
