/*
 * Delegate shapes for late-bound access: build an instance from an argument array, read or write a
 * member, or call a method.
 */
namespace Assets.Plugins.Runtime.Library.Extensions {
    public delegate T CtorInvoker<out T>(object[] parameters);
    public delegate TReturn MemberGetter<in TTarget, out TReturn>(TTarget target);
    /// <summary>
    /// The target is passed by ref so a setter can change a struct in place; ref parameters cannot
    /// be variant, so TTarget has no in.
    /// </summary>
    public delegate void MemberSetter<TTarget, in TValue>(ref TTarget target, TValue value);
    public delegate TReturn MethodCaller<in TTarget, out TReturn>(TTarget target, object[] args);
}
