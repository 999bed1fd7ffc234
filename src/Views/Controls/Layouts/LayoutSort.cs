/*
 * Base component for widget sort orders; subclasses return a Comparison<UIWidget>.
 */
using System;

using UnityEngine;

namespace Assets.Views.Controls.Layouts
{
    public abstract class LayoutSort : MonoBehaviour
    {
        public abstract Comparison<UIWidget> SortFunction { get; }
    }
}
