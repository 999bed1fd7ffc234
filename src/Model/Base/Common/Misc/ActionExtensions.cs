/*
 * Extension methods that invoke a delegate that may be null, with up to two arguments, and do
 * nothing when it is null.
 */
using System;

namespace Assets.Model.Base.Common.Misc
{
    public static class ActionExtensions
    {
        public static void NullSafeInvoke(this Action action)
        {
            // The delegate arrives as a parameter copy, so an event field passed in cannot turn
            // null between this check and the call.
            if (action != null)
            {
                action();
            }
        }

        public static void NullSafeInvoke<T>(this Action<T> action, T obj)
        {
            if (action != null)
            {
                action(obj);
            }
        }

        public static void NullSafeInvoke<T1, T2>(this Action<T1, T2> action, T1 obj1, T2 obj2)
        {
            if (action != null)
            {
                action(obj1, obj2);
            }
        }
    }
}
