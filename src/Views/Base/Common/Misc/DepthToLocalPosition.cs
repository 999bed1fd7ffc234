using Assets.Views.Base.Controls.MainScene.Sector.Building;
using UnityEngine;

namespace Assets.Views.Base.Common.Misc
{
    public class DepthToLocalPosition : MonoBehaviour, IDepthProperty
    {
        public enum DepthToTypes
        {
            LocalPositionY
        }

        public int Depth
        {
            get
            {
                // The getter reads local Y, but the setter writes local Z. The two are scaled by
                // Factor, so a Factor of zero makes the getter divide by zero.
                return (int)(transform.localPosition.y / Factor);
            }
            set
            {
                transform.localPosition = new Vector3(
                        transform.localPosition.x, 
                        transform.localPosition.y, 
                        Factor * value);
            }
        }

        public DepthToTypes ModifyTo;
        public float Factor;
    }
}
