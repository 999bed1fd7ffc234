/*
 * Sets local scale per axis to value times mul plus add; e.g. value 2, mul 3, add 1 gives 7.
 */
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.ControlsEctensions
{
   public static class TransformExt
   {
      public static void SetNewLocalScale(this Transform transform, Vector3 value,
         Vector3 mul, Vector3 add)
      {
         transform.localScale = new Vector3(value.x*mul.x + add.x, value.y*mul.y + add.y, value.z*mul.z + add.z);
      }
   }
}
