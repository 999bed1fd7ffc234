/*
 * Manages the popups of one UI layer. It loads each popup prefab from Resources once and
 * instantiates at most one instance per popup type. Each instance is wrapped in a UIPanel whose
 * depth grows with the number of live popups. Open, Close and TryCancel defer to the next frame;
 * their Sync counterparts do the actual work. While a modal popup is open, or from scene unload
 * until the scene switches, later opens are queued and replayed in order. When DisableCache is
 * set, closed instances are destroyed on every close, but loaded prefabs stay cached.
 */
using Assets.Model.Base.Common.Events;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common.Misc;
using Assets.Views.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Views.Base.Wizard2;

namespace Assets.ViewModel.Base.Common
{
	public class PopupManager
	{
		/// <summary>
		/// Pairs a popup component with the wrapper object that Create returns. Destroying Instance
		/// therefore removes the whole popup hierarchy.
		/// </summary>
		public class PopupState
		{
			public IPopup Popup;
			public GameObject Instance;
		}

		private enum PopupCloseMode
		{
			All, Opened, Closed
		}

        private const string PrefabPath = "Prefabs/Popups/";

        /// <summary>
        /// When true, every CloseSync destroys all closed popup instances, so reopening a popup
        /// instantiates it again.
        /// </summary>
        public static bool DisableCache = true;

        /// <summary>
        /// Keyed by (int)PopupType. A second open of the same type reuses the stored instance
        /// instead of creating another.
        /// </summary>
        private readonly Dictionary<int, PopupState> _popups = new Dictionary<int, PopupState>();
        public int PopupsCount { get { return _popups.Count; } }

        private readonly Dictionary<int, GameObject> _prefabs = new Dictionary<int, GameObject>();
        
        public event Action<IPopupState> PopupChanged;
        
        /// <summary>
        /// Holds the last type passed to OpenSync, even a queued one. Any close clears it,
        /// whichever type was closed.
        /// </summary>
        public PopupType? OpenedPopupType { get; private set; }

        /// <summary>
        /// Queued entries keep the type as an int plus the open state, in request order.
        /// </summary>
        private bool _modalMode;
        private readonly List<KeyValuePair<int, object>> _modalQueue = new List<KeyValuePair<int, object>>();

        private readonly LayerId _targetLayer;

        /// <summary>
        /// Subscribes to app-wide scene and memory events. These clear popups on unload, replay the
        /// queue on switch and free closed popups on low memory.
        /// </summary>
        public PopupManager(LayerId targetLayer)
        {
            _targetLayer = targetLayer;
            OpenedPopupType = null;
            AppViewModel.OnSceneUnloading += OnSceneUnloading;
            AppViewModel.OnMemoryWarning += OnMemoryWarning;
            AppViewModel.OnSceneSwitched += OnSceneSwitched;
        }

        /// <summary>
        /// The wizard check runs again in OpenSync when the deferred call executes.
        /// </summary>
        public void Open(PopupType type, object state = null)
        {
            if (WizardManager.IsInitialized && !SingletonBehavior<WizardManager>.Instance.IsPopupAllowed(type))
            {
                return;
            }

            AppViewModel.CallOnNextFrame(OpenSync, type, state, "Popups.Open");
        }

        public void Close(PopupType type)
        {
            AppViewModel.CallOnNextFrame(CloseSync, type, "Popups.Close");
        }

        public void TryCancel(PopupType type)
        {
            AppViewModel.CallOnNextFrame(TryCancelSync, type, "Popups.TryCancel");
        }

        public void OpenSync(PopupType type, object state = null)
        {
            if (WizardManager.IsInitialized && !SingletonBehavior<WizardManager>.Instance.IsPopupAllowed(type))
            {
                return;
            }

            // This is set before the modal check, so a popup that only gets queued is still
            // reported as the opened type.
            OpenedPopupType = type;

            if (_modalMode)
            {
                _modalQueue.Add(new KeyValuePair<int, object>((int)type, state));
                return;
            }

            PopupState pState;
            // Instances are created lazily on first open and then reused while they stay in
            // _popups.
            if (!_popups.TryGetValue((int)type, out pState))
            {
                pState = Create(type);
                _popups[(int)type] = pState;
            }

            // After a modal popup opens, every later OpenSync is queued until a modal popup
            // closes.
            if (pState.Popup.IsModal)
                _modalMode = true;

            // CloseCallback lets the popup close itself, either immediately or on the next frame.
            pState.Popup.Open(state, CloseCallback);

            if (PopupChanged != null)
                PopupChanged(pState.Popup);

            StaticEvent.DispatchEnqueue<PopupsCountData>(new PopupsCountData());
        }

        public void CloseSync(PopupType type)
        {
            // The queue is replayed only when the popup being closed is modal.
            var needToPurgeModalQueue = false;

            PopupState pState;
            if (_popups.TryGetValue((int) type, out pState))
            {
                // Closing a type that was never created still clears OpenedPopupType and
                // dispatches the count event.
                pState.Popup.Close();
                if (pState.Popup.IsModal)
                    needToPurgeModalQueue = true;
            }

            // The queue is replayed before closed popups are destroyed. The modal popup just
            // closed is then removed in the same call when DisableCache is on.
            if (_modalMode && needToPurgeModalQueue)
                PurgeModalQueue();

            if (DisableCache)
                DestroyClosedPopups();

            // pState is null for an unknown type, so no change event fires.
            if (pState != null && PopupChanged != null)
                PopupChanged(pState.Popup);

            OpenedPopupType = null;
            StaticEvent.DispatchEnqueue<PopupsCountData>(new PopupsCountData());
        }

        public void TryCancelSync(PopupType type)
        {
            PopupState pState;
            if (_popups.TryGetValue((int)type, out pState))
            {
                pState.Popup.TryCancel();
            }
        }
        private void CloseCallback(PopupType type, bool sync)
        {
            if (sync)
                CloseSync(type);
            else
                Close(type);
        }

        /// <summary>
        /// A copy is iterated because OpenSync can append to _modalQueue again. For a queue [modal
        /// A, B], A opens and sets modal mode, then B is queued again behind it.
        /// </summary>
        private void PurgeModalQueue()
        {
            _modalMode = false;
            var queueCopy = new List<KeyValuePair<int, object>>(_modalQueue);
            _modalQueue.Clear();
            foreach (var kv in queueCopy)
            {
                OpenSync((PopupType) kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the layer cannot instantiate the prefab or the
        /// result has no IPopup component.
        /// </summary>
        private PopupState Create(PopupType type)
        {
            var prefab = LoadPrefab(type);

            var go = AppViewModel.Layers.AddObject(_targetLayer, prefab);
            if (go == null)
                throw new InvalidOperationException("Cannot instantiate Popup " + type);
            
            // From here on the wrapper stands for the popup and is what gets stored and destroyed.
            go = WrapByPanel(go);

            var popup = (IPopup) go.GetComponentInChildren(typeof(IPopup));
            if (popup == null)
                throw new InvalidOperationException("Cannot find IPopup component for " + type);

            var ps = new PopupState { Instance = go, Popup = popup };
            return ps;
        }

        private GameObject LoadPrefab(PopupType type)
        {
            GameObject prefab;
            if (_prefabs.TryGetValue((int)type, out prefab))
                return prefab;

            var path = BuildPrefabPath(type);

            prefab = (GameObject)Resources.Load(path, typeof(GameObject));
            if (prefab == null)
                throw new InvalidOperationException(string.Format("Cannot load {0} prefab: {1}", type, path));

            _prefabs[(int) type] = prefab;

            return prefab;
        }

        private GameObject WrapByPanel(GameObject instance)
        {
            // The object handed to AddChildWithInit is destroyed right away. Only the returned
            // puffet is kept and used as the wrapper.
            var wrapperGo = new GameObject(instance.name + "Wrapper");
            var puffet = AppViewModel.Layers.GetLayerRoot(_targetLayer).AddChildWithInit(wrapperGo);
            UnityEngine.Object.Destroy(wrapperGo);

            var puppetPanel = puffet.AddComponent<UIPanel>();
            // Create runs before the new entry is added. With two stored popups, the wrapper gets
            // depth 300 and a child panel at depth 5 becomes 305, drawing it above panels with
            // lower offsets.
            puppetPanel.depth = (_popups.Count + 1) * 100;
            
            var childPanels = instance.GetComponentsInChildren<UIPanel>(true);
            foreach (var panel in childPanels)
            {
                panel.depth += (_popups.Count + 1) * 100;
            }

            instance.transform.SetParent(puffet.transform);
            return puffet;
        }
        private static string BuildPrefabPath(PopupType type)
        {
            // Underscores in the type name become folder separators, so a type named A_B loads
            // "Prefabs/Popups/A/B".
            return PrefabPath + type.ToString().Replace("_", "/");
        }

        public void CloseAllPopups()
        {
            ClosePopups(PopupCloseMode.All);
        }

        /// <summary>
        /// Closes and destroys instances chosen by mode. Their dictionary entries are removed
        /// afterwards by DestroyClosedPopups, which removes only popups reporting not opened.
        /// </summary>
        private void ClosePopups(PopupCloseMode mode)
        {
            foreach (var popupState in _popups.Values)
            {
                var needToClose = mode == PopupCloseMode.All || mode == PopupCloseMode.Opened && popupState.Popup.IsOpened ||
                                  mode == PopupCloseMode.Closed && !popupState.Popup.IsOpened;
                if (!needToClose)
                    continue;

                popupState.Popup.Close();
                DestroyPopup(popupState);
            }

            DestroyClosedPopups();

            // Modal mode is recomputed from the popups that remain. If none is an open modal,
            // queued opens are discarded.
            _modalMode = _popups.Values.Any(p => p.Popup.IsOpened && p.Popup.IsModal);
            if (!_modalMode)
                _modalQueue.Clear();
            OpenedPopupType = null;
        }

        /// <summary>
        /// The list is reused between calls. Removal is deferred to a second loop because _popups
        /// cannot change while it is being enumerated.
        /// </summary>
        private List<int> _typesCache;
        private void DestroyClosedPopups()
        {
            if (_typesCache == null)
                _typesCache = new List<int>();
            else
                _typesCache.Clear();

            foreach (var pState in _popups.Values)
            {
                if (pState.Popup.IsOpened)
                    continue;

                DestroyPopup(pState);
                _typesCache.Add((int)pState.Popup.Type);
            }

            foreach (var type in _typesCache)
            {
                _popups.Remove(type);
            }
            _typesCache.Clear();
        }

        private void DestroyPopup(PopupState pState)
        {
            // Unity's bool conversion is false for destroyed objects too, so an instance that is
            // already gone is skipped.
            UnityEngine.Object dummy = pState.Instance;
            if (!dummy)
                return;

            UnityEngine.Object.Destroy(dummy);
        }

        /// <summary>
        /// Modal mode is forced on after everything closes. Opens requested during the scene change
        /// then wait until OnSceneSwitched replays them.
        /// </summary>
        private void OnSceneUnloading(SceneId currentSceneId, SceneId targetSceneId)
        {
            ClosePopups(PopupCloseMode.All);

            _modalMode = true;
        }

        private void OnSceneSwitched(SceneId scene)
        {
            PurgeModalQueue();
        }

        /// <summary>
        /// Only popups that are not open are freed; visible ones stay.
        /// </summary>
        private void OnMemoryWarning()
        {
            ClosePopups(PopupCloseMode.Closed);
        }
    }
}
