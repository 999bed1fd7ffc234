/*
 * Draws a building in a sector slot either as a static sprite or as a content object loaded from
 * an asset bundle or from Resources. Set clears the old content, stores the target, and lets
 * SetState pick the display. When no template is available yet, an asynchronous bundle load starts
 * and the static sprite stays visible until the content arrives. Content, static sprite and
 * collider share one offset. The static sprite is disabled rather than destroyed while content
 * shows. The class also controls the click widget's depth, HSV effects on child sprites, and
 * horizontal flipping.
 */
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Logging;
using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;
using UnityEngine;
using Assets.Views.Base.Common.Buttons;
using Assets.Views.Common.Buttons;

namespace Assets.Views.Base.Controls.MainScene.Sector.Building
{
    //------------------------------------------------------------------
    public class SectorBuildingImage : SectorSlotImage
    //------------------------------------------------------------------
    {
        private GameObject _content;
        private UIWidget _contentWidget;
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private BuildingAnimationStateSwitcher _animStateSetter;

        public bool IsContentShowing
        {
            get { return _content != null && _content.activeSelf; }
        }

        /// <summary>
        /// Depth given to the click widget while ShouldColliderBeOnTop is set.
        /// </summary>
        const int ColliderOnTopDepth = 6001;
        const string CrashedPostfix = "_crashed";

        bool _shouldColliderBeOnTop;
        /// <summary>
        /// The setter reapplies depth at once, so the click widget moves immediately.
        /// </summary>
        public bool ShouldColliderBeOnTop
        {
            get
            {
                return _shouldColliderBeOnTop;
            }
            set
            {
                _shouldColliderBeOnTop = value;
                UpdateDepth(this.Depth);
            }
        }

        /// <summary>
        /// An empty name leaves only the base state applied. A null path skips content loading
        /// entirely. For example, target Mill in Broken state with no content shows sprite
        /// Mill_crashed; otherwise the content's animation state is updated.
        /// </summary>
        public override void SetState(SectorBuildingInfoContext.BuildingState state)
        {
            base.SetState(state);

            if (string.IsNullOrEmpty(_targetName))
                return;

            var isStaticSprite = _targetPath == null || !TryLoadContent(_targetName, _targetPath);
            if (isStaticSprite)
            {
                var targetName = state == SectorBuildingInfoContext.BuildingState.Broken
                    ? string.Format("{0}{1}", _targetName, CrashedPostfix)
                    : _targetName;

                SetStaticSprite(targetName);
            }
            else
            {
                UpdateAnimState();
            }

            UpdateContentState(!isStaticSprite);
        }

        /// <summary>
        /// Skipped when the content has no BuildingAnimationStateSwitcher or the state is Default.
        /// </summary>
        protected void UpdateAnimState(bool force = false)
        {
            if (_animStateSetter == null || State == SectorBuildingInfoContext.BuildingState.Default) return;
            _animStateSetter.SetState(State);
        }

        /// <summary>
        /// Name of the bundle load in flight, or null when none is pending.
        /// </summary>
        string _loadingTargetName;
        string _targetName;
        string _targetPath;
        private int _offsetY;
        private int _offsetX;

        /// <summary>
        /// Clearing the loading name makes any pending load for the previous target be ignored when
        /// it finishes.
        /// </summary>
        public override void Set(string targetName, string targetPath, SectorBuildingInfoContext.BuildingState state)
        {
            RemoveContent();
            _loadingTargetName = null;

            _targetName = targetName;
            _targetPath = targetPath;

            SetState(state);
        }


        /// <summary>
        /// Content created later gets the same offset in LoadContent.
        /// </summary>
        public void SetOffset(int offsetX, int offsetY)
        {
            _offsetX = offsetX;
            _offsetY = offsetY;

            if (StaticSprite != null)
                StaticSprite.transform.localPosition = new Vector3(_offsetX, _offsetY, 0);

            if (_content != null)
                _content.transform.localPosition = new Vector3(_offsetX, _offsetY, 0);

            if (Collider != null)
                Collider.transform.localPosition = new Vector3(_offsetX, _offsetY, 0);
        }

        /// <summary>
        /// The click collider is sized to whichever widget is shown. Content is toggled only when
        /// it exists and differs from the wanted state.
        /// </summary>
        public void UpdateContentState(bool contentEnabled)
        {
            // Always hide the static sprite...but keep it alive to preserve NGUI depth relationships
            StaticSprite.enabled = !contentEnabled;

            var spriteOrWidget = contentEnabled ? (UIWidget)_contentWidget : StaticSprite;
            if (spriteOrWidget != null)
            {
                SetClickColliderDimensions(spriteOrWidget);
            }

            if (IsContentShowing != contentEnabled && _content != null)
            {
                _content.SetActive(contentEnabled);
            }

            MarkStaticDirty();
        }

        /// <summary>
        /// Returns true when matching content is already showing or a template was found. Otherwise
        /// it returns whether content exists after the bundle request, which is true only if the
        /// object arrived synchronously.
        /// </summary>
        private bool TryLoadContent(string targetName, string path)
        {
            if (IsContentShowing && _content.name == targetName)
                return true;

            var resource = GetContentTemplate(targetName, path);

            if (resource == null)
            {
                RemoveContent();
                TryLoadBundleForContent(targetName);

                return _content != null;
            }

            LoadContent(resource, targetName);

            return true;
        }

        private void LoadContent(GameObject contentTemplate, string targetName)
        {
            RemoveContent();

            if (!contentTemplate)
                return;

            _content = NGUITools.AddChild(gameObject, contentTemplate);
            _content.transform.localPosition = new Vector3(_offsetX, _offsetY, 0);
            _contentWidget = _content.GetComponent<UIWidget>();
            _content.name = targetName;

            _animStateSetter = _content.GetComponent(typeof(BuildingAnimationStateSwitcher)) as BuildingAnimationStateSwitcher;
            UpdateDepth();
            UpdateAnimState(true);
            MarkStaticDirty();
        }

        /// <summary>
        /// The bundle lookup comes first. The Resources path is plain concatenation, so path must
        /// end with a separator, as in Buildings/ plus Mill.
        /// </summary>
        private GameObject GetContentTemplate(string targetName, string path)
        {
            return GetContentTemplateFromBundle(targetName) ?? Resources.Load<GameObject>(path + targetName);
        }

        GameObject GetContentTemplateFromBundle(string targetName)
        {
            return AppView.Bundles.GetGameObject(targetName);
        }


        /// <summary>
        /// Returns early for a null name, a load of the same name already in flight, or a name no
        /// bundle can supply.
        /// </summary>
        private void TryLoadBundleForContent(string contentName)
        {
            if (contentName == null || (_loadingTargetName == contentName) || !AppView.Bundles.CanGetBundleForGameObject(contentName))
                return;
            _loadingTargetName = contentName;

            Log.InfoFormat("SectorBuildingImage: Starting load content = {0}", _loadingTargetName);
            // A load that a later target replaced is ignored when it ends.
            var obj = AppView.Bundles.GetOrWaitGameObject(contentName, false, loaded => { if (_loadingTargetName == contentName) OnObjectLoaded(loaded); }, null);
            if (obj) OnObjectLoaded(obj);
        }

        /// <summary>
        /// Clearing _loadingTargetName at the end means that, if the object is delivered both
        /// synchronously and through the callback, the second delivery is ignored.
        /// </summary>
        private void OnObjectLoaded(GameObject obj)
        {
            if (_loadingTargetName == null) return;

            Log.InfoFormat("SectorBuildingImage: Content {0} has been loaded", _loadingTargetName);
            LoadContent(obj, _loadingTargetName);

            if (_content != null)
                UpdateContentState(true);

            _loadingTargetName = null;
        }

        private void UpdateDepth()
        {
            UpdateDepth(Depth);
        }

        /// <summary>
        /// The click widget follows the slot depth unless it is forced on top to 6001.
        /// </summary>
        protected override void UpdateDepth(int depth)
        {
            base.UpdateDepth(depth);

            var uiWidget = ClickHandler.gameObject.GetComponent<UIWidget>();
            if (null != uiWidget)
            {
                if (!ShouldColliderBeOnTop)
                    uiWidget.depth = depth;
                else
                    uiWidget.depth = ColliderOnTopDepth;
            }
        }

        /// <summary>
        /// References are cleared even when there was no content, so IsContentShowing reads false
        /// afterwards.
        /// </summary>
        private void RemoveContent()
        {
            if (_content != null)
            {
                Destroy(_content);
            }

            _contentWidget = null;
            _content = null;
        }

        /// <summary>
        /// Applies the effect to each UIBasicSprite under this object, covering both static sprite
        /// and content.
        /// </summary>
        public override void SetHsv(Vector3 from, Vector3 to, AnimationCurve curve, float duration, HsvParams paramsToChange)
        {
            var widgets = GetComponentsInChildren<UIBasicSprite>();
            if (AotFixes.AotAny(widgets))
            {
                foreach (var widget in widgets)
                {
                    SectorSlotImage.SetHsv(widget, from, to, curve, duration, paramsToChange);
                }
            }
        }

        public override void ResetHsv()
        {
            var widgets = GetComponentsInChildren<UIBasicSprite>();
            if (AotFixes.AotAny(widgets))
            {
                foreach (var widget in widgets)
                {
                    SectorSlotImage.ResetHsv(widget);
                }
            }
        }

        /// <summary>
        /// True mirrors the slot by setting x scale to -1; false restores 1.
        /// </summary>
        public void Flip(bool value)
        {
            var sideChar = value ? -1 : 1;
            transform.localScale = new Vector3(sideChar, 1, 1);
            MarkStaticDirty();
        }

        /// <summary>
        /// Does nothing when there is no static sprite.
        /// </summary>
        public void MarkStaticDirty()
        {
            if (StaticSprite != null)
            {
                StaticSprite.MarkStaticDirty();
            }
        }
    }
}
