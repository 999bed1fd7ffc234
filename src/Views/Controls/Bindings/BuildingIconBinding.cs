namespace Assets.Views.Controls.Bindings
{
    using System.Linq;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
    using Assets.Model.Base.Gameplay.Static;
    using Assets.ViewModel.Base.Common.Contextes.Core;
    using Assets.Views.Base.Common.Binding.Core;
    using Assets.Views.Base.Common.Misc;
    using Assets.Views.Common.Binding.Core;
    using Assets.Views.Common.Binding.Core.Helpers;

    using UnityEngine;

    [AddComponentMenu("Braredex/Bindings/Game/Building Icon Binding")]
    public class BuildingIconBinding : BaseContentIconBinding
    {
        #region Fields

        public BindingPath Level;

        protected Property<int> SceneObjectLevel;
        #endregion

        #region Methods

        /// <summary>
        /// Getting reference to object with widget and initialize it
        /// Setting default template
        /// </summary>
        protected override void OnAwake()
        {
            Template = "b_{0}"; 
            base.OnAwake();
        }

        /// <summary>
        /// Register paths for binding content id and for building level
        /// </summary>
        protected override void RegisterPaths()
        {
            base.RegisterPaths();
            this.RegisterPath(ref Level);
        }


        /// <summary>
        /// Bind to content id by type or by id
        /// </summary>
        protected override void Bind()
        {
            base.Bind();

            if (this.Level == null || this.Level.Empty)
            {
                return;
            }

            var property = FindProperty(Level);
            
            if (property == null)
            {
                return;
            }

            var eventInitializedFromBase = PropertiesHelper.TryGetProperty(property, out SceneObjectLevel);

            if (!eventInitializedFromBase)
            {
                return;
            }

            // The level property also redraws the icon, so changes to either the type or the level
            // refresh it.
            property.OnChange += OnChange;
        }        

        /// <summary>
        /// Unsubscribing all binded values
        /// </summary>
        protected override void Unbind()
        {
            base.Unbind();
            this.Unsubscribe(ref this.SceneObjectLevel);
        }

        /// <summary>
        /// Find binded objects when some value was changed
        /// and set frame for the building by its level
        /// </summary>
        protected override void OnChange()
        {         
            var level = 0;

            if (this.SceneObjectLevel != null)
            {
                level = this.SceneObjectLevel.Value;
            }

            // Overrides the base method, so the base Template and the name-string path are never
            // used by this class.
            this.SetContentFrame(level);
            this.BaseOnChange();
        }

        /// <summary>
        /// Set frame for the building by building type and level, or by id and level
        /// </summary>
        protected virtual void SetContentFrame(int level = 0)
        {        
            if (this.SpriteReceiver == null)
            {                
                return;
            }

            if (this.SceneObjectType == null && this.ContentIdInt == null)
            {
                return;
            }

            // Takes the type directly when bound, otherwise looks it up by int id in static data.
            // A long or string id alone never produces an icon here.
            var sceneObjectType = this.SceneObjectType != null ? this.SceneObjectType.Value : StaticData.Current.SceneObjectTypes.FirstOrDefault(t => t.Id == this.ContentIdInt.Value);

            // get player building type
            if (sceneObjectType == null)
            {                
                return;
            }

            // The frame name depends on the level, which is 0 when no level path is bound.
            var spriteName = sceneObjectType.GraphicsInfo.GetLevelInfo(level).FrameName;

            // The atlas is looked up from the sprite name, so icons from different atlases can
            // share one widget. An unknown name leaves the sprite untouched.
            var atlasObject = StaticAtlasesManager.Instance.GetAtlasBySpriteName(spriteName);
            if (atlasObject == null)
            {
                return;
            }

            this.SpriteReceiver.atlas = atlasObject;

            this.SpriteReceiver.spriteName = spriteName;
            this.SpriteReceiver.GetAtlasSprite();
        }

        #endregion
    }
}
