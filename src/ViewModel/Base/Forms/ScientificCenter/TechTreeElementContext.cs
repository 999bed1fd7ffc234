/*
 * Builds the view state of one cell in a technology tree. Set stores a tree element and resolves
 * its object type, which fills the id and name. Refresh copies the cell's connector parts and
 * finds the player's matching object, either in their technologies or among objects to buy.
 * SetLevelParams derives the level or drawing text, colour, availability and progress state. A
 * change in progress re-subscribes the cell, so the countdown text is refreshed only while
 * research runs.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.ViewModel.Base.Forms.ScientificCenter
{
    public class TechTreeElementContext : RefreshableContext
    {
        private TreeElement _dataElement;
        public readonly IntProperty TechId = new IntProperty();
        public readonly StringProperty Name = new StringProperty();
        public readonly StringProperty Level = new StringProperty();
        public readonly BoolProperty IsDataExists = new BoolProperty();
        public readonly BoolProperty IsDeveloped = new BoolProperty();
        public readonly IntProperty TextColorIndex = new IntProperty();
        public readonly BoolProperty IsAvailable = new BoolProperty();
        public readonly BoolProperty IsBlackCrystalElement =new BoolProperty();
        public readonly StringProperty Time = new StringProperty();
        public readonly BoolProperty ShowTime = new BoolProperty();
        public readonly BoolProperty IsInProgress = new BoolProperty();
        public readonly BoolProperty Left = new BoolProperty();
        public readonly BoolProperty Right = new BoolProperty();
        public readonly BoolProperty Top = new BoolProperty();
        public readonly BoolProperty Bottom = new BoolProperty();
        public readonly BoolProperty Square = new BoolProperty();
        public readonly BoolProperty ShortSimple = new BoolProperty();
        public readonly BoolProperty ShortExtended = new BoolProperty();
        public readonly BoolProperty Long = new BoolProperty();
        public readonly BoolProperty IsLongExtended = new BoolProperty();
        public readonly Property<Vector2> Coords = new Property<Vector2>();
        public readonly Property<Vector2> ShiftedCoords =new Property<Vector2>();
        private UserRef<Model.Base.Gameplay.Common.SceneObjects.SceneObject> _soRef = new UserRef<Model.Base.Gameplay.Common.SceneObjects.SceneObject>();
        /// <summary>
        /// Kept apart from _dataElement so that a failed type lookup does not wipe the last good
        /// type.
        /// </summary>
        private SceneObjectType _type;
        
        public SceneObjectType Type
        {
            get { return _type; }
            set
            {
                // Same or null values are ignored, so TechId and Name are only rewritten for a
                // new, non-null type.
                if (ReferenceEquals(_type, value))
                {
                    return;
                }
                if (value == null)
                {
                    return;
                }
                _type = value;
                SetTypeParams();
            }
        }

        protected override void Subscribe(UserReadContext user)
        {
            if (Type != null)
            {
                // The filter lets through only technology changes whose TypeId matches this cell's
                // type.
                Subscriber.Enable(user.Technologies.OnChanged, skill => skill.TypeId == Type.Id);
            }
            // The normalized refresh that drives the countdown is enabled only while research
            // runs; SetLevelParams re-subscribes when that state flips.
            if (IsInProgress == true)
            {
                Subscriber.EnableOnNormalized(user);
            }
        }

        public TechTreeElementContext Set(TreeElement dataElement)
        {
            _dataElement = dataElement;
            Type = StaticData.GetObjectType(_dataElement.TypeId);
            // The actual property updates wait for Refresh; returning this allows chaining after
            // construction.
            MarkAsDirty();
            return this;
        }

        protected override void Refresh(UserReadContext user)
        {
            if (_dataElement == null) return;
            Left.Set(PartUtils.IsExists(_dataElement.Elements, Part.Left));
            Right.Set(PartUtils.IsExists(_dataElement.Elements, Part.Right));
            Top.Set(PartUtils.IsExists(_dataElement.Elements, Part.Top));
            Bottom.Set(PartUtils.IsExists(_dataElement.Elements, Part.Bottom));
            Square.Set(PartUtils.IsExists(_dataElement.Elements, Part.Square));
            ShortSimple.Set(PartUtils.IsExists(_dataElement.Elements, Part.ShortSimple));
            ShortExtended.Set(PartUtils.IsExists(_dataElement.Elements, Part.ShortExtended));
            Long.Set(PartUtils.IsExists(_dataElement.Elements, Part.Long));
            IsLongExtended.Set(PartUtils.IsExists(_dataElement.Elements, Part.IsLongExtended));
            IsDataExists.Set(Type != null);
            // Cells with TypeId -1 are layout-only and never look up a scene object.
            IsDataExists.Set(_dataElement.TypeId != -1);
            if (IsDataExists)
            {
                // A technology the player doesn't own yet falls back to the buying object of the
                // same type, so unresearched cells still get level data.
                var so = user.Technologies[_dataElement.TypeId] ?? user.Buying.GetBuyingObject(StaticData.GetObjectType(_dataElement.TypeId));
                if (so != null) 
                {
                    _soRef.Set(user, so);
                    SetLevelParams(user);
                }
            }
            if (IsInProgress == true)
            {
                RefreshOnNormalized(user);
            }
        }

        protected override void RefreshOnNormalized(UserReadContext user)
        {
            var so = _soRef.Get(user);
            if (so == null || !so.ConstructionInfo.LeftTime.HasValue) return;
            var time = so.ConstructionInfo.LeftTime.Value;
            // Each field is padded to two digits, e.g. 1 hour 5 minutes 9 seconds shows as
            // "01:05:09".
            Time.Set(string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds));

        }

        private void SetTypeParams()
        {
            // While the app model is inactive, TechId and Name keep their previous values.
            if (!AppModel.IsActive) return;
            TechId.Set(_type.Id);
            Name.Set((string)_type.Name);
        }

        public void SetLevelParams(UserReadContext user)
        {
            var so = _soRef.Get(user);
            if (so == null) return;
            var drawing = user.Drawings.GetDrawingForTechnology(so.TypeId);
            var pCount = 0;
            var pCollected = 0;
            var drawingType = StaticData.GetDrawingForTechnology(so.TypeId);
            if (drawingType != null)
            {
                IsBlackCrystalElement.Set(drawingType.DrawingInfo.PricePerPart.BlackCrystals > 0);
                pCount = drawingType.DrawingInfo.PartsCount;
                pCollected = drawing == null ? 0 : drawing.DrawingInfo.PartsCollected;
            }
            // Drawing progress replaces the level text only for an unresearched technology that
            // needs parts, e.g. level 0, 10 parts, no drawing yet gives "0 of 10"; an existing
            // drawing with 0 parts collected falls back to the level text.
            var collectDrawings = so.Level == 0 && pCount > 0 && (drawing == null || drawing.DrawingInfo.PartsCollected > 0);
            Level.Set(collectDrawings ? Localizer.Instance.Localize("forms-techInfo-drawingsCount", pCollected ,pCount) : Localizer.Instance.Localize("forms-techInfo-level", so.Level , so.MaxLevel));
            IsDeveloped.Set(so.Level > 0);

            // 1 means fully upgraded, 2 means not researched, 0 means in between; for level 3 of 5
            // the result is 0, and level 0 of max 0 gives 1 because the max check comes first.
            TextColorIndex.Set(so.MaxLevel == so.Level ? 1 : so.Level == 0 ? 2 : 0);

            // The old value is captured before the update so a change can be detected below.
            var isInProgress = IsInProgress.Value;
            IsInProgress.Set(so.ConstructionInfo.IsInProgress);
            ShowTime.Set(IsInProgress.Value);
            // && binds tighter than ||, so a cell is available when it is unresearched with no
            // missing objects, or whenever it is in progress.
            IsAvailable.Set(so.Buyable.MissingObjects == null && so.Level == 0 || IsInProgress == true); 
            if (isInProgress != IsInProgress.Value)
            {
                // Subscribe only enables the normalized refresh while in progress, so the
                // subscriptions must be rebuilt whenever that state changes.
                MarkAsDirtyAndResubscribe();
            }
        }

        public void OnOpenCallback()
        {

        }
    }
}
