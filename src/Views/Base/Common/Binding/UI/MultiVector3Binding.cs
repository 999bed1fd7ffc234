using System;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
    /// <summary>
    /// Do not use! comparison properties Types (Path: 'int', 'bool')
    /// </summary>
    [Obsolete]
    public abstract class MultiVector3Binding : MultiValueBinding<Vector3>
    {
    }
}
