using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Common.Binding.Utils
{
    /// <summary>
    /// Helpers of the bindings: localized formats, and components looked up by an interface they
    /// implement.
    /// </summary>
    public static class NguiUtils
    {
        private static readonly HashSet<UIWidget> HiddenWidgets = new HashSet<UIWidget>();

        /// <summary>
        /// A format may be a localization key; a text that is no key is its own format, so
        /// "{0}" stays "{0}".
        /// </summary>
        public static string LocalizeFormat(string format)
        {
            return string.IsNullOrEmpty(format) ? format : Localization.Get(format);
        }

        /// <summary>
        /// Components of the object and its children, inactive ones included, that implement T.
        /// </summary>
        public static T[] GetComponentsInChildrenAs<T>(this GameObject gameObject) where T : class
        {
            var result = new List<T>();
            foreach (var component in gameObject.GetComponentsInChildren<Component>(true))
            {
                var item = component as T;
                if (item != null)
                {
                    result.Add(item);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// The first component implementing T on the object or, going up, on its parents.
        /// </summary>
        public static T GetComponentInParentsAs<T>(this GameObject gameObject) where T : class
        {
            for (var current = gameObject.transform; current != null; current = current.parent)
            {
                foreach (var component in current.GetComponents<Component>())
                {
                    var item = component as T;
                    if (item != null)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Hides the widgets of the object and its children, or shows again those it hid; widgets
        /// switched off for other reasons stay off.
        /// </summary>
        public static void SetVisible(this GameObject gameObject, bool visible)
        {
            foreach (var widget in gameObject.GetComponentsInChildren<UIWidget>(true))
            {
                if (!visible && widget.enabled)
                {
                    widget.enabled = false;
                    HiddenWidgets.Add(widget);
                }
                else if (visible && HiddenWidgets.Remove(widget))
                {
                    widget.enabled = true;
                }
            }
        }
    }
}
