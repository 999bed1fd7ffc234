using System;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Bundles;
using Assets.ViewModel.Base.Common.Config;
using Assets.ViewModel.Base.Common.Navigation;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in's frame loop and scenes, the model and the view model are process-wide, so
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Assembly_CSharp.Tests.ViewModelCore
{
    /// <summary>
    /// The loading scene as the engine brings it up, with a UI root and the prefabs the view model
    /// loads, and the view model switched into it; the app view is a stand-in that reports each
    /// scene loaded at once.
    /// </summary>
    internal static class ViewModelScene
    {
        public static readonly TestAppView View = new TestAppView();

        public static void Load()
        {
            View.Defer = false;
            SignedInSession.ResetAsNewProcess();
            SceneManager.LoadScene("LoadingScene");
            EngineLoop.Step();
            new GameObject("UI Root").AddComponent<UIRoot>();
            EngineLoop.AddResource("Prefabs/Controls/UICamera", new GameObject("UICamera"));
            AppViewModel.Init(View, new AppConfig());
            AppViewModel.SwitchToScene(SceneId.Loading);
        }

        public static void AddForm(FormType type)
        {
            var form = new GameObject(type.ToString()).AddComponent<TestForm>();
            form.FormType = type;
            EngineLoop.AddResource("Prefabs/Forms/" + type, form.gameObject);
        }

        /// <summary>
        /// A popup manager keeps each type's prefab for good, so a test registers popup types that
        /// no other test uses.
        /// </summary>
        public static void AddPopup(PopupType type, bool modal)
        {
            var popup = new GameObject(type.ToString()).AddComponent<TestPopup>();
            popup.PopupType = type;
            popup.Modal = modal;
            EngineLoop.AddResource("Prefabs/Popups/" + type, popup.gameObject);
        }

        /// <summary>
        /// What the app view runs each frame before the refreshes: the main thread's queue, where
        /// the navigation calls wait for the next frame.
        /// </summary>
        public static void Frame()
        {
            AppModel.MainThread.TryDispatchEventQueuesOnMainThread();
        }
    }

    internal class TestAppView : IAppView
    {
        /// <summary>
        /// While set, a switch completes only when the test says so.
        /// </summary>
        public bool Defer;
        private Action _pending;

        public bool IsHdModeSupported { get { return false; } }
        public bool IsHdModeSwitchable { get { return false; } }
        public bool IsHdModeEnabled { get { return false; } }
        public IBundleManager Bundles { get { return null; } }

        public void SwitchToScene(SceneId sceneId, Action onLoaded)
        {
            _pending = onLoaded;
            if (!Defer)
            {
                CompleteSwitch();
            }
        }

        public void CompleteSwitch()
        {
            var onLoaded = _pending;
            _pending = null;
            onLoaded();
        }
    }

    internal class TestForm : MonoBehaviour, IForm
    {
        public FormType FormType;
        public object State;

        public FormType Type { get { return FormType; } }
        public FormVisualCondition VisualCondition { get; set; }
        public bool IsLocked { get; set; }
        public object CurrentContextState { get { return State; } }

        public void Open(FormOpenMethod method, object state)
        {
            State = state;
        }

        public void Close(FormOpenMethod method)
        {
        }
    }

    internal class TestPopup : MonoBehaviour, IPopup
    {
        public PopupType PopupType;
        public bool Modal;
        public object State;
        private Action<PopupType, bool> _closeCallback;

        public PopupType Type { get { return PopupType; } }
        public bool IsModal { get { return Modal; } }
        public bool IsOpened { get; private set; }

        public void Open(object state, Action<PopupType, bool> closeCallback)
        {
            State = state;
            _closeCallback = closeCallback;
            IsOpened = true;
        }

        public void Close()
        {
            IsOpened = false;
        }

        public void TryCancel()
        {
            _closeCallback(PopupType, true);
        }
    }
}
