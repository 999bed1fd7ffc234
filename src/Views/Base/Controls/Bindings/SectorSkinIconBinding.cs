/*
 * Shows a sector skin icon on a UISprite. The bound value is either a SectorSkinType or a plain
 * integer content id. The id indexes the global sector-skin sprite name list, and a preview suffix
 * is added when Preview is set. The atlas is the regular one if it holds that name, otherwise the
 * buyable one. Bind does nothing while the app model is inactive.
 */
using System;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using Assets.Views.Controls.Helpers;
using UnityEngine;

namespace Assets.Views.Base.Controls.Bindings
{
    [AddComponentMenu("Braredex/Bindings/Game/Sector Skin Icon Binding")]
    public class SectorSkinIconBinding : NguiBinding
    {
        #region fields

        /// <summary>
        /// Bind fills only one of these two: the typed skin first, then the integer.
        /// </summary>
        protected Property<int> ContentIdInt;
        protected Property<SectorSkinType> SectorSkinType;
        public Atlases AtlasesParams;

        protected UISprite SpriteReceiver;
        protected UIWidget Widget;

        public bool Preview = true;

        #endregion

        #region classes

        /// <summary>
        /// Serializable so both atlases can be assigned in the inspector.
        /// </summary>
        [Serializable]
        public class Atlases
        {
            public UIAtlas RegularSectorAtlas;
            public UIAtlas BuyableSectorAtlas;
        }

        #endregion

        #region protected methods

        protected override void OnAwake()
        {
            Widget = gameObject.GetComponent<UIWidget>();
            SpriteReceiver = gameObject.GetComponent<UISprite>();
            // Throws at awake if this object has no UISprite, so a misconfigured object fails
            // before any binding.
            if (SpriteReceiver == null)
                throw new NullReferenceException("SpriteReceiver == null");
        }

        protected override void Bind()
        {
            if (!Assets.Model.Base.AppModel.IsActive)
                return;

            var propertyValue = FindProperty(Path);
            if (propertyValue == null)
                return;

            // Short-circuits: when the property is a SectorSkinType, the integer lookup is not
            // tried.
            var found = PropertiesHelper.TryGetProperty(propertyValue, out SectorSkinType) ||
                        PropertiesHelper.TryGetProperty(propertyValue, out ContentIdInt);

            if (!found)
                return;

            propertyValue.OnChange += OnChange;
        }

        protected override void Unbind()
        {
            Unsubscribe(ref SectorSkinType);
            Unsubscribe(ref ContentIdInt);
        }

        protected override void OnChange()
        {
            // Stays -1 when neither property yields an id, and SetContentFrame rejects -1.
            var contentId = -1;

            // A null skin value falls through to the integer property, if there is one.
            if (SectorSkinType != null && SectorSkinType.Value != null)
            {
                contentId = SectorSkinType.Value.Id;
            }
            else if (ContentIdInt != null)
            {
                contentId = ContentIdInt.Read();
            }

            SetContentFrame(contentId);
            base.OnChange();
        }

        protected virtual void SetContentFrame(int contentId)
        {
            if (SpriteReceiver == null)
                return;

            var spriteNames = GlobalSpriteNamesList.GetIconsNames(GlobalSpriteNamesList.IconsListType.SectorSkins);

            // Ids outside the name list leave the sprite unchanged; with 5 names, id 5 is ignored.
            if (contentId < 0 || contentId >= spriteNames.Count)
                return;

            var chosenIconName = spriteNames[contentId];
            if (Preview)
            {
                chosenIconName += "_preview";
            }

            // The atlas changes only when both are set. The regular atlas wins if it holds the
            // sprite; otherwise the buyable one is used even without checking it. If either atlas
            // is unset, the sprite keeps its current atlas.
            if (AtlasesParams.RegularSectorAtlas != null && AtlasesParams.BuyableSectorAtlas != null)
            {
                SpriteReceiver.atlas = AtlasesParams.RegularSectorAtlas.GetSprite(chosenIconName) != null
                    ? AtlasesParams.RegularSectorAtlas
                    : AtlasesParams.BuyableSectorAtlas;
            }

            SpriteReceiver.spriteName = chosenIconName;

            var uiAtlasSprite = SpriteReceiver.GetAtlasSprite(); //this may force sprite to be updated
        }

        #endregion
    }
}
