/*
 * Keeps a back-stack of full-screen forms on the Forms layer, builds each form type from a
 * Resources prefab and caches the instances per type. Each public navigation call returns at once
 * when the animation controller does not accept clicks; otherwise it defers its Sync counterpart
 * to the next frame. The Sync methods change _openedForms and ask FormController to play open and
 * close transitions, whose callbacks raise OnFormStateChanged. While a scene is unloading, open
 * requests are queued by type and replayed after the scene switch. Closing the whole chain
 * destroys every cached instance and fires OnChainClosed with the type that was on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;
using UnityEngine;
using Object = UnityEngine.Object;

#region

#endregion

namespace Assets.ViewModel.Base.Common.Navigation
{
    public class FormManager
    {
        /// <summary>
        /// Raised with the form each time FormController reports an open or close transition for
        /// it.
        /// </summary>
        public event Action<IFormState> OnFormStateChanged;
        /// <summary>
        /// Raised only after the close transition of the whole chain completes, with the type of
        /// the form that was on top.
        /// </summary>
        public event Action<FormType> OnChainClosed;

        public const string SectorBackground = "background";
        public const string MapBackground = "background_map_normal";
        public const string TowersBackground = "background_towers";

        private const string PrefabPath = "Prefabs/Forms/";

        /// <summary>
        /// While true, memory warnings destroy nothing: ClearForms returns right after refreshing
        /// FormsChainOpened.
        /// </summary>
        public static bool DisableCache = true;

        /// <summary>
        /// Set from scene unloading until the next scene switch; during that window OpenSync queues
        /// requests instead of opening forms.
        /// </summary>
        private bool _formsAddingDisabled;
        /// <summary>
        /// Sprite name applied by the next ShowBackground; null keeps the sprite already on the
        /// background.
        /// </summary>
        private string _backgroundName;

        /// <summary>
        /// One cached form: its IForm component, the state to reopen it with, and the GameObject
        /// that carries it.
        /// </summary>
        public struct FormState
        {
            public IForm Form;
            /// <summary>
            /// For an entry below the top, the context state captured when another form covered it;
            /// OpenPreviousSync reopens the form with this value.
            /// </summary>
            public object State;
            public UnityEngine.GameObject Instance;
        }

        private readonly FormController _formController = new FormController();

        /// <summary>
        /// Back-stack whose last element is the visible form; entries below it have been closed and
        /// keep only their saved state.
        /// </summary>
        private readonly List<FormState> _openedForms = new List<FormState>();
        /// <summary>
        /// First instance of each form type, keyed by the FormType value cast to int.
        /// </summary>
        private readonly Dictionary<int, FormState> _forms = new Dictionary<int, FormState>();
        /// <summary>
        /// Second instances, created when a type is opened again while its first instance is still
        /// shown (not closed).
        /// </summary>
        private readonly Dictionary<int, FormState> _secondaryForms = new Dictionary<int, FormState>();
        private readonly Dictionary<int, UnityEngine.GameObject> _prefabs = new Dictionary<int, UnityEngine.GameObject>();

        /// <summary>
        /// Requests made while adding is disabled. The key is the type, so a second request for the
        /// same type replaces the state of the first.
        /// </summary>
        private readonly Dictionary<int, object> _formsQueue = new Dictionary<int, object>();

        /// <summary>
        /// True while _openedForms is non-empty; refreshed by UpdateFormChainOpened after each
        /// change to the chain.
        /// </summary>
        private readonly BoolProperty _formsChainOpenedProperty = new BoolProperty();


        public ReadProperty<bool> FormsChainOpened { get { return _formsChainOpenedProperty; } }

        public FormManager()
        {
            AppViewModel.OnSceneSwitched += OnSceneSwitched;
            AppViewModel.OnSceneUnloading += OnSceneUnloading;
            AppViewModel.OnMemoryWarning += OnMemoryWarning;
        }

        public int FormsCount { get { return _openedForms.Count; } }

        /// <summary>
        /// Bottom-to-top order. The projection is lazy, so it reflects the list as it is when
        /// enumerated.
        /// </summary>
        public IEnumerable<IFormState> CurrentChain { get { return _openedForms.Select(f => (IFormState)f.Form); } }

        public IFormState CurrentForm { get { return _openedForms.Count == 0 ? null : _openedForms[_openedForms.Count - 1].Form; } }

        public IFormState PreviousForm { get { return _openedForms.Count <= 1 ? null : _openedForms[_openedForms.Count - 2].Form; } }


        /// <summary>
        /// ClickActive is checked now and again in OpenSync, because it can change before the
        /// deferred call runs. Popups are closed at once, a frame before the form changes.
        /// </summary>
        public void Open(FormType type, object state = null)
        {
            if (!_formController.FormAnimationController.ClickActive)
            {
                return;
            }
            AppViewModel.CloseAllPopups();
            AppViewModel.CallOnNextFrame<FormType, object>(OpenSync, type, state, "Forms.Open");
        }

        /// <summary>
        /// Drops the entry under the current form from the back-stack, so a later step back skips
        /// it.
        /// </summary>
        public void RemovePrevious()
        {
            if (!_formController.FormAnimationController.ClickActive)
            {
                return;
            }
            AppViewModel.CallOnNextFrame(RemovePreviousSync, "Forms.RemovePrevious");
        }

        public void OpenPrevious()
        {
            if (!_formController.FormAnimationController.ClickActive)
            {
                return;
            }
            AppViewModel.CloseAllPopups();
            AppViewModel.CallOnNextFrame(OpenPreviousSync, "Forms.OpenPrevious");
        }

        public void Close()
        {
            if (!_formController.FormAnimationController.ClickActive)
            {
                return;
            }
            AppViewModel.CallOnNextFrame(CloseSync, "Forms.Close");
        }

        public void OpenPreviousToType(FormType type)
        {
            if (!_formController.FormAnimationController.ClickActive)
            {
                return;
            }
            AppViewModel.CloseAllPopups();
            AppViewModel.CallOnNextFrame<FormType>(OpenPreviousToTypeSync, type, "Forms.CloseToType");
        }

        /// <summary>
        /// When the current form's type is in the list, only the popups are closed and the form
        /// stays; otherwise this acts as OpenPrevious.
        /// </summary>
        public void OpenPreviousIfCurrentIsNot(List<FormType> types)
        {
            if (!_formController.FormAnimationController.ClickActive)
            {
                return;
            }
            if (CurrentForm != null && types.Contains(CurrentForm.Type))
            {
                AppViewModel.CloseAllPopups();
                return;
            }

            OpenPrevious();
        }

        public void OpenSync(FormType type, object state = null)
        {
            if (!_formController.FormAnimationController.ClickActive)
            {
                return;
            }

            if (_formsAddingDisabled)
            {
                // The last request per type wins; OnSceneSwitched replays these through
                // OpenFromQueue.
                _formsQueue[(int)type] = state;
                return;
            }

            if (!FormManagerExtensions.ValidateFormOpening(type, state))
            {
                return;
            }

            FormState formState = FetchForm(type);
            formState.State = state;

            // The first form of a chain opens with the Clean transition, and there is nothing to
            // close.
            if (_openedForms.Count == 0)
            {
                _openedForms.Add(formState);
                _formController.OpenForm(formState.Form, FormOpenMethod.Clean, state, RaiseFormStateChanged);
            }
            else
            {
                // The covered form's live context state is saved into its entry before it closes;
                // OpenPreviousSync later reopens it from this saved value.
                var lastIndex = _openedForms.Count - 1;
                FormState lastState = _openedForms[lastIndex];
                _openedForms[lastIndex] = new FormState()
                {
                    Form = lastState.Form,
                    State = lastState.Form.CurrentContextState,
                    // Specific
                    Instance = lastState.Instance
                };
                // The covered form closes before the new one is pushed and opened, and both use
                // the NextPage transition.
                _formController.CloseForm(lastState.Form, FormOpenMethod.NextPage, RaiseFormStateChanged, null);
                _openedForms.Add(formState);
                _formController.OpenForm(formState.Form, FormOpenMethod.NextPage, state, RaiseFormStateChanged);
            }

            UpdateFormChainOpened();
        }

        public void RemovePreviousSync()
        {
            if (!_formController.FormAnimationController.ClickActive)
            {
                return;
            }
            if (_openedForms.Count == 0)
            {
                return;
            }
            // A single form has nothing below it, so the whole chain closes instead.
            if (_openedForms.Count <= 1)
            {
                CloseSync();
                return;
            }

            // The entry under the top; the top form stays shown and no transition plays.
            var index = _openedForms.Count - 2;
            _openedForms.RemoveAt(index);

            UpdateFormChainOpened();
        }

        public void OpenPreviousSync()
        {
            if (!_formController.FormAnimationController.ClickActive)
            {
                return;
            }
            if (_openedForms.Count == 0)
            {
                return;
            }
            // A locked top form blocks back navigation completely, including closing a one-form
            // chain.
            if (_openedForms[_openedForms.Count - 1].Form.IsLocked)
            {
                return;
            }
            if (_openedForms.Count <= 1)
            {
                CloseSync();
                return;
            }

            var index = _openedForms.Count - 1;
            FormState formState = _openedForms[index];

            // The top form is closed and removed, then the new top reopens with the state saved
            // when it was covered.
            _formController.CloseForm(formState.Form, FormOpenMethod.PrevPage, RaiseFormStateChanged, null);
            _openedForms.RemoveAt(index);

            index = _openedForms.Count - 1;
            formState = _openedForms[index];
            _formController.OpenForm(formState.Form, FormOpenMethod.PrevPage, formState.State, RaiseFormStateChanged);

            UpdateFormChainOpened();
        }

        public void CloseSync()
        {
            if (!_formController.FormAnimationController.ClickActive)
            {
                return;
            }
            CloseChain();
        }

        private void CloseChain()
        {
            // Lower layers are shown and the background hidden before the close transition starts,
            // even when the chain is already empty.
            AppViewModel.Layers.ShowLower(LayerId.Forms);
            HideBackground();

            if (_openedForms.Count == 0)
            {
                return;
            }

            var index = _openedForms.Count - 1;
            FormState formState = _openedForms[index];

            var lastFormType = formState.Form.Type;

            if (formState.Form != null)
            {
                // Only the top form is closed here, because lower entries were closed when they
                // were covered. Clearing the cache, resetting the chain and raising OnChainClosed
                // wait for the completion callback, so the chain stays intact while the transition
                // plays.
                _formController.CloseForm(formState.Form, FormOpenMethod.Clean, RaiseFormStateChanged, () =>
                {
                    ClearCache();
                    ResetFormsChain();
                    UpdateFormChainOpened();

                    if (OnChainClosed != null)
                    {
                        OnChainClosed(lastFormType);
                    }
                });
            }
        }

        /// <summary>
        /// Destroys every cached instance, first and second, and empties both caches, so the next
        /// FetchForm loads the prefab again.
        /// </summary>
        private void ClearCache()
        {
            foreach (var kvp in _secondaryForms)
            {
                DestroyForm(kvp.Value);
            }
            _secondaryForms.Clear();

            foreach (var kvp in _forms)
            {
                DestroyForm(kvp.Value);
            }
            _forms.Clear();
        }

        /// <summary>
        /// Each replay goes through Open, so it is again deferred a frame and dropped if clicks are
        /// inactive at that moment.
        /// </summary>
        private void OpenFromQueue()
        {
            foreach (var kvp in _formsQueue)
            {
                Open((FormType)kvp.Key, kvp.Value);
            }
            _formsQueue.Clear();
        }

        public void OpenPreviousToTypeSync(FormType type)
        {
            if (!_formController.FormAnimationController.ClickActive)
            {
                return;
            }

            // FormState is a struct, so a missing type yields default(FormState), which the check
            // below detects.
            var foundForm = _openedForms.LastOrDefault(form => form.Form.Type == type);

            // Falls back to a plain step back when the chain has one form or none, the type is
            // absent, or the top already has that type.
            if (_openedForms.Count <= 1 ||
                (foundForm.Equals(default(FormState)) || _openedForms[_openedForms.Count - 1].Form.Type == type))
            {
                OpenPreviousSync();
                return;
            }

            var index = _openedForms.LastIndexOf(foundForm);

            // The target already sits right under the top, so one step back is enough.
            if (_openedForms.Count - 2 == index)
            {
                OpenPreviousSync();
                return;
            }

            // Removes the entries just under the top until the target is there. Example: chain
            // A,B,C,D with target B at index 1: i=2 removes C, giving A,B,D; Count-2 is now 1, so
            // the loop stops, and OpenPreviousSync closes D and reopens B.
            for (var i = _openedForms.Count - 2; i != index; i = _openedForms.Count - 2)
            {
                _openedForms.RemoveAt(i);
            }

            OpenPreviousSync();
        }

        /// <summary>
        /// Returns the instance to show for a type, creating and caching it when needed. Example:
        /// opening X on top of a shown X creates, caches and returns a second X, and ClearCache
        /// later destroys both.
        /// </summary>
        private FormState FetchForm(FormType type)
        {
            FormState formState;
            if (_forms.TryGetValue((int)type, out formState))
            {
                // A closed first instance is reused; while it is shown, a second instance is
                // reused if one is cached.
                if (formState.Form.VisualCondition == FormVisualCondition.Closed || _secondaryForms.TryGetValue((int)type, out formState))
                {
                    return formState;
                }

                // The first instance is shown and no second one is cached yet
                formState = Create(type);
                _secondaryForms[(int)type] = formState;
                return formState;
            }

            // A type seen for the first time gets its first instance created and cached.
            formState = Create(type);
            _forms[(int)type] = formState;
            return formState;
        }

        /// <summary>
        /// Instantiates the prefab under the Forms layer root and takes its IForm component. It
        /// throws InvalidOperationException when either step yields null, and since this runs
        /// before FetchForm stores anything, a failure leaves no cache entry.
        /// </summary>
        private FormState Create(FormType type)
        {
            UnityEngine.GameObject prefab = LoadPrefab(type);
            UnityEngine.GameObject instance = AppViewModel.Layers.AddObject(LayerId.Forms, prefab);
            if (instance == null)
            {
                throw new InvalidOperationException("Cannot instantiate Form " + type);
            }

            var form = (IForm)instance.GetComponent(typeof(IForm));
            if (form == null)
            {
                throw new InvalidOperationException("Cannot find IForm component for " + type);
            }

            var formState = new FormState() { Form = form, Instance = instance };

            return formState;
        }

        private UnityEngine.GameObject LoadPrefab(FormType type)
        {
            UnityEngine.GameObject prefab;
            string path = BuildPrefabPath(type);
            // Resources.Load returns null for a missing path; that is turned into an exception
            // naming the type and path.
            prefab = Resources.Load<UnityEngine.GameObject>(path);
            if (prefab == null)
            {
                throw new InvalidOperationException(string.Format("Cannot load {0} prefab: {1}", type, path));
            }
            return prefab;
        }

        /// <summary>
        /// Underscores in the enum name become folders: a member named A_B loads from
        /// Prefabs/Forms/A/B.
        /// </summary>
        private static string BuildPrefabPath(FormType type)
        {
            return PrefabPath + type.ToString().Replace("_", "/");
        }

        /// <summary>
        /// Unity's bool conversion treats a missing or already destroyed object as false, so such
        /// entries are skipped.
        /// </summary>
        private void DestroyForm(FormState form)
        {
            Object instance = form.Instance;
            if (!instance)
            {
                return;
            }
            Object.Destroy(instance);
        }

        private void ResetFormsChain()
        {
            _openedForms.Clear();
        }

        /// <summary>
        /// The caches are emptied without calling Destroy, so forms are created anew in the new
        /// scene. Queued requests are replayed only after adding is enabled again.
        /// </summary>
        private void OnSceneSwitched(SceneId scene)
        {
            _formsAddingDisabled = false;

            _forms.Clear();
            _secondaryForms.Clear();
            OpenFromQueue();
            UpdateFormChainOpened();
        }

        /// <summary>
        /// The back-stack is reset only when heading to the Loading scene; otherwise its entries
        /// survive the switch. destroy is false, so no instance is destroyed here.
        /// </summary>
        private void OnSceneUnloading(SceneId currentSceneId, SceneId targetSceneId)
        {
            _formsAddingDisabled = true;
            ClearForms(false, targetSceneId == SceneId.Loading);
        }

        /// <summary>
        /// Keeps the back-stack; closed, unstacked instances are destroyed only when DisableCache
        /// is false.
        /// </summary>
        private void OnMemoryWarning()
        {
            ClearForms(true, false);
        }

        private void ClearForms(bool destroy, bool resetOpenedForms = true)
        {
            if (resetOpenedForms)
            {
                ResetFormsChain();
            }
            UpdateFormChainOpened();

            if (DisableCache || !destroy)
            {
                return;
            }

            // Destroys only closed instances that are not in the back-stack; their entries
            // stay in the cache.
            var forms = _forms.Where(kvp => kvp.Value.Form.VisualCondition == FormVisualCondition.Closed && _openedForms.All(state => (int)state.Form.Type != kvp.Key) && kvp.Value.Instance != null);
            foreach (var kvp in forms)
            {
                DestroyForm(kvp.Value);
            }
        }

        private void UpdateFormChainOpened()
        {
            _formsChainOpenedProperty.Set(_openedForms.Count > 0);
        }

        public void SetBackground(string backgroundName)
        {
            _backgroundName = backgroundName;
        }

        /// <summary>
        /// Acts only while the sprite is disabled, so a repeated call does not restart the fade.
        /// Alpha starts at 0 and the TweenAlpha fades it in; once it finishes, the layers below
        /// Forms are hidden.
        /// </summary>
        public void ShowBackground()
        {
            UISprite background = GetBackgroundTexture();
            if (background != null && !background.enabled)
            {
                background.enabled = true;
                background.spriteName = _backgroundName ?? background.spriteName;
                background.color = new Color(1, 1, 1, 0);                 
                TweenAlpha tweenAlpha = background.GetComponent<TweenAlpha>();
                tweenAlpha.ResetToBeginning();
                tweenAlpha.enabled = true;
                tweenAlpha.SetOnFinished(OnWindowShowFinished);
            }
        }

        /// <summary>
        /// Disables the sprite, rewinds and stops the tween, and removes the finish callback, so a
        /// fade cut short cannot hide the lower layers afterwards.
        /// </summary>
        public void HideBackground()
        {
            UISprite background = GetBackgroundTexture();
            if (background != null)
            {                
                background.enabled = false;
                background.color = new Color(1, 1, 1, 0);                 
                TweenAlpha tweenAlpha = background.GetComponent<TweenAlpha>();
                tweenAlpha.ResetToBeginning();
                tweenAlpha.enabled = false;
                tweenAlpha.RemoveOnFinished(new EventDelegate.Callback(OnWindowShowFinished));
            }
        }

        private void OnWindowShowFinished()
        {
            AppViewModel.Layers.HideLower(LayerId.Forms);
        }

        /// <summary>
        /// Walks from the Forms layer root to its child FormCamera, then to that camera's child
        /// Background, and returns null if any link is missing. Fetching the layer root starts
        /// LayerManager's lazy layer setup.
        /// </summary>
        public UISprite GetBackgroundTexture()
        {
            GameObject formsLayer = AppViewModel.Layers.GetLayerRoot(LayerId.Forms);
            if (formsLayer == null)
            {
                return null;
            }
            Transform formCamera = formsLayer.transform.FindChild("FormCamera");
            if (formCamera == null)
            {
                return null;
            }
            Transform background = formCamera.FindChild("Background");
            if (background == null)
            {
                return null;
            }

            return background.GetComponent<UISprite>();
        }

        private void RaiseFormStateChanged(IForm form)
        {
            if (OnFormStateChanged != null)
            {
                OnFormStateChanged(form);
            }
        }
    }
}
