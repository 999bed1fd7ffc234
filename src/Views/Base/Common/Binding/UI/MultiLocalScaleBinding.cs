using System;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
    /// <summary>
    /// Do not use! comparison properties Types (Path: 'int', 'bool')
    /// </summary>
    [Obsolete]
    public class MultiLocalScaleBinding : MultiVector3Binding
    {
        public Vector3 mul = Vector3.one;
        public Vector3 add = Vector3.zero;

        protected override void SetNewValue(Vector3 value)
        {
            // Each axis is computed as value * mul + add. With the defaults mul = one and add =
            // zero, the value passes through unchanged.
            base.transform.localScale = new Vector3(value.x * mul.x + add.x, value.y * mul.y + add.y, value.z * mul.z + add.z);
        }
    }
}
