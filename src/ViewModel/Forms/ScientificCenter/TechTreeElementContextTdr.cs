/*
 * View model for one cell of the tech tree. Set stores a TreeElement, resolves its type through
 * the Type setter (which fills id, name and icon), and marks the cell dirty. Refresh then works
 * out which connector arrows exist and whether their parent technologies are active. It finds the
 * user's technology, or else the matching buying object, and fills the level, drawing and progress
 * properties through SetLevelParams. Subscriptions listen for changes to this type's technology
 * and, only while the cell is in progress, for normalized ticks. SetLevelParams resubscribes
 * whenever the in-progress state flips, so that tick subscription is added or dropped.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Forms.TechInfo;
using UnityEngine;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Static.Data;

namespace Assets.ViewModel.Forms.ScientificCenter
{
    public class TechTreeElementContextTdr : RefreshableContext
    {
        /// <summary>
        /// Null until Set is called; Refresh does nothing before then.
        /// </summary>
        private TreeElement _dataElement;
        private SceneObjectType _type;

        public readonly BoolProperty IsTechData = new BoolProperty();
        public readonly IntProperty TechId = new IntProperty();
        public readonly StringProperty Name = new StringProperty();
        public readonly StringProperty Level = new StringProperty();
        public readonly StringProperty IconUrl = new StringProperty();
        public readonly BoolProperty IsInvented = new BoolProperty();
        public readonly BoolProperty IsReached = new BoolProperty();
        public readonly BoolProperty IsFullyUpgraded = new BoolProperty();
        public readonly BoolProperty IsDeveloped = new BoolProperty();
        public readonly IntProperty TextColorIndex = new IntProperty();
        public readonly BoolProperty IsAvailable = new BoolProperty();
        public readonly StringProperty DrawingsCount = new StringProperty();
        public readonly StringProperty Time = new StringProperty();
        public readonly BoolProperty ShowTime = new BoolProperty();
        public readonly StringProperty ProgressValue = new StringProperty();
        public readonly BoolProperty IsInProgress = new BoolProperty();
        public readonly FloatProperty StartValue = new FloatProperty();
        public readonly FloatProperty LeftTime = new FloatProperty();
        public readonly BoolProperty Left = new BoolProperty();
        public readonly BoolProperty Right = new BoolProperty();
        public readonly BoolProperty Top = new BoolProperty();
        public readonly BoolProperty Bottom = new BoolProperty();
        public readonly BoolProperty IsLeftActive = new BoolProperty();
        public readonly BoolProperty IsRightActive = new BoolProperty();
        public readonly BoolProperty IsTopActive = new BoolProperty();
        public readonly BoolProperty IsBottomActive = new BoolProperty();
        public readonly Property<Vector2> Coords = new Property<Vector2>();
        public readonly Property<Vector2> ShiftedCoords = new Property<Vector2>();

        /// <summary>
        /// Filled only in Refresh, when a matching object is found.
        /// </summary>
        private UserRef<SceneObject> _soRef = new UserRef<SceneObject>();

        public SceneObjectType Type
        {
            get { return _type; }
            set
            {
                // Null and identical assignments are ignored, so SetTypeParams runs only on a real
                // change.
                if (_type != value && value != null) 
                { 
                    _type = value;
                    SetTypeParams();
                }
            }
        }

        protected override void Subscribe(UserReadContext user)
        {
            if (Type != null)
            {
                // Only changes to this cell's own technology type trigger it.
                Subscriber.Enable(user.Technologies.OnChanged, (SceneObject skill) => skill.TypeId == Type.Id);
            }

            // IsInProgress is read at subscribe time, which is why SetLevelParams resubscribes
            // when it changes.
            if (IsInProgress)
            {
                Subscriber.EnableOnNormalized(user);
            }

        }

        public TechTreeElementContextTdr Set(TreeElement dataElement)
        {
            _dataElement = dataElement;
            Type = StaticData.GetObjectType(_dataElement.TypeId);
            MarkAsDirty();

            return this;
        }

        protected override void Refresh(UserReadContext user)
        {
            if (_dataElement == null)
            {
                return;
            }

            // Find returns the first arrow with this direction or null. The matching Active flag
            // is updated only when the arrow exists and otherwise keeps its previous value; the
            // same pattern repeats for each direction.
            var left = _dataElement.Arrows.Find(a => a.Direction == ArrowDirection.Left);
            Left.Set(null != left);

            if (Left)
            {
                IsLeftActive.Set(user.Technologies.HasActiveTechnology(left.ParentTypeId, 1));
            }

            var right = _dataElement.Arrows.Find(a => a.Direction == ArrowDirection.Right);
            Right.Set(null != right);

            if (Right)
            {
                IsRightActive.Set(user.Technologies.HasActiveTechnology(right.ParentTypeId, 1));
            }

            var top = _dataElement.Arrows.Find(a => a.Direction == ArrowDirection.Top);
            Top.Set(null != top);

            if (Top)
            {
                IsTopActive.Set(user.Technologies.HasActiveTechnology(top.ParentTypeId, 1));
            }

            var bottom = _dataElement.Arrows.Find(a => a.Direction == ArrowDirection.Bottom);
            Bottom.Set(null != bottom);

            if (Bottom)
            {
                IsBottomActive.Set(user.Technologies.HasActiveTechnology(bottom.ParentTypeId, 1));
            }

            IsTechData.Set(null != Type);
            // A TypeId of -1 means the cell carries no technology, and the object lookup is
            // skipped.
            IsTechData.Set(_dataElement.TypeId != -1);

            if (IsTechData)
            {
                SceneObject so = user.Technologies[_dataElement.TypeId];

                // Falls back to the buying object when the user has no technology entry for this
                // type.
                if (so == null)
                {
                    so = user.Buying.GetBuyingObject(StaticData.GetObjectType(_dataElement.TypeId));
                }

                if (so != null)
                {
                    // If neither lookup finds an object, _soRef keeps its previous object and the
                    // level properties are left untouched.
                    _soRef.Set(user, so);
                    SetLevelParams(user);
                }
            }

            // In-progress cells get their time text now instead of waiting for the next tick.
            if (IsInProgress)
            {
                RefreshOnNormalized(user);
            }
        }

        protected override void RefreshOnNormalized(UserReadContext user)
        {
            var sceneObject = _soRef.Get(user);
            if (sceneObject == null)
            {
                return;
            }

            if (sceneObject.ConstructionInfo.LeftTime != null)
            {
                var timeLeft = sceneObject.ConstructionInfo.LeftTime.Value;
                // Only the hour, minute and second components are used, so 1 day 2h 3m 4s shows as
                // "02:03:04".
                Time.Set(string.Format("{0:00}:{1:00}:{2:00}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds));

                var progress = sceneObject.ConstructionInfo.Progress;
                // A progress of 45 shows as "45%", and a null progress as empty text.
                ProgressValue.Set(progress != null ? progress + "%" : string.Empty);
            }
            else
            {
                ProgressValue.Set(string.Empty);
            }
        }

        private void SetTypeParams()
        {
            // While the model is inactive the type is stored but these properties stay unset; they
            // are not applied later unless the type changes again.
            if (!AppModel.IsActive)
            {
                return;
            }

            TechId.Set(_type.Id);
            Name.Set(_type.Name);
            // The icon always uses the level-1 frame, whatever the current level.
            IconUrl.Set(_type.GraphicsInfo.LevelDictionary[1].FrameName);
        }

        public void SetLevelParams(UserReadContext user)
        {
            var sceneObject = _soRef.Get(user);
            if (sceneObject == null)
            {
                return;
            }

            var drawingSo = user.Drawings.GetDrawingForTechnology(sceneObject.TypeId);
            var drawingTotalCount = 0;
            var drawingCurrentCount = 0;
            var drawingSot = StaticData.GetDrawingForTechnology(sceneObject.TypeId);

            if (drawingSot != null)
            {
                drawingTotalCount = drawingSot.DrawingInfo.PartsCount;
                drawingCurrentCount = drawingSo == null ? 0 : drawingSo.DrawingInfo.PartsCollected;
            }
            else
            {
                // Without a drawing type for this technology, every property below, in-progress
                // state included, is left unchanged.
                return;
            }

            // Shown as collected/total, for example "3/5".
            DrawingsCount.Set(drawingCurrentCount + "/" + drawingTotalCount);

            Level.Set(string.Format("{0} {1}/{2}",  Localizer.Instance.Localize("form-formTechnologyInfo_level"), sceneObject.Level, sceneObject.MaxLevel));

            IsDeveloped.Set(sceneObject.Level > 0);
            IsInvented.Set(sceneObject.Level > 0);
            IsFullyUpgraded.Set(sceneObject.MaxLevel == sceneObject.Level);

            // A max-level check comes first, so a fully upgraded technology gets 1, level 0 gets
            // 2, and anything in between gets 0.
            if (sceneObject.MaxLevel == sceneObject.Level)
            {
                TextColorIndex.Set(1);
            }
            else if (sceneObject.Level == 0)
            {
                TextColorIndex.Set(2);
            }
            else
            {
                TextColorIndex.Set(0);
            }


            // The previous value lets the code below detect a change in in-progress state.
            var wasInProgress = IsInProgress.Value;
            IsInProgress.Set(sceneObject.ConstructionInfo.IsInProgress);
            ShowTime.Set(IsInProgress.Value);

            IsReached.Set(sceneObject.Buyable.Status == BuyableStatus.ObjectNotBuyable || IsInvented || IsInProgress);
            if (sceneObject.ConstructionInfo.LeftTime != null && sceneObject.ConstructionInfo.Progress != null)
            {
                // The percentage becomes a fraction; a progress of 37 gives 0.37.
                StartValue.Set((int)sceneObject.ConstructionInfo.Progress / 100.0f);
                LeftTime.Set((float)sceneObject.ConstructionInfo.LeftTime.Value.TotalSeconds);
            }
            else
            {
                StartValue.Set(0);
                // Without timing data the bar starts at 0 with an infinite time left.
                LeftTime.Set(float.PositiveInfinity);
            }
            // This evaluates as (no missing objects and level 0) or in progress.
            IsAvailable.Set(sceneObject.Buyable.MissingObjects == null && sceneObject.Level == 0 || IsInProgress);
            
            
            if (wasInProgress != IsInProgress.Value)
            {
                // Resubscribes so the normalized-tick subscription matches the new in-progress
                // state.
                MarkAsDirtyAndResubscribe();
            }
        }

        public void OnOpenCallback()
        {
            // Only cells whose TechId is not -1 open the info form, which is flagged as opened
            // from the tech tree.
            if (TechId != -1)
            {
                AppViewModel.Forms.Open(FormType.TechnologyInfoForm, new TechInfoContext.State(Type) {FromTechTree = true});
            }
        }
    }
}
