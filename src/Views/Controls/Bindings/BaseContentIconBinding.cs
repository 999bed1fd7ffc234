/*
 * Abstract base for icon bindings that build a sprite name from one bound property. Bind accepts
 * the property at Path as a SceneObjectType, an int id, a long id or a string name, trying them in
 * that order and keeping the first that fits. OnChange prefers a non-empty name, otherwise takes
 * an id, and passes it to SetContentFrame. SetContentFrame formats Template into the sprite name.
 * Subclasses can change Template before calling the base OnAwake, or override the SetContentFrame
 * overloads.
 */
namespace Assets.Views.Controls.Bindings
{    
    using Assets.Model.Base;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
    using Assets.Model.Base.Gameplay.Static;
    using Assets.ViewModel.Base.Common.Contextes.Core;
    using Assets.Views.Base.Common.Misc;
    using Assets.Views.Common.Binding.Core;
    using Assets.Views.Common.Binding.Core.Helpers;


    using UnityEngine;

    public abstract class BaseContentIconBinding : NguiBinding
    {
        #region Fields

        /// <summary>
        /// Sprite reference for manipulating
        /// </summary>
        protected UISprite SpriteReceiver;

        /// <summary>
        /// Binded content id in integer type
        /// </summary>
        protected Property<int> ContentIdInt;

        /// <summary>
        /// Binded content id in long type
        /// </summary>
        protected Property<long> ContentIdLong;

        protected Property<string> ContentNameString;

        /// <summary>
        /// Binded building type
        /// </summary>
        protected Property<SceneObjectType> SceneObjectType;

        protected UIWidget Widget;

        /// <summary>
        /// Composite format applied to the id or name; with the default, id 42 gives sprite 42,
        /// while a template such as b_{0} gives b_42.
        /// </summary>
        protected string Template = "{0}";

        protected bool GetSceneObjectTypeById;
        #endregion

        #region Methods

        /// <summary>
        /// Getting reference to object with widget and initialize it
        /// </summary>
        protected override void OnAwake()
        {
            // The widget may be null; only the sprite is required, and its absence throws.
            this.Widget = this.gameObject.GetComponent<UIWidget>();
            this.SpriteReceiver = this.gameObject.GetComponent<UISprite>();

            if (this.SpriteReceiver == null)
            {
                throw new System.NullReferenceException("SpriteReceiver == null");
            }
        }

        /// <summary>
        /// Bind to content id, by type or by id
        /// </summary>
        protected override void Bind()
        {
            // Nothing is bound while the app model is inactive, so the icon keeps whatever sprite
            // it already has.
            if (!AppModel.IsActive)
            {
                return;
            }
            var property = FindProperty(Path);

            if (property == null)
            {
                return;
            }

            // try to get building type if we can
            var eventInitializedFromBase = PropertiesHelper.TryGetProperty(property, out this.SceneObjectType);

            if (!eventInitializedFromBase)
            {
                // try to get content id as int
                eventInitializedFromBase = PropertiesHelper.TryGetProperty(property, out this.ContentIdInt);
                if (!eventInitializedFromBase)
                {
                    // try to get content id as long
                    eventInitializedFromBase = PropertiesHelper.TryGetProperty(property, out this.ContentIdLong);

                    if (!eventInitializedFromBase)
                    {
                        eventInitializedFromBase = PropertiesHelper.TryGetProperty(property, out this.ContentNameString);
                    }
                }
            }

            // When none of the four types fit, nothing is subscribed and the icon is never
            // updated.
            if (!eventInitializedFromBase)
            {
                return;
            }

            property.OnChange += OnChange;
        }

        /// <summary>
        /// Unsubscribing all binded values
        /// </summary>
        protected override void Unbind()
        {
            // unsubscribe binded values
            this.Unsubscribe(ref this.SceneObjectType);
            this.Unsubscribe(ref this.ContentIdInt);
            this.Unsubscribe(ref this.ContentIdLong);
            this.Unsubscribe(ref this.ContentNameString);
        }

        /// <summary>
        /// Find binded objects when some value was changed
        /// </summary>
        protected override void OnChange()
        {
            // A name wins only when it is non-empty; a null or empty name falls through to the id
            // path.
            if (ContentNameString != null && ContentNameString.Value != null && ContentNameString.Value.Length > 0)
            {
                this.SetContentFrame(ContentNameString.Value);
            }
            else
            {
                // -1 remains when no id property is bound or SceneObjectType holds null, and it is
                // formatted like any other id.
                long contentId = -1;

                if (this.SceneObjectType != null && this.SceneObjectType.Value != null)
                {
                    // The type's Id takes priority over the int and long ids.
                    contentId = this.SceneObjectType.Value.Id;
                }
                else
                {
                    if (this.ContentIdInt != null)
                    {
                        contentId = this.ContentIdInt.Value;
                    }
                    else if (this.ContentIdLong != null)
                    {
                        contentId = this.ContentIdLong.Value;
                    }
                }

                this.SetContentFrame(contentId);
            }
            this.BaseOnChange();
        }
        
        protected virtual void SetContentFrame(long contentId)
        {
            if (this.SpriteReceiver == null)
            {
                return;
            }
            this.SpriteReceiver.spriteName = string.Format(Template, contentId);
            // Looks up the new name in the atlas without changing the widget size.
            this.SpriteReceiver.GetAtlasSprite();
        }

        protected virtual void SetContentFrame(string contentName)
        {
            if (this.SpriteReceiver == null)
            {
                return;
            }
            this.SpriteReceiver.spriteName = string.Format(Template, contentName);
            this.SpriteReceiver.GetAtlasSprite();
        }

        #endregion
    }
}
