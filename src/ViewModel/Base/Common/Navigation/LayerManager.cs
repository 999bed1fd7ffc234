/*
 * Builds one root GameObject per LayerId under the scene's UIRoot and shows or hides those roots.
 * Every public accessor first runs InitIfNeeded, which finds the UIRoot, creates or reuses each
 * layer root with a UIPanel and a UICamera whose depths follow the enum order, and caches them in
 * _layerRoots. Scene unloading clears that cache, so the next access rebuilds against the new
 * scene. Visibility goes through an ILayerStateHandler on the root when one exists, else through
 * SetActive, and each real change raises LayerEnableChanged.
 */
using System;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Views.Base;
using Assets.Views.Base.Sound;
using Assets.Views.Common.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

#region

#endregion

namespace Assets.ViewModel.Base.Common.Navigation
{
    public class LayerManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string PathCamera = "Prefabs/Controls/UICamera";

        /// <summary>
        /// Raised with the layer and its new state when a layer is toggled, and also when
        /// CreateLayerRoots has to create a missing root.
        /// </summary>
        public event Action<LayerId, bool> LayerEnableChanged;

        private struct LayerState
        {
            public UnityEngine.GameObject Layer;
            public ILayerStateHandler Handler;
        }

        /// <summary>
        /// Indexed by the LayerId value as int; null until InitIfNeeded builds it and again after a
        /// scene unload.
        /// </summary>
        private LayerState[] _layerRoots;
        private UnityEngine.GameObject _soundLayer;

        /// <summary>
        /// Returns null when no Unity layer has this name. The camera's culling and event masks
        /// cover only that layer, so it draws and receives input only for objects on it.
        /// </summary>
        private static UICamera TryCreateLayerCamera(UnityEngine.GameObject root, string name, UnityEngine.GameObject camPrefab)
        {
            int layer = LayerMask.NameToLayer(name);
            int mask = LayerMask.GetMask(name);

            if (layer == -1)
            {
                return null;
            }

            var instance = (GameObject)Object.Instantiate(camPrefab);
            if (!instance)
            {
                return null;
            }

            instance.name = string.Format("{0}Camera", name);
            var view = instance.GetComponent<UICamera>();
            view.cachedCamera.cullingMask = mask;
            view.eventReceiverMask = mask;

            instance.layer = layer;
            instance.transform.parent = root.transform;

            view.transform.localScale = Vector3.one;

            return view;
        }

        public LayerManager()
        {
            AppViewModel.OnSceneUnloading += OnSceneUnloading;
        }

        public UIRoot MainRoot { get; private set; }

        public bool IsLayerRootsInitialized { get { return _layerRoots != null; } }

        public void Show(LayerId layerId)
        {
            InitIfNeeded();
            ApplyStateToLayer(layerId, _layerRoots[(int)layerId], true);
        }

        public void Hide(LayerId layerId)
        {
            InitIfNeeded();
            ApplyStateToLayer(layerId, _layerRoots[(int)layerId], false);
        }

        /// <summary>
        /// Iterates from 0 up to, but not including, the given layer, so LayerId order decides
        /// which layers lie below. Example: for a layer with value 3, layers 0, 1 and 2 are shown.
        /// </summary>
        public void ShowLower(LayerId layerId)
        {
            InitIfNeeded();
            for (var i = 0; i < (int)layerId; i++)
            {
                ApplyStateToLayer((LayerId)i, _layerRoots[i], true);
            }
        }

        public void HideLower(LayerId layerId)
        {
            InitIfNeeded();
            for (var i = 0; i < (int)layerId; i++)
            {
                ApplyStateToLayer((LayerId)i, _layerRoots[i], false);
            }
        }

        public UnityEngine.GameObject GetLayerRoot(LayerId layerId)
        {
            InitIfNeeded();

            var state = _layerRoots[(int)layerId];
            return state.Layer;
        }

        public T GetChildComponent<T>(LayerId layerId) where T : UnityEngine.Component
        {
            GameObject layer = GetLayerRoot(layerId);
            return GetChildComponent<T>(layer);
        }

        public Component GetChildComponent(LayerId layerId, Type type)
        {
            GameObject layer = GetLayerRoot(layerId);
            return GetChildComponent(layer, type);
        }

        /// <summary>
        /// Searches direct children only, not the object itself or deeper descendants, and returns
        /// the first match.
        /// </summary>
        private T GetChildComponent<T>(GameObject gameObject) where T : UnityEngine.Component
        {
            if (!gameObject)
            {
                return null;
            }
            return GetChildComponent(gameObject, typeof(T)) as T;
        }

        private Component GetChildComponent(GameObject gameObject, Type type)
        {
            foreach (Transform child in gameObject.transform)
            {
                Component component = child.GetComponent(type);
                if (component != null)
                {
                    return component;
                }
            }
            return null;
        }

        public UnityEngine.Camera GetLayerCamera(LayerId layerId)
        {
            return GetChildComponent<UnityEngine.Camera>(layerId);
        }

        /// <summary>
        /// Instantiates the prefab under the layer root. A root UIWidget is anchored to the layer
        /// root with zero offsets and refreshed on enable. Otherwise a root UIPanel gets the
        /// layer's global depth, and an object with neither is returned unchanged.
        /// </summary>
        public UnityEngine.GameObject AddObject(LayerId layerId, UnityEngine.GameObject prefab)
        {
            InitIfNeeded();

            var state = _layerRoots[(int)layerId];
            UnityEngine.GameObject instance = state.Layer.AddChildWithInit(
                prefab,
                null,
                true);
            if (instance == null)
            {
                return null;
            }

            var widget = instance.GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.SetAnchor(state.Layer, 0, 0, 0, 0);
                widget.updateAnchors = UIRect.AnchorUpdate.OnEnable;
            }
            else
            {
                UIPanel panel = instance.GetComponent<UIPanel>();
                if (panel == null)
                {
                    return instance;
                }
                panel.HasGlobalDedth = true;
                panel.GlobalDepth = ToDepth(layerId);
            }

            return instance;
        }

        /// <summary>
        /// Looks up the LayerSound object by name and caches it once found; GameObject.Find sees
        /// only active objects, so null comes back until that object exists and is active.
        /// </summary>
        public SoundManager GetSoundManager()
        {
            if (_soundLayer == null)
            {
                _soundLayer = GameObject.Find("LayerSound");
            }
            return _soundLayer == null ? null : _soundLayer.transform.FindChild("SoundManager").GetComponent<SoundManager>();
        }

        /// <summary>
        /// Drops the cached roots; the next accessor rebuilds them from the new scene.
        /// </summary>
        private void OnSceneUnloading(SceneId currentSceneId, SceneId targetSceneId)
        {
            Reset();
        }

        /// <summary>
        /// NGUI's localCorners run bottom-left, top-left, top-right, bottom-right. Example: corners
        /// (-480,-320), (-480,320) and (480,320) give width 960 and height 640. A zero vector is
        /// returned when the root or its UIPanel is missing.
        /// </summary>
        public Vector2 GetRootSize(LayerId id)
        {
            InitIfNeeded();
            GameObject formsLayer = AppViewModel.Layers.GetLayerRoot(id);
            if (formsLayer == null)
            {
                Debug.LogError("Forms LayerRoot not found");
                return new Vector2();
            }

            var formsRoot = formsLayer.GetComponent<UIPanel>();
            if (formsRoot == null)
            {
                Debug.LogError("Root is not UIPanel!");
                return new Vector2();
            }
            Vector3[] corners = formsRoot.localCorners;
            float rootWidth = corners[2].x - corners[1].x;
            float rootHeight = corners[1].y - corners[0].y;
            return new Vector2(rootWidth, rootHeight);
        }

        /// <summary>
        /// Spaces the layers 100 apart in enum order: value 0 gives 100 and value 2 gives 300.
        /// </summary>
        private static int ToDepth(LayerId layerId)
        {
            return ((int)layerId + 1) * 100;
        }

        /// <summary>
        /// If no UIRoot is found it returns with the cache still null, so the next call tries
        /// again. After the roots are built, the form background is hidden so it starts disabled.
        /// </summary>
        private void InitIfNeeded()
        {
            if (_layerRoots != null)
            {
                return;
            }
            if (!FindUiRoot())
            {
                return;
            }
            CreateLayerRoots();
            AppViewModel.Forms.HideBackground();
        }

        /// <summary>
        /// In LoadingScene the UIRoot is searched among all loaded objects. Elsewhere only the root
        /// objects of the scene named UIScene are scanned, and the first one with a UIRoot wins.
        /// </summary>
        private bool FindUiRoot()
        {
            if (SceneManager.GetActiveScene().name == "LoadingScene")
            {
                MainRoot = Object.FindObjectOfType<UIRoot>();
            }
            else
            {
                GameObject[] rootGameObjects = SceneManager.GetSceneByName("UIScene").GetRootGameObjects();
                for (int i = 0; i < rootGameObjects.Length; i++)
                {
                    MainRoot = rootGameObjects[i].GetComponent<UIRoot>();
                    if (MainRoot)
                    {
                        break;
                    }
                }
            }
            if (MainRoot != null && MainRoot.gameObject != null)
            {
                return true;
            }
            Log.Error("Cannot init NavigationManager's layers roots: UIRoot nor found on scene.");
            return false;
        }

        private void CreateLayerRoots()
        {
            var camPrefab = Resources.Load(PathCamera) as GameObject;
            if (!camPrefab)
            {
                Log.ErrorFormat("Cannot load UICamera prefab from resources by path {0}", PathCamera);
                return;
            }

            int count = Enum.GetValues(typeof(LayerId)).Length;
            _layerRoots = new LayerState[count];
            for (int i = 0; i < count; i++)
            {
                var id = (LayerId)i;
                var name = string.Format("Layer{0}", id);
                // A root is looked up as an active object by name, then as a direct child of the
                // UIRoot, a lookup that also finds inactive objects, and is created only when both
                // fail.
                GameObject root = GameObject.Find(name);
                if (root == null)
                {
                    Transform inactiveRoot = MainRoot.transform.Find(name);
                    root = inactiveRoot != null ? inactiveRoot.gameObject : null;
                }
                if (root == null)
                {
                    root = NGUITools.AddChild(MainRoot.gameObject);
                    root.name = name;
                    RaiseChanged(id, root != null);
                }

                // The root goes on the Unity layer named after the id when that layer exists,
                // matching the mask of the layer camera.
                int layer = LayerMask.NameToLayer(id.ToString());
                if (layer != -1)
                {
                    root.SetLayer(layer);
                }

                int depth = ToDepth(id);
                // Panel and camera get the same depth, so both draw order and camera order follow
                // the enum.
                UIPanel panel = root.GetComponent<UIPanel>() ?? root.AddComponent<UIPanel>();
                panel.HasGlobalDedth = true;
                panel.GlobalDepth = depth;

                UICamera camera = GetChildComponent<UICamera>(root);
                if (!camera)
                {
                    camera = TryCreateLayerCamera(root, id.ToString(), camPrefab);
                }
                if (camera)
                {
                    camera.cachedCamera.depth = depth;
                }

                // The handler is optional; ApplyStateToLayer falls back to SetActive when it is
                // null.
                _layerRoots[i] = new LayerState
                {
                    Layer = root,
                    Handler = root.GetComponent(typeof(ILayerStateHandler)) as ILayerStateHandler
                };
            }
        }

        private void Reset()
        {
            _layerRoots = null;
        }

        /// <summary>
        /// Reads the current state from the handler or from activeSelf, and returns without raising
        /// the event when nothing would change.
        /// </summary>
        private void ApplyStateToLayer(LayerId id, LayerState layer, bool state)
        {
            bool curState = layer.Handler != null ? layer.Handler.Active : layer.Layer.activeSelf;
            if (state == curState)
            {
                return;
            }

            if (layer.Handler != null)
            {
                layer.Handler.ApplyLayerState(state);
            }
            else
            {
                layer.Layer.SetActive(state);
            }

            RaiseChanged(id, state);
        }

        private void RaiseChanged(LayerId id, bool state)
        {
            if (LayerEnableChanged != null)
            {
                LayerEnableChanged(id, state);
            }
        }
    }
}
