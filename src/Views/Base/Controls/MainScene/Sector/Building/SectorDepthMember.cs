/*
 * Gives sector objects a draw depth and a z factor, applied together through
 * SectorBuildingDepthManager. Setting either property reapplies both through the overridable
 * UpdateDepth, which is also where the stored depth is recorded.
 */
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Sector.Building
{
    public abstract class SectorDepthMember : MonoBehaviour, IDepthProperty
    {
	    private int _depth;
        private float _zFactor = -2;

        public float ZFactor
        {
            get { return _zFactor; }
            set
            {
                _zFactor = value;
                // Reapplies the stored depth so a new z factor takes effect immediately.
                UpdateDepth(_depth);
            }
        }

        public int Depth
        {
            get { return _depth; }
            set
            {
                UpdateDepth(value);
            }
        }

        protected virtual void UpdateDepth(int depth)
        {
            _depth = depth;
            SectorBuildingDepthManager.SetSectorObjectDepth(gameObject, _depth, ZFactor, true, true);
        }
    }
}
