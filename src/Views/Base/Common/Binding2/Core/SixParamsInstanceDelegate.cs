/*
 * Declares a generic void callback that takes an instance of type T followed by six further typed
 * arguments.
 */
using Assets.Views.Base.Common.Binding2.UIBlock;
using Assets.Views.Common.Binding.Core;

namespace Assets.Views.Base.Common.Binding2.Core
{
    public delegate void SixParamsInstanceDelegate<T, T1, T2, T3, T4, T5, T6>(T inst, T1 t1, T2 t2, T3 t3, T4 t4, T5 t5, T6 t6);
}
