/*
 * Shows one empty tile of the global map, chosen by an emptiness id. Init and Start may arrive in
 * either order. Each sets its flag, and whichever comes second does the display work. Display
 * first tries the sprite data looked up by id in a static atlas. If the data or the atlas is
 * missing, it falls back to loading the bundle at that index of BundleNames. SetPosition places
 * the tile on a 300-unit grid.
 */
using System.Collections.Generic;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.Views.Base.Common.Misc;
using Assets.Views.Base.Common.Bundles;
using Assets.Views.Controls.Helpers;
using UnityEngine;

namespace  Assets.Views.Base.Controls.MainScene.Map.Controls
{
    public class GlobalMapEmptySpaceView : MonoBehaviour
    {
        public UISprite Target;
        public BundleLoader Loader;
        public List<string> BundleNames;
        GlobalSpritesList.SpriteData _data;

        private bool _inited;
        private bool _started;

        public MapPosStruct CurrentPosition
        {
            get; 
            private set;
        }

        public int EmptinessId
        {
            get; 
            private set;
        }

        public void Init(int emptinessId)
        {
            EmptinessId = emptinessId;
            _inited = true;
            
            if (Target != null)
            {
                var sprites = GlobalSpritesList.GetsSprites(GlobalSpritesList.SpritesType.GlobalMapEmptiness);
                if (sprites != null)
                {
                    _data = sprites[EmptinessId];
                }
            }
            if (_started)
            {
                // Covers Init arriving after Unity has already run Start, which would otherwise
                // have returned early.
                Start();
            }
        }

        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }

        protected void Start()
        {
            _started = true;
            if (!_inited)
            {
                return;
            }
            if (Target != null && _data != null)
            {
                var atlas = StaticAtlasesManager.Instance.GetAtlasBySpriteName(_data.FrameName);
                if (atlas != null)
                {
                    Target.atlas = atlas;
                    Target.spriteName = _data.FrameName;
                    Target.width = _data.Width;
                    Target.height = _data.Height;
                    // Clearing the data after use means a later Init must look it up again.
                    _data = null;
                    return;
                }
            }
            TryLoadFromBundle();
        }

        private void TryLoadFromBundle()
        {
            // An id out of range, a missing list or a null entry leaves the tile without graphics.
            if (EmptinessId < 0 || BundleNames == null || EmptinessId >= BundleNames.Count)
            {
                return;
            }
            var bundleName = BundleNames[EmptinessId];
            if (bundleName == null)
            {
                return;
            }
            Loader.BundleObjectName = bundleName;
            Loader.LoadOnDemand();
        }

        public void SetPosition(MapPosStruct pos)
        {
            CurrentPosition = pos;
            // Maps a grid cell to 300 units per cell plus a 450 offset, with z zero; cell (2, -1)
            // lands at (1050, 150).
            transform.localPosition = new Vector3(pos.X * 300 + 450, pos.Y * 300 + 450);
        }
    }
}
