/*
 * Draws an NGUI sprite whose image is a frame sequence from an AnimationAtlas. It stacks several
 * named animations that share one frame count and draws each at the same current frame index.
 * OnUpdate advances the index at FramesPerSecond after an optional random start delay, and OnFill
 * emits one quad per enabled animation at that index. ResetFrame looks up each name again in the
 * atlas, rewinds to frame zero and can size the widget to the first frame; every call that changes
 * the list, the atlas or the playing state runs it. Animations carry a group id, and groups marked
 * Random are shown or hidden together by ApplyRandomSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Views.Common.Utils;
using UnityEngine;

namespace Assets.Views.Common.Animations
{
    public class AnimationSprite : UIBasicSprite
    {
        [SerializeField, HideInInspector]
        private AnimationAtlas _atlas;

        public List<AnimationWithGroup> AnimationsNames;

        [Serializable]
        public class AnimationWithGroup
        {
            public string Name;
            public bool CurrentlyDisabled;
            public int GroupId;

            /// <summary>
            /// Filled by ResetFrame from the atlas by Name; null while no atlas is set.
            /// </summary>
            public Animation ReferencedAnimation { get; set; }
        }

        [Serializable]
        public class GroupSettings
        {
            public int Id;
            /// <summary>
            /// When set, ApplyRandomSet decides on each call whether this group's animations are
            /// drawn.
            /// </summary>
            public bool Random;

            /// <summary>
            /// Copies only Random; Id is kept.
            /// </summary>
            public void CopySettings(GroupSettings other)
            {
                Random = other.Random;
            }
        }

        public List<GroupSettings> Groups;

        [ObservableProperty(EditedCallbackName = "ResetFrame")]
        public int FramesPerSecond = 30;
        public bool Loop = true;
        public bool AutoStart = true;
        /// <summary>
        /// Upper bound in seconds for the random wait before playback. When ApplyDelayOnEachLoop is
        /// set, the wait is drawn again at each loop.
        /// </summary>
        public float MaxRandomStartDelay;
        public bool ApplyDelayOnEachLoop;

        /// <summary>
        /// When set, ResetFrame resizes the widget to the first frame's source width and height.
        /// </summary>
        public bool SetOriginalDimensions = true;

        [SerializeField, HideInInspector]
        private int _framesCount;
        /// <summary>
        /// Seconds per frame, 1 / FramesPerSecond; 30 gives about 0.033.
        /// </summary>
        private float _frameRate;
        private bool _running;
        private int _currentFrameIndex;
        /// <summary>
        /// Non-null only inside OnFill's loop, so the padding terms in minWidth, minHeight and
        /// drawingDimensions apply only to calls made during that loop.
        /// </summary>
        private SpriteFrame _currentDrawingFrame;
        /// <summary>
        /// Seconds counted since the last frame change.
        /// </summary>
        private float _lastChangedTime;
        private float _playDelay;

        public override Material material
        {
            get
            {
                return _atlas == null ? null : _atlas.SpriteMaterial;
            }
        }

        public AnimationAtlas Atlas
        {
            get
            {
                return _atlas;
            }
            // Changing the atlas drops all animations; names are not carried over to the new
            // atlas.
            set
            {
                if (_atlas == value)
                    return;

                _atlas = value;

                if (value != null && AnimationsNames == null)
                    AnimationsNames = new List<AnimationWithGroup>();

                ClearAnimations();
            }
        }

        public bool CanPlay
        {
            get
            {
                return _atlas != null && AnimationsNames != null && AnimationsNames.Count > 0;
            }
        }

        public int FramesCount
        {
            get
            {
                return _framesCount;
            }
        }

        public override float pixelSize
        {
            get { return _atlas == null ? 1f : _atlas.PixelSize; }
        }

        public override bool premultipliedAlpha
        {
            get { return _atlas != null && _atlas.PremultipliedAlpha; }
        }

#region Sizes and borders
        
        /// <summary>
        /// Sliced and advanced sprites need at least the scaled left and right borders plus the
        /// current frame's padding, rounded up to an even number, so 7 becomes 8. Other types use
        /// the base minimum.
        /// </summary>
        public override int minWidth
        {
            get
            {
                if (type != Type.Sliced && type != Type.Advanced)
                    return base.minWidth;

                Vector4 borders = border * pixelSize;
                int val = Mathf.RoundToInt(borders.x + borders.z);

                if (CanPlay && _currentDrawingFrame != null)
                    val += _currentDrawingFrame.PaddingLeft + _currentDrawingFrame.PaddingRight;

                return Mathf.Max(base.minWidth, ((val & 1) == 1) ? val + 1 : val);
            }
        }

        /// <summary>
        /// Same rule as minWidth, using the bottom and top borders and padding.
        /// </summary>
        public override int minHeight
        {
            get
            {
                if (type != Type.Sliced && type != Type.Advanced)
                    return base.minHeight;

                Vector4 borders = border * pixelSize;
                int val = Mathf.RoundToInt(borders.y + borders.w);

                if (CanPlay && _currentDrawingFrame != null)
                    val += _currentDrawingFrame.PaddingBottom + _currentDrawingFrame.PaddingTop;

                return Mathf.Max(base.minHeight, ((val & 1) == 1) ? val + 1 : val);
            }
        }
        
        /// <summary>
        /// Starts from the widget rect around its pivot. While a frame is being filled, its padding
        /// is cut off, scaled from frame pixels to widget units. A frame 10 wide with left padding
        /// 1 and right padding 2 has w 13, which is odd, so right becomes 3; with mWidth 26 the
        /// scale is 2, so x0 moves in by 2 and x1 by 6. mDrawRegion then narrows the result while
        /// keeping room for the borders.
        /// </summary>
        public override Vector4 drawingDimensions
        {
            get
            {
                Vector2 offset = pivotOffset;

                float x0 = -offset.x * mWidth;
                float y0 = -offset.y * mHeight;
                float x1 = x0 + mWidth;
                float y1 = y0 + mHeight;

                if (CanPlay && _currentDrawingFrame != null)
                {
                    var frame = _currentDrawingFrame;

                    int left = frame.PaddingLeft;
                    int bottom = frame.PaddingBottom;
                    int right = frame.PaddingRight;
                    int top = frame.PaddingTop;

                    int w = frame.Width + left + right;
                    int h = frame.Height + bottom + top;

                    float fw = 1f;
                    float fh = 1f;

                    // Guards the division; a frame of zero size keeps the scale at 1.
                    if (w > 0 && h > 0)
                    {
                        if ((w & 1) != 0) ++right;
                        if ((h & 1) != 0) ++top;

                        fw = (float)mWidth / w;
                        fh = (float)mHeight / h;
                    }

                    x0 += left * fw;
                    x1 -= right * fw;

                    y0 += bottom * fh;
                    y1 -= top * fh;
                }

                Vector4 b = (_atlas != null) ? border * pixelSize : Vector4.zero;
                float bl = b.x + b.z;
                float bb = b.y + b.w;

                float rectX0 = Mathf.Lerp(x0, x1 - bl, mDrawRegion.x);
                float rectY0 = Mathf.Lerp(y0, y1 - bb, mDrawRegion.y);
                float rectX1 = Mathf.Lerp(x0 + bl, x1, mDrawRegion.z);
                float rectY1 = Mathf.Lerp(y0 + bb, y1, mDrawRegion.w);
                return new Vector4(rectX0, rectY0, rectX1, rectY1);
            }
        }

        #endregion

        public void AddAnimation(string aName, int groupId)
        {
            if (_atlas == null)
                return;

            AddAnimation(_atlas.GetAnimation(aName), groupId);
        }

        /// <summary>
        /// Ignores null or unnamed animations. Throws if the frame count differs from the
        /// animations already added, so every layer can be indexed by one frame number. Sorting
        /// afterwards also resets the frame.
        /// </summary>
        public void AddAnimation(Animation a, int groupId)
        {
            if (a == null || String.IsNullOrEmpty(a.Name))
                return;

            if (AnimationsNames == null)
                AnimationsNames = new List<AnimationWithGroup>();

            if (AnimationsNames.Count == 0)
                _framesCount = a.Frames.Count;
            else if (_framesCount != a.Frames.Count)
                throw new InvalidOperationException(string.Format("Cannot add animations with different frames count.\r\nOriginal frameRate = {0}, target animation's frameRate = {1}", _framesCount, a.Frames.Count));

            AnimationsNames.Add(new AnimationWithGroup { Name = a.Name, GroupId = groupId });
            SortByName();
            NGUITools.SetDirty(this);
        }

        /// <summary>
        /// Removing the last animation sets the frame count back to zero, so a new animation of any
        /// length can be added.
        /// </summary>
        public void RemoveAnimation(string aName)
        {
            if (String.IsNullOrEmpty(aName) || _atlas == null)
                return;

            var animationToRemove =
                AnimationsNames.FirstOrDefault(an => an.Name == aName);

            if (animationToRemove != null)
                AnimationsNames.Remove(animationToRemove);

            if (!CanPlay)
                _framesCount = 0;

            NGUITools.SetDirty(this);
            ResetFrame();
        }

        public void ClearAnimations()
        {
            // The Atlas setter calls this with a null atlas too; the list is emptied first, so
            // ResetFrame has no name to look up.
            AnimationsNames.Clear();
            _framesCount = 0;
            NGUITools.SetDirty(this);
            ResetFrame();
        }

        /// <summary>
        /// Orders by ordinal name, then by group id for equal names; this is also the drawing order
        /// in OnFill.
        /// </summary>
        public void SortByName()
        {
            AnimationsNames.Sort(
                (a1, a2) =>
                {
                    int res = String.CompareOrdinal(a1.Name, a2.Name);
                    return res != 0 ? res : a1.GroupId.CompareTo(a2.GroupId);
                });

            ResetFrame();
        }

        /// <summary>
        /// Keeps the settings of groups still in use, drops groups that no animation uses, adds
        /// default groups for new ids and sorts by id. Groups becomes null when the sprite cannot
        /// play.
        /// </summary>
        public void UpdateGroups()
        {
            if (!CanPlay)
            {
                Groups = null;
                return;
            }

            if (Groups == null)
                Groups = new List<GroupSettings>();
            else
            {
                Groups.RemoveAll(g =>
                    AnimationsNames.All(a => a.GroupId != g.Id));
            }

            foreach (var a in AnimationsNames)
            {
                var group = Groups.Find(g => g.Id == a.GroupId);
                if (group == null)
                {
                    group = new GroupSettings {Id = a.GroupId};
                    Groups.Add(group);
                }
            }

            Groups.Sort((g1, g2) => g1.Id.CompareTo(g2.Id));
        }

        /// <summary>
        /// Every animation is made visible first, and then each Random group is shown or hidden as
        /// a whole. (int)(Random.value * 3) % 2 == 0 shows the group for 0 and 2: a value of 0.8
        /// gives 2 and shows it, while 0.5 gives 1 and hides it, so about two draws in three show
        /// it.
        /// </summary>
        public void ApplyRandomSet()
        {
            if (!CanPlay)
                return;

            if (Groups == null)
                UpdateGroups();

            foreach(var a in AnimationsNames)
                a.CurrentlyDisabled = false;

            if (Groups == null)
                return;

            foreach (var g in Groups)
            {
                bool needShow = true;
                var groupAnim = AnimationsNames.Where(a => a.GroupId == g.Id);
                if (g.Random)
                    needShow = ((int)(UnityEngine.Random.value * 3) % 2) == 0;

                foreach(var a in groupAnim)
                    a.CurrentlyDisabled = !needShow;
            }
        }
        
        [ContextMenu("Start Animation")]
        public void StartAnimation()
        {
            // Throws instead of playing with no frames or no usable atlas.
            if (_framesCount == 0 || !CanPlay)
                throw new InvalidOperationException("Cannot play animation in empty AnimationSprite");

            _running = true;
            ResetPlayDelay();
            ResetFrame();
        }

        [ContextMenu("Stop Animation")]
        public void StopAnimation()
        {
            _running = false;
            ResetFrame();
        }

        private void ResetPlayDelay()
        {
            _playDelay = UnityEngine.Random.value * MaxRandomStartDelay;
        }

        /// <summary>
        /// Looks up each name again, recomputes the frame period and forces the index to 0 so that
        /// the widget is refilled.
        /// </summary>
        private void ResetFrame()
        {
            foreach (var a in AnimationsNames)
            {
                a.ReferencedAnimation = _atlas != null ? _atlas.GetAnimation(a.Name) : null;
            }

            _frameRate = 1f / FramesPerSecond;
            UpdateFrame(0, true);

            if (!SetOriginalDimensions || !CanPlay)
                return;

            // The first animation in sorted order sets the size.
            var firstAnim = AnimationsNames[0].ReferencedAnimation;
            if (firstAnim.Frames.Count == 0)
                return;

            var framesSixe = firstAnim.Frames[0].SourceSize;

            SetDimensions(framesSixe.Width, framesSixe.Height);
        }

        /// <summary>
        /// With force false, asking for the current index does nothing. A negative index, or one
        /// above the frame count, falls back to 0. Setting mChanged marks the widget for refilling.
        /// </summary>
        private void UpdateFrame(int index, bool force)
        {
            if (!force && index == _currentFrameIndex)
                return;

            if (index < 0 || index > _framesCount)
                index = 0;

            _currentFrameIndex = index;
            mChanged = true;
        }

        /// <summary>
        /// Autostart applies a random group set first, so the hidden groups are chosen before the
        /// first frame.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            if (!_running && AutoStart && CanPlay)
            {
                ApplyRandomSet();
                StartAnimation();
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // While stopped, the timer is zeroed, so after a start the first change waits a full
            // frame period.
            if (!CanPlay || !_running)
            {
                _lastChangedTime = 0;
                return;
            }

            // The start delay is used up before any frame time is counted.
            if (_playDelay > 0)
            {
                _playDelay -= Time.deltaTime;
                return;
            }

            _playDelay = 0;

            _lastChangedTime += Time.deltaTime;
            if (_lastChangedTime >= _frameRate)
            {
                int newIndex;
                // At the last frame the index wraps to 0. Without Loop, playback stops there on
                // frame 0; with Loop, the delay may be drawn again. Four frames at 30 fps step 0,
                // 1, 2, 3, 0 about every 0.033 s.
                if (_currentFrameIndex == _framesCount - 1)
                {
                    if (!Loop)
                        _running = false;
                    else if(ApplyDelayOnEachLoop)
                        ResetPlayDelay();

                    newIndex = 0;
                }
                else
                    newIndex = _currentFrameIndex + 1;
                   
                // Zeroing instead of subtracting the period drops leftover time, so each change
                // waits at least one full period.
                _lastChangedTime = 0;
                UpdateFrame(newIndex, false);
            }
        }

        /// <summary>
        /// Adds one quad per enabled animation with frames, in list order, cut from the atlas
        /// texture at the current index. Each frame's pixel rect is converted to texture
        /// coordinates and passed to Fill as both the outer rect and the uv rect.
        /// </summary>
        public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
        {
            if (!CanPlay)
                return;

            Texture tex = mainTexture;

            if (tex == null)
                return;

            for (int i = 0; i < AnimationsNames.Count; i++)
            {
                var animWithGroup = AnimationsNames[i];
                if (animWithGroup.CurrentlyDisabled)
                    continue;

                var animation = animWithGroup.ReferencedAnimation;

                if (animation == null || animation.Frames.Count == 0)
                    continue;
                
                _currentDrawingFrame = animation.Frames[_currentFrameIndex];

                Rect outer = new Rect(_currentDrawingFrame.X, _currentDrawingFrame.Y, _currentDrawingFrame.Width, _currentDrawingFrame.Height);
                outer = NGUIMath.ConvertToTexCoords(outer, tex.width, tex.height);
                var uv = outer;

                Fill(verts, uvs, cols, outer, uv);
            }
            _currentDrawingFrame = null;
        }
    }
}
