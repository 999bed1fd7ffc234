using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Assembly_CSharp.Tests.ModelCore;
using Assets.Dependencies.Build;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Threads;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common;
using Assets.Views.Base;
using Servers;
using Start;
using UnityEngine;
using Xunit.Sdk;

namespace Assembly_CSharp.Tests.Session
{
    /// <summary>
    /// The program signed in, in this process: on first use the stand-in servers start on free
    /// ports, the build's auth server setting points at them, and the start example's first
    /// scene brings up AppView on the shared main thread (TestMainThread), whose frames are
    /// stepped until the sector scene is up with the user's model started. A test that tore it
    /// down (a reset of the engine, another view or game server) gets it started again, as a new
    /// run of the program. Tests that use it join the "Shared model state" collection.
    /// </summary>
    internal static class SignedInSession
    {
        private const int StartTimeoutMs = 30000;
        private const int RestartTimeoutMs = 10000;
        private const int WaitTimeoutMs = 10000;

        private static readonly FieldInfo MainThreadField = typeof(MainThreadManager).GetField("_mainThread", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo PopupsField = typeof(PopupManager).GetField("_popups", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo PopupPrefabsField = typeof(PopupManager).GetField("_prefabs", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo ReachedScenesField = typeof(AppViewModel).GetField("ReachedScenes", BindingFlags.Static | BindingFlags.NonPublic);

        private static AppView _appView;
        private static bool _sectorReached;
        private static bool _afresh;
        private static string _signInParts;
        private static Exception _failedStart;

        public static readonly StandInServers Servers = new StandInServers();

        /// <summary>
        /// The signed-in user's account, as the servers keep it.
        /// </summary>
        public static Account Account
        {
            get
            {
                EnsureStarted();
                return Servers.Accounts.BySocialId("pm" + AppModel.UserId);
            }
        }

        /// <summary>
        /// Runs the action on the main thread, between frames.
        /// </summary>
        public static void Run(Action action)
        {
            EnsureStarted();
            TestMainThread.Run(action);
        }

        public static T Run<T>(Func<T> func)
        {
            var result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// Reads the signed-in user's model on the main thread.
        /// </summary>
        public static T ReadUser<T>(Func<UserReadContext, T> read)
        {
            return Run(() =>
            {
                using (var user = AppModel.ReadUser())
                {
                    return read(user);
                }
            });
        }

        /// <summary>
        /// Changes the signed-in user's model on the main thread, as an edit of the program does.
        /// </summary>
        public static void EditUser(Action<UserEditContext> edit)
        {
            Run(() =>
            {
                using (var user = AppModel.EditUser())
                {
                    edit(user);
                }
            });
        }

        /// <summary>
        /// Changes the static data and caches it again, as a new static data would be. The user
        /// thread, whose normalization reads it, waits for the user meanwhile: the program sets a
        /// new static data only before its model starts.
        /// </summary>
        public static void EditStatic(Action<StaticData> change)
        {
            Run(() =>
            {
                using (AppModel.ReadUser())
                {
                    change(StaticData.Current);
                    StaticData.Current = StaticData.Current;
                }
            });
        }

        /// <summary>
        /// Steps frames until the condition (read on the main thread before each frame) holds;
        /// past the timeout the test fails with the log of the wait.
        /// </summary>
        public static void StepUntil(Func<bool> condition, string what, int timeoutMs = WaitTimeoutMs)
        {
            EnsureStarted();
            StepUntilHolds(condition, what, timeoutMs, ConsoleLog.Instance.Count);
        }

        public static void StepFrames(int frames)
        {
            Run(() =>
            {
                for (var i = 0; i < frames; i++)
                {
                    EngineLoop.Step();
                }
            });
        }

        /// <summary>
        /// Makes the command on the main thread (its callbacks come back there), executes it and
        /// steps frames until it ends; true when it ended with OnOk, false with OnError.
        /// </summary>
        public static bool Execute<TCmd>(Func<TCmd> create) where TCmd : ICmd
        {
            bool? ok = null;
            var finished = false;
            Action<object> onOk = c => ok = true;
            Action<object> onFinished = c => finished = true;
            Run(() =>
            {
                dynamic command = create();
                command.IfOk(onOk);
                command.IfFinished(onFinished);
                command.Execute();
            });
            StepUntil(() => finished, "the command to end");
            return ok == true;
        }

        /// <summary>
        /// The last call of the method that the game or the auth server read, or null.
        /// </summary>
        public static Call LastCall(string method)
        {
            return Servers.Game.Calls.Concat(Servers.Auth.Calls).LastOrDefault(c => c.Method == method);
        }

        /// <summary>
        /// The game server's answer to the method's next call: the JSON value its command reads.
        /// </summary>
        public static void SetNextAnswer(string method, string json)
        {
            Servers.Game.SetNextAnswer(method, json);
        }

        /// <summary>
        /// The game server's next call of the method fails with the fault.
        /// </summary>
        public static void SetNextFault(string method, ErrorCode code, string message)
        {
            Servers.Game.SetNextAnswer(method, Faults.Text(code, message));
        }

        /// <summary>
        /// Runs the program anew, as a new run, signed in to a user that the game server makes again
        /// from its new user's data: what earlier tests changed in the user, the model and the
        /// static data is gone. The sign-in's answer takes the parts given (JSON of its shape).
        /// </summary>
        public static void StartAfresh(string signInParts = null)
        {
            TestMainThread.Run(() =>
            {
                var account = AppModel.IsActive ? Servers.Accounts.BySocialId("pm" + AppModel.UserId) : null;
                if (account != null)
                {
                    account.User = null;
                }
            });
            _afresh = true;
            _signInParts = signInParts;
            try
            {
                EnsureStarted();
            }
            finally
            {
                _signInParts = null;
            }
        }

        /// <summary>
        /// Puts the engine and the view model back as a new process has them: EngineLoop.Reset
        /// destroys every object and asset, and the popup managers forget the popups and prefabs
        /// they kept of them, and the view model the scenes it reached.
        /// </summary>
        public static void ResetAsNewProcess()
        {
            EngineLoop.Reset();
            foreach (var manager in AppViewModel.PopupManagers)
            {
                ((IDictionary)PopupsField.GetValue(manager)).Clear();
                ((IDictionary)PopupPrefabsField.GetValue(manager)).Clear();
            }
            ((ICollection<SceneId>)ReachedScenesField.GetValue(null)).Clear();
        }

        private static bool IsUp
        {
            get
            {
                if (!_appView || !_sectorReached || !AppModel.IsActive)
                {
                    return false;
                }
                var server = AppModel.Settings.GameServer;
                var account = Servers.Accounts.BySocialId(server.Credentials.UserSocialId);
                return server.Segments != null && server.Segments.CurrentUrl.Contains(Servers.Game.Address) && account != null && account.GameAuthKey == server.Credentials.AuthKey;
            }
        }

        private static void EnsureStarted()
        {
            var up = false;
            TestMainThread.Run(() => up = IsUp);
            if (up && !_afresh)
            {
                return;
            }
            _afresh = false;
            // A start that failed fails the later tests at once.
            if (_failedStart != null)
            {
                throw new XunitException("The program did not start signed in: " + _failedStart.Message);
            }

            // A restart that a late answer to the program before it upsets gets one more start.
            var mark = ConsoleLog.Instance.Count;
            for (var attempt = 1; ; attempt++)
            {
                var dispatchLeftovers = up && attempt == 1;
                TestMainThread.Run(() =>
                {
                    // What the program that was up left for its next frame, and the answers set
                    // for calls that it did not make, do not reach the new run.
                    if (dispatchLeftovers)
                    {
                        AppModel.MainThread.TryDispatchEventQueuesOnMainThread();
                    }
                    Servers.Game.ForgetNextAnswers();
                    Servers.Auth.ForgetNextAnswers();
                    if (_signInParts != null)
                    {
                        Servers.Game.SetNextAnswer("SignIn2", _signInParts);
                    }
                    // The contexts that its scenes enabled and no view disables (the sector's and
                    // the global map's) end with the program before, as with its process.
                    if (_appView && AppViewModel.SceneManager != null)
                    {
                        AppViewModel.SceneManager.Sector.Disable();
                        AppViewModel.SceneManager.GlobalMap.Disable();
                    }
                    // The program that was up quits, then starts anew. AppView's Awake sets the
                    // main thread, which the model lets be set once a process: this thread plays a
                    // new process's main thread to it.
                    EngineLoop.Quit();
                    ResetAsNewProcess();
                    MainThreadField.SetValue(AppModel.MainThread, null);
                    // Nor has it a localizer yet: AppView sets its own, with the settings' culture.
                    Localizer.Init(null);
                    BuildSettings.AuthServers.Url = Servers.Auth.Url;
                    _sectorReached = false;
                    AppViewModel.OnSceneSwitched -= OnSceneSwitched;
                    AppViewModel.OnSceneSwitched += OnSceneSwitched;
                    _appView = FirstScene.Load();
                });
                var retry = up && attempt == 1;
                try
                {
                    StepUntilHolds(() => IsUp, "the sector scene signed in", retry ? RestartTimeoutMs : StartTimeoutMs, mark);
                    return;
                }
                catch (XunitException e)
                {
                    if (!retry)
                    {
                        _failedStart = e;
                        throw;
                    }
                }
            }
        }

        private static void OnSceneSwitched(SceneId scene)
        {
            _sectorReached = scene == SceneId.Sector;
        }

        private static void StepUntilHolds(Func<bool> condition, string what, int timeoutMs, long mark)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                var holds = false;
                TestMainThread.Run(() =>
                {
                    holds = condition();
                    if (!holds)
                    {
                        EngineLoop.Step();
                    }
                });
                if (holds)
                {
                    return;
                }
                if (clock.ElapsedMilliseconds > timeoutMs)
                {
                    throw new XunitException("Timed out waiting for " + what + ". Log:" + Environment.NewLine + ConsoleLog.Instance.Since(mark));
                }
                Thread.Sleep(1);
            }
        }
    }
}
