/*
 * Places one sprite tile of a grid map: Init reparents the sprite's transform under a container
 * and stores the tile size and index, then Set moves it to grid coordinates times that size.
 * Calling Set before Init leaves the size at zero, which puts the tile at the container origin.
 */
using Assets.ViewModel.Base.Controls.MainScene.Map;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Map.Controls
{
    public class GlobalMapTileView : MonoBehaviour
    {
        /// <summary>
        /// Custom view should contain SpriteRenderer in it in this field
        /// </summary>
        public SpriteRenderer SpriteTarget;

        public MapPosStruct CurrentMapPos { get; private set; }
        public int TileIndex { get; private set; }
        UnityEngine.Vector2 _tileSize;
        Transform _targeTransform;
        Transform Target
        {
            get { return _targeTransform ?? (_targeTransform = SpriteTarget.transform); }
        }

        public void Init(Transform parentContainer, Sprite tex, int tileIndex, Vector2 tileTargetSize)
        {
            if (SpriteTarget == null)
            {
                throw new System.InvalidOperationException("GlobalMapTileView misses SpriteTarget (SpriteRenderer)");
            }
            SpriteTarget.sprite = tex;
            Target.parent = parentContainer;
            Target.localScale = Vector3.one;
            Target.localPosition = Vector3.zero;
            _tileSize = tileTargetSize;

            TileIndex = tileIndex;
        }

        public void Set(MapPosStruct pos)
        {
            CurrentMapPos = pos;
            if (SpriteTarget == null)
            {
                return;
            }
            // Example: pos (3, 2) with a 256 by 128 tile size gives local position (768, 256). The
            // map position is stored even when SpriteTarget is missing.
            Target.localPosition = new UnityEngine.Vector3(pos.X * _tileSize.x,pos.Y*_tileSize.y);
        }

    }
}
