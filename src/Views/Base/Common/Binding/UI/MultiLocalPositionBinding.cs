using System;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
    /// <summary>
    /// Do not use! comparison properties Types (Path: 'int', 'bool')
    /// </summary>
    [Obsolete("Not used", true)]
    public class MultiLocalPositionBinding : MultiVector3Binding
    {
        public Vector3 mul = Vector3.one;
        public Vector3 add = Vector3.zero;

        protected override void SetNewValue(Vector3 value)
        {
            // Each axis is computed as value * mul + add. For example, x = 2 with mul.x = 3 and
            // add.x = 1 gives 7.
            base.transform.localPosition = new Vector3(value.x * mul.x + add.x, value.y * mul.y + add.y, value.z * mul.z + add.z);
        }
    }
}
