/*
 * Spins the object about its local Z axis by RotationSpeed degrees each frame, negated for Revers,
 * so the speed is per frame rather than per second.
 */
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
   public class UnitySpriteRotation : MonoBehaviour {
       public RotateDirection Direction;
       public float RotationSpeed = 0.2f;
       public enum RotateDirection
       {
           Normal,
           Revers
       }

       void Update () {
            transform.Rotate(0, 0, Direction == RotateDirection.Normal ? RotationSpeed : RotationSpeed * -1f);
        }
    }
}
