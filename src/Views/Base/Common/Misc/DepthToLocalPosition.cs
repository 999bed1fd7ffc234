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
                // The getter and the setter both use local Z, as sector depth does. The two are
                // scaled by Factor, so a Factor of zero makes the getter divide by zero.
                return (int)(transform.localPosition.z / Factor);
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
