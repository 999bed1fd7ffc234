/*
 * Holds a per-child gap for LineLayout. When a child has this component, its Gap on the line's
 * axis is added before that child in place of the shared Gap.
 */
using Assets.Views.Common.Utils;

using UnityEngine;

namespace Assets.Views.Common.Layouts
{
    [AddComponentMenu("Braredex/UI/Layouts/Layout Gap")]
    public class LayoutGap : MonoBehaviour
    {
        ///////////////////////////////////////////////////////////////////////////////////////////////////
        #region Fields 

        [ObservableProperty(EditedCallbackName = "ExecuteLayout")]
        public Vector2 Gap;

        #endregion Fields
        ///////////////////////////////////////////////////////////////////////////////////////////////////
    }
}
