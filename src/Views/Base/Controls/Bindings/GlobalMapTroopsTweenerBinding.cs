/*
 * Drives a GlobalMapTroopsTweener from two bound timing values and writes the tweener's state back
 * into a bound integer. A bound flag switches the troop's visual between an animated prefab and a
 * static sprite. Bind looks up the properties in a fixed order and stops at the first missing
 * required one. On a flag change, PrepareAnimation or PrepareStatic removes the other visual and
 * picks a template index from the parent unit's type. It then spawns that template through
 * ContextHolder and pushes timing offsets to the tweener. The chosen template indices and the
 * spawned objects are the state these steps share.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Base.Common.Binding.UI;
using Assets.Views.Base.Common.Layouts;
using Assets.Views.Base.Common.Modifiers;
using Assets.Views.Base.GlobalMap;
using Assets.Views.Base.GlobalMap.Troops;
using UnityEngine;

namespace Assets.Views.Base.Controls.Bindings
{
    public class GlobalMapTroopsTweenerBinding : NguiBaseBinding
    {
        #region fields

        protected Property<float> MovingTimeProperty;
        protected Property<float> AlreadyMovedProperty;
        /// <summary>
        /// Written, not read: OnStateChanged stores the tweener's state here as its integer enum
        /// value.
        /// </summary>
        protected Property<int> TroopsAnimationStateId;
        protected Property<bool> AnimationEnabledProperty;

        /// <summary>
        /// Registered in RegisterPaths. Bind needs the first three; AnimationEnabled is optional.
        /// </summary>
        public BindingPath MovingTime;
        public BindingPath AlreadyMoved;
        public BindingPath StateId;
        public BindingPath AnimationEnabled;

        public NguiVariableDataContext ContextHolder;
        public GlobalMapTroopsTweener Tweener;

        /// <summary>
        /// Indexed by GetTemplateIndex: 0 for ordinary units, 1 for missile-strike types. Arrays
        /// that are too short fall back to their last entry.
        /// </summary>
        public GameObject[] AnimationTemplate;
        public GameObject[] StaticSpriteTemplate;

        /// <summary>
        /// Stays -1 until a template is spawned; each successful SetNewTemplateIndex call
        /// overwrites it.
        /// </summary>
        private int _currentAnimationTemplateIndex = -1;
        private int _currentStaticTemplateIndex = -1;
        private GameObject _animationContainer;
        private GameObject _staticSprite;
        private GlobalMapUnitElementView _globalMapUnitElementView;

        #endregion

        #region public methods

        protected override void OnAwake()
        {
            // When not assigned, the tweener is taken from this object and the unit view from the
            // parent transform. GetTemplateIndex reads the unit type from that view.
            if (Tweener == null)
                Tweener = gameObject.GetComponent<GlobalMapTroopsTweener>();
            if (_globalMapUnitElementView == null)
                _globalMapUnitElementView = transform.parent.GetComponent<GlobalMapUnitElementView>();
        }

        protected override void RegisterPaths()
        {
            RegisterPath(ref MovingTime);
            RegisterPath(ref AlreadyMoved);
            RegisterPath(ref StateId);
            RegisterPath(ref AnimationEnabled);
        }

        protected override void Bind()
        {
            // If any of the first three properties is missing, Bind returns before subscribing
            // anything, so the tweener is never driven.
            MovingTimeProperty = FindProperty<float>(MovingTime);
            if (MovingTimeProperty == null)
                return;

            AlreadyMovedProperty = FindProperty<float>(AlreadyMoved);
            if (AlreadyMovedProperty == null)
                return;

            TroopsAnimationStateId = FindProperty<int>(StateId);
            if (TroopsAnimationStateId == null)
                return;

            // Both timing properties share one handler, which always passes both current values.
            MovingTimeProperty.OnChange += OnChange;
            AlreadyMovedProperty.OnChange += OnChange;

            AnimationEnabledProperty = FindProperty<bool>(AnimationEnabled);
            if (AnimationEnabledProperty != null)
            {
                // Applies the current flag once right away, so a visual exists before the first
                // change notification.
                OnAnimationStateChanged();
                AnimationEnabledProperty.OnChange += OnAnimationStateChanged;
            }

            // Subscribed only after the required properties were found, so OnStateChanged has a
            // property to write to.
            if (Tweener != null)
                Tweener.OnStateChanged += OnStateChanged;
        }

        protected override void Unbind()
        {
            // TroopsAnimationStateId gets no handler in Bind, so there is nothing to unsubscribe
            // for it.
            Unsubscribe(ref MovingTimeProperty);
            Unsubscribe(ref AlreadyMovedProperty);

            if (AnimationEnabledProperty != null)
            {
                AnimationEnabledProperty.OnChange -= OnAnimationStateChanged;
            }

            if (Tweener != null)
                Tweener.OnStateChanged -= OnStateChanged;
        }

        protected override void OnChange()
        {
            if (Tweener == null)
                return;

            // For example, moving time 10 and already moved 4 become Tweener.Set(10, 4), whichever
            // of the two changed.
            Tweener.Set(MovingTimeProperty.Value, AlreadyMovedProperty.Value);
            base.OnChange();
        }

        #endregion

        #region private methods

        private void OnStateChanged(GlobalMapTroopState state)
        {
            TroopsAnimationStateId.Set((int) state);
        }

        private void OnAnimationStateChanged()
        {
            // While the object is inactive in the hierarchy, the flag is not applied here and the
            // current visual stays.
            if (null == gameObject || !gameObject.activeInHierarchy)
                return;

            // The property's own bool conversion is checked before its Value. If either is false,
            // the static sprite is shown.
            if ((bool) AnimationEnabledProperty && AnimationEnabledProperty.Value)
                PrepareAnimation();
            else
                PrepareStatic();
        }

        private void PrepareAnimation()
        {
            // The static sprite is removed before the template check, so it goes even when no
            // animation template can be spawned.
            DestroyStaticSprite();
            // Returns without spawning when the template array is null or empty, or when
            // ContextHolder is missing.
            if (!SetNewTemplateIndex(ref _currentAnimationTemplateIndex, AnimationTemplate))
                return;

            DestroyAnimationContainer();
            // The template is spawned through the context holder as a child of this object, so its
            // bindings are updated. The template's local scale is then copied onto the instance.
            _animationContainer = ContextHolder.AddChildAndUpdateBindings(AnimationTemplate[_currentAnimationTemplateIndex], gameObject);
            _animationContainer.transform.localScale = AnimationTemplate[_currentAnimationTemplateIndex].transform.localScale;

            if (Tweener == null)
                return;

            // An AnimationTimeFixer anywhere in the spawned hierarchy supplies start time, finish
            // time and finish distance. Without one, all three are reset to zero.
            var fixer = _animationContainer.GetComponentInChildren<AnimationTimeFixer>();
            if (fixer != null)
                Tweener.SetFixes(fixer.StartTime, fixer.FinishTime, fixer.FinishDistance);
            else
                Tweener.SetFixes(0, 0, 0);
        }

        private void PrepareStatic()
        {
            DestroyAnimationContainer();
            if (!SetNewTemplateIndex(ref _currentStaticTemplateIndex, StaticSpriteTemplate))
                return;

            DestroyStaticSprite();
            _staticSprite = ContextHolder.AddChildAndUpdateBindings(StaticSpriteTemplate[_currentStaticTemplateIndex], gameObject);
            _staticSprite.transform.localScale = StaticSpriteTemplate[_currentStaticTemplateIndex].transform.localScale;
            if (Tweener == null)
                return;

            // The static sprite has no timing offsets, so the tweener's offsets are reset to zero.
            Tweener.SetFixes(0, 0, 0);

            // The units layer is looked up on the grandparent transform. Its camera goes to a
            // billboard on the sprite's root object only.
            if (null == transform.parent || null == transform.parent.parent)
                return;

            var layer = transform.parent.parent.GetComponent<GlobalMapUnitsLayer>();
            var billboard = _staticSprite.GetComponent<CameraFacingBillboard>();
            if (layer == null || billboard == null)
                return;

            billboard.Camera = layer.GlobalMapCamera;
        }

        /// <summary>
        /// Returns false and leaves memberIndex unchanged when templates are null or empty, or when
        /// ContextHolder is null. Otherwise it clamps: index 1 with a one-element array gives 0.
        /// </summary>
        private bool SetNewTemplateIndex(ref int memberIndex, GameObject[] templates)
        {
            var templateIndex = GetTemplateIndex();

            if (templates == null || 0 >= templates.Length || null == ContextHolder)
                return false;

            memberIndex = templateIndex;
            if (memberIndex >= templates.Length)
                memberIndex = templates.Length - 1;
            return true;
        }

        private void DestroyAnimationContainer()
        {
            if (null == _animationContainer)
                return;

            // DestroyImmediate removes the old instance at once, so it never sits next to the one
            // spawned right after it.
            DestroyImmediate(_animationContainer);
            _animationContainer = null;
        }

        private void DestroyStaticSprite()
        {
            if (null == _staticSprite)
                return;

            DestroyImmediate(_staticSprite);
            _staticSprite = null;
        }

        private int GetTemplateIndex()
        {
            // The type comes from the parent view's context. The four missile-strike types map to
            // template 1; every other type maps to 0.
            var unitType = _globalMapUnitElementView.Context.GetRefreshedUnitType();

            switch (unitType)
            {
                case ViewModel.Base.Controls.MainScene.Map.GlobalMapUnitType.MissileStrike:
                case ViewModel.Base.Controls.MainScene.Map.GlobalMapUnitType.MissileStrikeOther:
                case ViewModel.Base.Controls.MainScene.Map.GlobalMapUnitType.MissileStrikeSmall:
                case ViewModel.Base.Controls.MainScene.Map.GlobalMapUnitType.MissileStrikeSmallOther:
                    return 1;

                default:
                    return 0;
            }
        }

        #endregion
    }
}
