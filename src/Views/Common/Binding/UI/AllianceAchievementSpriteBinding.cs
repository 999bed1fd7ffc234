/*
 * Shows an alliance achievement icon on the attached UISprite from two int properties: a type id
 * read from Path and a level read from Level. NameHelper turns the pair into a sprite name.
 * RegisterPaths adds Level to the base paths and OnAwake checks the required references. Bind
 * subscribes both properties to OnChange, which reads whichever is present and redraws through
 * SetNewFrame.
 */
namespace Assets.Views.Common.Binding.UI
{
    using Assets.Views.Base.Common.Binding.Core;
    using Assets.ViewModel.Base.Common.Contextes.Core;
    using Assets.ViewModel.Base.Common.Misc;
    using Assets.Views.Common.Binding.Core;

    using UnityEngine;

    [RequireComponent(typeof(UISprite))]
    [AddComponentMenu("Braredex/Bindings/Alliance Achievement Sprite Binding")]
    public class AllianceAchievementSpriteBinding : NguiBinding
    {
        #region Fields

        /// <summary>
        /// Second path, read as an int achievement level; it is registered in RegisterPaths so it
        /// is resolved along with the base Path.
        /// </summary>
        public BindingPath Level;

        /// <summary>
        /// Must be assigned in the inspector; OnAwake throws if it is missing, so SetNewFrame can
        /// call it without a null check.
        /// </summary>
        public AllianceAchSpriteNameHelper NameHelper;

        /// <summary>
        /// When true, the sprite is resized to its atlas size after each change; when false, the
        /// widget keeps its current dimensions.
        /// </summary>
        public bool MakePixelPerfect = true;

        protected UISprite SpriteReceiver;

        private Property<int> _typeIdProperty;

        private Property<int> _achievementLevel;
        
        #endregion

        #region Overrides of NguiBinding

        protected override void RegisterPaths()
        {
            base.RegisterPaths();
            this.RegisterPath(ref Level);
        }

        protected override void OnAwake()
        {
            SpriteReceiver = gameObject.GetComponent<UISprite>();
            if (SpriteReceiver == null)
            {
                throw new System.NullReferenceException("SpriteReceiver == null");
            }
            if (NameHelper == null)
            {
                throw new System.NullReferenceException("AllianceAchSpriteNameHelper == NULL");
            }
        }

        protected override void Unbind()
        {
            base.Unbind();
            Unsubscribe(ref _typeIdProperty);
            this.Unsubscribe(ref _achievementLevel);
        }

        protected override void Bind()
        {
            _typeIdProperty = FindProperty<int>(Path);
            // If the type id is missing, the binding stops here, so the level is never subscribed
            // and no redraw is wired up.
            if (_typeIdProperty == null)
            {
                Debug.LogError("AllianceAchievementSpriteBinding: TypeId Property is not found", gameObject);
                return;
            }
            // A type change or a level change triggers a redraw.
            _typeIdProperty.OnChange += OnChange;

            this._achievementLevel = this.FindProperty<int>(this.Level);

            // A missing level is only logged; the type id stays subscribed and OnChange then uses
            // level 0.
            if (this._achievementLevel == null)
            {
                Debug.LogError("AllianceAchievementSpriteBinding: Level Property is not found", gameObject);
            }
            else
            {
                this._achievementLevel.OnChange += OnChange;
            }
        }

        protected override void OnChange()
        {
            // Missing properties fall back to 0, so a bound type id 3 with no level yields
            // GetSpriteName(3, 0).
            var typeId = 0;
            var level = 0;
            if (_typeIdProperty != null)
            {
                typeId = _typeIdProperty.Value;
            }

            if (this._achievementLevel != null)
            {
                level = this._achievementLevel.Value;
            }

            SetNewFrame(typeId, level);
            base.OnChange();
        }

        protected virtual void SetNewFrame(int typeId, int level)
        {
            string spriteName = NameHelper.GetSpriteName(typeId, level);
            SpriteReceiver.spriteName = spriteName;
            if (MakePixelPerfect)
            {
                this.SpriteReceiver.MakePixelPerfect();
            }
            else
            {
                // Only looks up the sprite data in the atlas for the new name, without resizing
                // the widget.
                this.SpriteReceiver.GetAtlasSprite();
            }
        }
        #endregion
    }
}
