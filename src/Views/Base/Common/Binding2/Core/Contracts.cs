/*
 * Delegate shapes that take the target instance as their first argument, plus interfaces that turn
 * a reflected MethodInfo into an invoker called with object arguments.
 */
namespace Assets.Views.Base.Common.Binding2.Core {
    public delegate void FourParamsInstanceDelegate<T, T1, T2, T3, T4>(
        T inst, T1 t1, T2 t2, T3 t3, T4 t4);

    public delegate void FiveParamsInstanceDelegate<T, T1, T2, T3, T4, T5>(
        T inst, T1 t1, T2 t2, T3 t3, T4 t4, T5 t5);

    /// <summary>
    /// Unlike the instance shapes, this one has no instance argument and its parameters are
    /// contravariant.
    /// </summary>
    public delegate void FiveParamsDelegate<in T1, in T2, in T3, in T4, in T5>(
        T1 t1, T2 t2, T3 t3, T4 t4, T5 t5);

    public interface IDelegateBase {
        /// <summary>
        /// Because of params, callers can pass the arguments one by one or as a prebuilt object
        /// array.
        /// </summary>
        object Invoke(object target, params object[] parameters);
    }

    public interface IDelegateFactory {
        IDelegateBase CreateDelegate(System.Reflection.MethodInfo method);
    }
}
