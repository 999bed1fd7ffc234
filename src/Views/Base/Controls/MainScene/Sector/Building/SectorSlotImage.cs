/*
 * Wraps a building's static sprite and its drag handler into one sector slot view. Input events
 * and the drag, long-press and click switches pass straight through to the DragHandler, so callers
 * subscribe here without touching it. Setting a sprite name loads it through the static atlas
 * manager, resizes it to its pixel size on success and then sizes the box collider to match, so
 * the clickable area follows the picture. Depth updates from the base class are copied onto the
 * sprite. HSV colour changes run through a TweenHsv on that sprite, which plays forward to apply
 * the change and in reverse to undo it.
 */
using System;
using System.Collections.Generic;
using Assets.Views.Base.Common.Misc;
using Assets.Views.Common.Animations.Tweens;
using Assets.Views.Common.Buttons;
using Assets.Views.Common.Cameras;
using UnityEngine;
using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;

namespace Assets.Views.Base.Controls.MainScene.Sector.Building {
    public class SectorSlotImage : SectorDepthMember, IDragHandler, IBuildingAnimationStateSetter, IHsvChangeable {
        [SerializeField]
        protected UISprite StaticSprite;

        [SerializeField]
        protected DragHandler ClickHandler;

        /// <summary>
        /// Each of these events adds and removes handlers directly on ClickHandler, so it must be
        /// assigned, in the inspector or by Awake, before any subscription.
        /// </summary>
        public event Action<Vector2> Draged {
            add { ClickHandler.Draged += value; }
            remove { ClickHandler.Draged -= value; }
        }

        public event Action LongPressed {
            add { ClickHandler.LongPressed += value; }
            remove { ClickHandler.LongPressed -= value; }
        }

        public event Action Pressed {
            add { ClickHandler.Pressed += value; }
            remove { ClickHandler.Pressed -= value; }
        }

        public event Action Released {
            add { ClickHandler.Released += value; }
            remove { ClickHandler.Released -= value; }
        }

        public DragHandler Collider { get { return ClickHandler; } }
        public UIWidget ControlArea { get { return ClickHandler.Widget; } }
        /// <summary>
        /// Stored only by SetState and SetStateDeferred; the Set overload that takes a state does
        /// not write it here.
        /// </summary>
        public SectorBuildingInfoContext.BuildingState State { get; private set; }
        public UISprite Sprite { get { return StaticSprite; } }

        // Drag control
        public bool DragEnabled {
            get { return ClickHandler.DragEnabled; }
            set { ClickHandler.DragEnabled = value; }
        }
        public void SetSoundClip(AudioClip clip) {}
        public bool LongPressEnabled {
            get { return ClickHandler.LongPressEnabled; }
            set { ClickHandler.LongPressEnabled = value; }
        }

        public AudioClip LongPressSound { get; set; }

        // Click control
        public bool ClickEnabled {
            get { return ClickHandler.ClickEnabled; }
            set { ClickHandler.ClickEnabled = value; }
        }

        public List<EventDelegate> OnClicked { get { return ClickHandler.OnClicked; } }
        public AudioClip ClickSound {
            get { return ClickHandler.ClickSound; }
            set {
                if (ClickHandler != null && ClickHandler.ClickSound != null) {
                    ClickHandler.ClickSound = value;
                }
            }
        }

        /// <summary> Building offset on sector in sector coords </summary>
        public ViewModel.Base.Controls.MainScene.Sector.SectorBuildingPos Offset {
            // Reads back the local position cast to int, which truncates toward zero, so x 12.7
            // and y -3.5 give an offset of (12, -3).
            get { return new ViewModel.Base.Controls.MainScene.Sector.SectorBuildingPos((int) transform.localPosition.x, (int)transform.localPosition.y, false); }
            set { transform.localPosition = new Vector3(value.X, value.Y); }
        }


        /// <summary>
        /// Falls back to components on the same GameObject when the serialized references are left
        /// empty; most later members use both without null checks, so one of the two sources must
        /// supply them.
        /// </summary>
        protected virtual void Awake() {
            if (StaticSprite == null) {
                StaticSprite = GetComponent<UISprite>();
            }

            if (ClickHandler == null) {
                ClickHandler = GetComponent<DragHandler>();
            }
        }

        /// <summary>
        /// Passes no path and the None state; the base implementation of Set uses only the name.
        /// </summary>
        public void Set(string targetName) {
            Set(targetName, null, SectorBuildingInfoContext.BuildingState.None);
        }

        public void SetDragCamera(DragCamera dragCamera) {
            ClickHandler.DragCamera = dragCamera;
        }

        public void SetDragScrollView(UIDragScrollView dragScrollView) {
            ClickHandler.DragScrollView = dragScrollView;
        }

        public virtual void SetState(SectorBuildingInfoContext.BuildingState state) {
            State = state;
        }

        public void SetStateDeferred(SectorBuildingInfoContext.BuildingState state) {
            State = state;
        }

        public virtual void Set(string targetName, string targetPath, SectorBuildingInfoContext.BuildingState state) {
            SetStaticSprite(targetName);
        }

        protected void SetStaticSprite(string spriteName) {
            // Returning early on an unchanged name avoids reloading the sprite and resizing the
            // collider again.
            if (spriteName == StaticSprite.spriteName) {
                return;
            }

            // MakePixelPerfect runs only when the atlas manager reports success, but the collider
            // is resized either way, to whatever size the sprite then has.
            if (StaticAtlasesManager.Instance.SetUiSprite(StaticSprite, spriteName)) {
                StaticSprite.MakePixelPerfect();
            }

            SetClickColliderDimensions(StaticSprite);
        }

        protected void SetClickColliderDimensions(UIWidget other) {
            float width = other.width;
            float height = other.height;

            SetClickColliderDimensions(width, height);
        }

        public void SetClickColliderDimensions(float width, float height) {
            // The z size of 0 makes the box flat, and the BoxCollider is looked up on the
            // handler's GameObject at every call.
            ClickHandler.GetComponent<BoxCollider>().size = new Vector3(width, height, 0);
        }

        public virtual void SetHsv(Vector3 from, Vector3 to, AnimationCurve curve, float duration, HsvParams paramsToChange) {
            SetHsv(StaticSprite, from, to, curve, duration, paramsToChange);
        }

        public virtual void ResetHsv() {
            ResetHsv(StaticSprite);
        }

        /// <summary>
        /// Copies the depth handed down by the base class onto the sprite, so it draws in the same
        /// order as the slot.
        /// </summary>
        protected override void UpdateDepth(int depth) {
            base.UpdateDepth(depth);

            if (StaticSprite != null) {
                StaticSprite.depth = depth;
            }
        }

        /// <summary>
        /// Reuses the sprite's TweenHsv or adds one the first time, then overwrites its range,
        /// curve and duration before playing forward from 'from' to 'to'.
        /// </summary>
        public static void SetHsv(UIBasicSprite sprite, Vector3 from, Vector3 to, AnimationCurve curve, float duration, HsvParams paramsToChange) {
            var tweenHsv = sprite.GetComponent<TweenHsv>();
            if (!tweenHsv) {
                tweenHsv = sprite.gameObject.AddComponent<TweenHsv>();
            }

            tweenHsv.from = from;
            tweenHsv.to = to;
            tweenHsv.animationCurve = curve;
            tweenHsv.duration = duration;
            tweenHsv.PlayForward();
        }

        /// <summary>
        /// Playing in reverse animates back toward 'from'; when the sprite has no tween, there is
        /// nothing to undo and the call does nothing.
        /// </summary>
        public static void ResetHsv(UIBasicSprite sprite) {
            var tweenHsv = sprite.GetComponent<TweenHsv>();
            if (tweenHsv) {
                tweenHsv.PlayReverse();
            }
        }
    }
}
