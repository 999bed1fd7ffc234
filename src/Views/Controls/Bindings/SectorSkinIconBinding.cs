using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using Assets.Views.Controls.Helpers;
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
    /// <summary>
    /// Shows a sector skin icon from either a SectorSkinType property or a plain int content id.
    /// </summary>
    [AddComponentMenu("Braredex/Bindings/Game/Sector Skin Icon Binding")]
    public class SectorSkinIconBinding : NguiBinding
    {
        [System.Serializable]
        public class Atlases
        {
            public UIAtlas RegularSectorAtlas;
            public UIAtlas BuyableSectorAtlas;
        }

        public bool Preview = true;
        public Atlases AtlasesParams;

        protected Property<int> ContentIdInt;
        protected Property<SectorSkinType> SectorSkinType;

        protected UISprite SpriteReceiver;
        protected UIWidget Widget;

        #region Awake

        protected override void OnAwake()
        {
            Widget = gameObject.GetComponent<UIWidget>();
            SpriteReceiver = gameObject.GetComponent<UISprite>();
            if (SpriteReceiver == null)
            {
                // The binding cannot work without a UISprite on the same object, so it fails at
                // once.
                throw new System.NullReferenceException ("SpriteReceiver == null");
            }
        }
        #endregion

        #region Main Logic

        protected override void Bind()
        {
            if (!AppModel.IsActive)
                return;

            var targetProperty = FindProperty (Path);

            if (targetProperty == null)
            {
                return;
            }

            // The property is accepted as either type; SectorSkinType is tried first, and if
            // neither matches no handler is attached.
            if (!PropertiesHelper.TryGetProperty(targetProperty, out SectorSkinType) &&
                !PropertiesHelper.TryGetProperty(targetProperty, out ContentIdInt))
            {
                return;
            }

            targetProperty.OnChange += OnChange;
        }

        protected override void Unbind()
        {
            Unsubscribe(ref SectorSkinType);
            Unsubscribe(ref ContentIdInt);
        }

        protected override void OnChange()
        {
            // Stays -1 when nothing usable is bound, and SetContentFrame ignores that value.
            var targetworldObjectId = -1;

            if (SectorSkinType != null && SectorSkinType.Value != null)
            {
                targetworldObjectId = (int)GlobalMapSectorsHelper
                    .GetCustomSectorSkin (SectorSkinType.Value.Id);
            }
            else if (ContentIdInt != null)
            {
                targetworldObjectId = (int) ContentIdInt;
            }

            SetContentFrame(targetworldObjectId);
            base.OnChange();
        }

        protected virtual void SetContentFrame(int contentId)
        {
            if (SpriteReceiver == null)
            {
                return;
            }

            List<string> iconsNames = GlobalSpriteNamesList.GetIconsNames(GlobalSpriteNamesList.IconsListType.SectorSkins);
            // Ids outside the sector skin icon list leave the current sprite unchanged.
            if (contentId < 0 || contentId >= iconsNames.Count)
            {
                return;
            }

            var targetContentName = iconsNames[contentId];

            if (Preview)
                targetContentName += "_preview";

            // When both atlases are set, the regular atlas wins if it holds the sprite and the
            // buyable atlas is the fallback; otherwise the atlas already on the sprite is kept.
            if (AtlasesParams.RegularSectorAtlas != null && AtlasesParams.BuyableSectorAtlas != null)
            {
                SpriteReceiver.atlas = AtlasesParams.RegularSectorAtlas.GetSprite(targetContentName) != null
                    ? AtlasesParams.RegularSectorAtlas
                    : AtlasesParams.BuyableSectorAtlas;
            }

            SpriteReceiver.spriteName = targetContentName;
			SpriteReceiver.GetAtlasSprite ();
        }
        #endregion
    }
}
