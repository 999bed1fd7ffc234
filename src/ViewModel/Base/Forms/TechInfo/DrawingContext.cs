using System;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.TechInfo
{
    public class DrawingContext: SimpleContext
    {
        private Action _onClickCallback;

        public readonly BoolProperty IsCollected = new BoolProperty();
        public readonly IntProperty PartNumber = new IntProperty();
        public readonly IntProperty BlackCrystalsCount = new IntProperty();
        public readonly IntProperty Count = new IntProperty();
        public readonly BoolProperty IsTechnologyLearned = new BoolProperty();
        public readonly BoolProperty HasParts = new BoolProperty();

        public readonly BoolProperty IsSelectable = new BoolProperty();
        public readonly BoolProperty IsSelected = new BoolProperty();

        public readonly Property<SceneObjectType> Type = new Property<SceneObjectType>();

        public readonly StringProperty IconUrl = new StringProperty();

        public DrawingContext()
        {

        }

        /// <summary>
        /// Refreshes this tile for reuse and returns it, so calls can be chained. A null type
        /// leaves the previous Type and IconUrl in place.
        /// </summary>
        public DrawingContext Set(SceneObjectType type, bool isCollected, int partNumber, int count, bool isLearned, bool isSelectable = false, Action onClickCallback = null)
        {
            if (Type.Value != type && type != null)
            {
                Type.Set(type);
            }
            if (type != null)
            {
                // The icon always comes from level 1's frame, so the type's LevelDictionary must
                // contain key 1.
                IconUrl.Set(type.GraphicsInfo.LevelDictionary[1].FrameName);
            }
            IsCollected.Set(isCollected);
            PartNumber.Set(partNumber);
            Count.Set(count);
            HasParts.Set(count > 0);
            IsTechnologyLearned.Set(isLearned);
            // A tile with no parts is never selectable, even if the caller asks for it.
            IsSelectable.Set(isSelectable && Count > 0);
            _onClickCallback = onClickCallback;

            return this;
        }

        /// <summary>
        /// The first click on a selectable, unselected tile only selects it. Later clicks, and any
        /// click on a non-selectable tile, open the detail popup. The callback runs in both cases,
        /// after that.
        /// </summary>
        public void OnClick()
        {
            if (!IsSelectable || IsSelected)
            {
                AppViewModel.Popups.Open(PopupType.DrawingsPopup, new DrawingsPopupContext.State
                {
                    TechSoType = Type.Value,
                    PartNumber = PartNumber,
                    Count = Count,
                    IsCollected = IsCollected,
                    HasDrawings = HasParts,
                    IsLearned = IsTechnologyLearned
                });
            }
            else
            {
                IsSelected.Set(true);
            }

            if (_onClickCallback != null)
            {
                _onClickCallback();
            }
        }

        public void GoTotechnology()
        {
            // Needs Type to have been set with a non-null type, otherwise Type.Value.Id throws.
            AppViewModel.Forms.Open(FormType.TechnologyInfoForm, new TechInfoContext.State(Type.Value.Id));
        }
    }
}
