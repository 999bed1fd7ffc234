/*
 * Loads a prefab from Resources asynchronously the first time the bound boolean is true while this
 * object is active in the hierarchy, and adds it as a child. Later values only show or hide that
 * child. OnEnabled and ApplyNewValue both lead to UpdateGo, which either toggles the existing
 * instance or tries to start a load. While a load is pending, _request blocks a second one. After
 * loading, the child gets its position, an optional width, a widget refresh and an optional layout
 * and scroll reset before it takes the latest stored value.
 */
using System.Collections;
using System.Reflection;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.UI;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Layouts;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
    public class AsyncWidgetLoader : NguiBooleanBinding
    {
        private static readonly Model.Base.Common.Logging.ILog Log = Model.Base.Common.Logging.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        [Header(" ")]
        public string PrefabLocation;

        public Vector3 Position;
        public int ElementWidth = -1;
        public bool ShouldResetLayout = true;

        private GameObject _createdGo;
        private bool _active;
        private ResourceRequest _request;

        protected override void OnEnabled()
        {
            UpdateGo();
        }

        /// <summary>
        /// Clearing the pending request lets TryStartLoad begin a new load once the component is
        /// enabled again.
        /// </summary>
        public void OnDisable()
        {
            _request = null;
        }

        protected override void ApplyNewValue(bool newValue)
        {
            // The value is stored so that a load finishing later can apply it.
            _active = newValue;
            UpdateGo();
        }

        private void UpdateGo()
        {
            if (_createdGo != null)
            {
                _createdGo.gameObject.SetActive(_active);
            }
            else
            {
                TryStartLoad(_active);
            }
        }

        private void TryStartLoad(bool active)
        {
            // A load starts only when showing, only if nothing is loaded or pending, and only
            // while active in the hierarchy, because a coroutine cannot be started on an inactive
            // GameObject.
            if (!active) return;
            if (_createdGo != null || _request != null) return;
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            StartCoroutine(LoadCoroutine());
        }

        private IEnumerator LoadCoroutine()
        {
            _request = Resources.LoadAsync<GameObject>(PrefabLocation);
            yield return _request;

            var prefab = (_request.asset as GameObject);
            // When the prefab is missing, _request stays set, so this component starts no further
            // load until OnDisable clears it.
            if (prefab == null)
            {
                Log.WarnFormat("Prefab \"{0}\" doesn't exist", PrefabLocation);
                yield break;
            }

            _request = null;
            CreateGo(prefab);
            SetWidgetWidth();
            UpdateWidgets();
            ResetLayout();
            // Applies the most recent value, which may have changed while the load was running.
            _createdGo.SetActive(_active);
        }

        private void UpdateWidgets()
        {
            var widgets = _createdGo.GetComponentsInChildren<UIWidget>();
            foreach (var widget in widgets)
            {
                widget.SelfUpdate();
            }
        }

        private void CreateGo(GameObject prefab)
        {
            _createdGo = NGUITools.AddChild(gameObject, prefab);
            _createdGo.transform.localPosition = Position;
        }

        private void SetWidgetWidth()
        {
            // The value -1 keeps the prefab's own width; any other value is written to the root
            // UIWidget.
            if (ElementWidth == -1) return;
            var widget = _createdGo.GetComponent<UIWidget>();
            widget.width = ElementWidth;
        }

        private void ResetLayout()
        {
            if (!ShouldResetLayout) return;
            // Only a parent UIScrollView triggers this: its first BaseLayout child is executed
            // again to place the new item, and then the scroll position is reset.
            var scrollView = GetComponentInParent<UIScrollView>();
            if (scrollView == null) return;
            var ngLayout = scrollView.GetComponentInChildren<BaseLayout>();
            if (ngLayout != null)
            {
                ngLayout.Execute();
            }

            scrollView.ResetPosition();
        }
    }
}
