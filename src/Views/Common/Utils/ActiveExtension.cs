using UnityEngine;

namespace Assets.Views.Common.Utils
{
    public static class ActiveExtension
    {
        /// <summary>
        /// Gives IActivatingPreEvent components a pre-enable or pre-disable call before the
        /// object's active state actually changes.
        /// </summary>
        public static void SetActiveWithPreEvent(this GameObject thisObj, bool active)
        {
            if (thisObj.activeSelf == active)
                return;
            // When activating, inactive children are included, because they are the ones about to
            // be enabled.
            var components = thisObj.GetComponentsInChildren(typeof (IActivatingPreEvent), active);
            foreach (var component in components)
            {
                var target = component as IActivatingPreEvent;
                // The Equals(null) check catches destroyed Unity objects, which are not null as C#
                // references.
                if (target == null || target.Equals(null))
                {
                    continue;
                }
                if (active) 
                    target.OnPreEnable();
                else 
                    target.OnPreDisable();
            }
            thisObj.SetActive(active);
        }

    }
}
