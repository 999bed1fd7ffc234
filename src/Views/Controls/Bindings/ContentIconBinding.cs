/*
 * Shows an icon for a bound piece of game content by choosing the atlas, anchor and sprite name of
 * a UISprite on the same object. Bind accepts the Path property as a scene object type, a sector
 * skin type, an int id or a long id, and can also bind a level. OnChange resolves raw ids against
 * the static scene object and sector skin lists, then picks the content type, either the fixed
 * Type or one derived from the resolved object. It switches atlas and anchor for that type, then
 * SetContentFrame builds the sprite name from a per-type template, the id and the level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using Assets.Views.Common.Binding.UI;
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
    [AddComponentMenu("Braredex/Bindings/Game/Content Icon Binding")]
    public class ContentIconBinding : NguiBinding
    {
        #region Public properties
        public bool TransparentStrategy;

        /// <summary>
        /// Icon generation type
        /// </summary>
        public ContentType Type;

        /// <summary>
        /// Params for atlases, which have containing sprites
        /// </summary>
        public Atlases AtlasesParams;

        /// <summary>
        /// Anchors for icons
        /// </summary>
        public AnchorTargets AnchorTargetsObjects;

        /// <summary>
        /// Content type for current binding
        /// </summary>
        public ContentType CurrentContentType;

        /// <summary>
        /// Scene object level binding path
        /// </summary>
        public BindingPath Level;
        #endregion

        #region Protected properties
        /// <summary>
        /// Template of source file for content type 
        /// </summary>
        private readonly Dictionary<int, string> _templates = new Dictionary<int, string>
            {
                { (int)ContentType.Technology, "t_p_{0}" },
                { (int)ContentType.Building, "b_{0}" },
                { (int)ContentType.Troop, "u_{0}" },
                { (int)ContentType.SectorSkin, "s_{0}" }
            };

        /// <summary>
        /// Content identifier property if type of int
        /// </summary>
        protected Property<int> ContentIdInt;

        /// <summary>
        /// Content identifier property if type of long
        /// </summary>
        protected Property<long> ContentIdLong;

        /// <summary>
        /// Holds either the bound typed property or, for raw id bindings, a new property wrapping
        /// the type found for the id in OnChange.
        /// </summary>
        protected Property<SceneObjectType> SceneObjectType;
        /// <summary>
        /// Filled only when the bound value is a sector skin, or when a raw id matches no scene
        /// object type but does match a sector skin type.
        /// </summary>
        protected Property<SectorSkinType> SectorSkinType;

        /// <summary>
        /// Level if exist
        /// </summary>
        protected Property<int> SceleObjectLevel;

        /// <summary>
        /// Sprite, to which generated content icon
        /// </summary>
        protected UISprite Sprite;
        #endregion

        #region Nested types
        /// <summary>
        /// One atlas per content type; a null entry leaves the sprite's current atlas in place for
        /// that type.
        /// </summary>
        [Serializable]
        public class Atlases
        {
            public UIAtlas TechnologyAtlas;
            public UIAtlas SectorSkinAtlas;
            public UIAtlas TroopsAtlas;
            public UIAtlas BuildingAtlas;
        }

        /// <summary>
        /// Anchor targets per content type; a null entry leaves the sprite's anchoring untouched.
        /// </summary>
        [Serializable]
        public class AnchorTargets
        {
            public GameObject TechnologyWidget;
            public GameObject SectorSkinWidget;
            public GameObject TroopsWidget;
            public GameObject BuildingWidget;
        }

        /// <summary>
        /// Used both for the fixed Type and for the resolved CurrentContentType; only the non-Auto
        /// values have sprite name templates.
        /// </summary>
        public enum ContentType
        {
            /// <summary>
            /// Icon type must be determined by app
            /// </summary>
            Auto,

            /// <summary>
            /// Icons with type "Technology"
            /// </summary>
            Technology,

            /// <summary>
            /// Icons with type "Building"
            /// </summary>
            Building,

            /// <summary>
            /// Icons with type "Troop"
            /// </summary>
            Troop,

            /// <summary>
            /// Icons with type "SectorSkin"
            /// </summary>
            SectorSkin
        }

        protected enum BindType
        {
            SceneObjectType,
            SectorSkinType,
            ContentIdInt,
            ContentIdLong
        }
        #endregion

        #region Protected methods

        protected override void OnAwake()
        {
            // A missing sprite is only logged here; SetContentFrame returns early when Sprite is
            // null.
            Sprite = gameObject.GetComponent<UISprite>();
            if (Sprite == null)
            {
                Debug.LogWarning("ContentIconBinding.Bind - sprite is null");
            }
        }

        protected override void Bind()
        {
            // Nothing is bound while the app model is inactive, so no change will reach OnChange
            // until a later Bind succeeds.
            if (!Model.Base.AppModel.IsActive)
            {
                return;
            }
            // Looked up untyped so that TryGetProperty can test it against each supported value
            // type in turn.
            var baseProperty = FindProperty(Path);
            if (baseProperty == null)
            {
                return;
            }
            // The order of these checks sets the priority. A property that matches as a typed
            // object is used directly, and a raw id is only looked up (in OnChange) when no typed
            // match exists.
            if (baseProperty.TryGetProperty(out SceneObjectType))
            {
            }
            else if (baseProperty.TryGetProperty(out SectorSkinType))
            {
            }
            else if (baseProperty.TryGetProperty(out ContentIdInt))
            {
            }
            else if (baseProperty.TryGetProperty(out ContentIdLong))
            {
            }
            else
            {
                // A property of any other type leaves the binding without a subscription.
                return;
            }

            // The subscription is made on the base property, whichever typed view matched.
            baseProperty.OnChange += OnChange;

            // The level path is optional; without it level stays 0 in OnChange.
            if (Level == null || Level.Empty)
            {
                return;
            }
            var levelProperty = FindProperty(Level);
            // A level path that resolves to something other than an int property is ignored, as if
            // no level were set.
            if (levelProperty == null || !levelProperty.TryGetProperty(out SceleObjectLevel))
            {
                return;
            }
            levelProperty.OnChange += OnChange;
        }

        protected override void Unbind()
        {
            this.Unsubscribe(ref ContentIdInt);
            this.Unsubscribe(ref ContentIdLong);
            this.Unsubscribe(ref SceneObjectType);
            this.Unsubscribe(ref SectorSkinType);
            this.Unsubscribe(ref SceleObjectLevel);
        }

        protected override void RegisterPaths()
        {
            base.RegisterPaths();
            RegisterPath(ref Level);
        }

        protected override void OnChange()
        {
            // Defaults to -1 when the binding holds a typed object rather than a raw id; the typed
            // object's own Id replaces it further down.
            long contentId = -1;
            if (ContentIdInt != null)
            {
                contentId = ContentIdInt.Value;
            }
            else if (ContentIdLong != null)
            {
                contentId = ContentIdLong.Value;
            }
            // A raw id is matched first against scene object types and only then against sector
            // skin types. Both properties are rebuilt on each change, so a result from an earlier
            // id does not carry over. For example, an id found among scene object types sets
            // SceneObjectType and clears SectorSkinType.
            if (ContentIdInt != null || ContentIdLong != null)
            {
                var type = StaticData.Current.SceneObjectTypes.Find(x => x.Id == contentId);
                SceneObjectType = type != null ? new Property<SceneObjectType>(type) : null;
                var sectorSkinType = type == null
                    ? StaticData.Current.SectorSkinTypes.FirstOrDefault(x => x.Id == contentId)
                    : null;
                SectorSkinType = sectorSkinType != null ? new Property<SectorSkinType>(sectorSkinType) : null;
            }
            // A fixed Type overrides detection; Auto derives the type from the resolved scene
            // object's flags or from a sector skin.
            if (Type != ContentType.Auto)
            {
                CurrentContentType = Type;
            }
            else if (SceneObjectType != null && SceneObjectType.Value != null)
            {
                // A scene object that is none of technology, building or troop leaves
                // CurrentContentType at its earlier value.
                if (SceneObjectType.Value.IsTechnology)
                {
                    CurrentContentType = ContentType.Technology;
                }
                else if (SceneObjectType.Value.IsBuilding)
                {
                    CurrentContentType = ContentType.Building;
                }
                else if (SceneObjectType.Value.IsTroop)
                {
                    CurrentContentType = ContentType.Troop;
                }
            }
            else if (SectorSkinType != null && SectorSkinType.Value != null)
            {
                CurrentContentType = ContentType.SectorSkin;
            }
            else
            {
                // With Auto and nothing resolved, the sprite is left unchanged and base.OnChange
                // is not called.
                return;
            }

            // Prefers the resolved type's own Id, so bound typed objects and looked-up ids end up
            // with the same id.
            if (SceneObjectType != null && SceneObjectType.Value != null)
            {
                contentId = SceneObjectType.Value.Id;
            }
            else if (SectorSkinType != null && SectorSkinType.Value != null)
            {
                contentId = SectorSkinType.Value.Id;
            }

            // Auto has no case, so atlas and anchor stay as they are for it.
            switch (CurrentContentType)
            {
                case ContentType.Troop:
                    {
                        if (AtlasesParams.TroopsAtlas != null)
                        {
                            Sprite.atlas = AtlasesParams.TroopsAtlas;
                        }

                        if (AnchorTargetsObjects.TroopsWidget != null)
                        {
                            // All four anchor offsets are zero, so the sprite's edges follow the
                            // troop widget's edges.
                            Sprite.SetAnchor(AnchorTargetsObjects.TroopsWidget, 0, 0, 0, 0);
                        }
                        break;
                    }
                case ContentType.Technology:
                    {
                        if (AtlasesParams.TechnologyAtlas != null)
                        {
                            Sprite.atlas = AtlasesParams.TechnologyAtlas;
                        }

                        if (AnchorTargetsObjects.TechnologyWidget != null)
                        {
                            Sprite.SetAnchor(AnchorTargetsObjects.TechnologyWidget, 0, 0, 0, 0);
                        }
                        break;
                    }
                case ContentType.SectorSkin:
                    {
                        if (AtlasesParams.SectorSkinAtlas != null)
                        {
                            Sprite.atlas = AtlasesParams.SectorSkinAtlas;
                        }

                        if (AnchorTargetsObjects.SectorSkinWidget != null)
                        {
                            Sprite.SetAnchor(AnchorTargetsObjects.SectorSkinWidget, 0, 0, 0, 0);
                        }
                        break;
                    }
                case ContentType.Building:
                    {
                        if (AtlasesParams.BuildingAtlas != null)
                        {
                            Sprite.atlas = AtlasesParams.BuildingAtlas;
                        }

                        if (AnchorTargetsObjects.BuildingWidget != null)
                        {
                            Sprite.SetAnchor(AnchorTargetsObjects.BuildingWidget, 0, 0, 0, 0);
                        }
                        break;
                    }
            }

            // Level stays 0 unless a level property was bound.
            var level = 0;
            // For a bound sector skin no branch here applies, so contentId keeps the skin's Id set
            // above.
            if (SceneObjectType != null && SceneObjectType.Value != null)
            {
                contentId = SceneObjectType.Value.Id;
            }
            else if (ContentIdInt != null)
            {
                contentId = ContentIdInt.Value;
            }
            else if (ContentIdLong != null)
            {
                contentId = ContentIdLong.Value;
            }
            if (SceleObjectLevel != null)
            {
                level = SceleObjectLevel.Value;
            }
            SetContentFrame(contentId, level);

            base.OnChange();
        }

        /// <summary>
        /// Virtual so derived bindings can build the sprite name differently from the same id and
        /// level.
        /// </summary>
        protected virtual void SetContentFrame(long contentId, int level)
        {
            if (Sprite == null)
            {
                return;
            }
            // Auto is not a key in the templates, so the sprite is left as it is while the type
            // is unresolved.
            string template;
            // Auto is not a key in the templates, so the sprite stays as it is while the type is
            // unresolved.
            if (!_templates.TryGetValue((int)CurrentContentType, out template))
            {
                return;
            }
            // Troops with support parameters take a separate "_p" sprite variant; this reads the
            // scene object type resolved in OnChange.
            if (CurrentContentType == ContentType.Troop && SceneObjectType.Value.TroopsInfo.SupportParameters != null)
            {
                template = "u_{0}_p";
            }
            if (CurrentContentType == ContentType.Building)
            {
                // Level 0 gives an empty suffix, and level 3 gives "_3".
                var levelString = level == 0 ? string.Empty : string.Format("_{0}", level);
                Sprite.spriteName = string.Format(template, contentId, levelString);
            }
            else
            {
                Sprite.spriteName = string.Format(template, contentId);
            }
            // Looks up the newly named sprite in the currently assigned atlas.
            Sprite.GetAtlasSprite();
        }
        #endregion

    }
}
