/*
 * Turns a reflected method into a reusable wrapper whose Invoke takes the target and the arguments
 * as plain objects, and lets serialized references call a method chosen by name. DelegateFactory
 * picks a wrapper class by whether the method is static, by its return type and by its parameter
 * count. Each instance wrapper builds a strongly typed open-instance delegate once, in its
 * constructor, through a generic helper, then wraps it in a lambda that casts every object
 * argument back to its declared type. MethodReferenceOf<T> stores the target, the method name and
 * a precomputed key. On Invoke it fetches or builds the wrapper through DelegatesCashe, keyed by
 * name and the target's runtime type, then calls it.
 */
using System;
using System.Reflection;
using Assets.Plugins.Runtime.Library.Extensions;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.Core
{
    public class DelegateFactory : IDelegateFactory
    {
        /// <summary>
        /// Static methods with zero to seven parameters get a static wrapper, whatever their return
        /// type. Instance methods are wrapped only when they return void and take zero to six
        /// parameters. Any other count logs an error and yields null, and a non-void instance
        /// method yields null with no log, so callers must handle a null result.
        /// </summary>
        public IDelegateBase CreateDelegate(MethodInfo method)
        {
            // static methods
            var paramsLength = method.GetParameters().Length;
            // This check runs before the return type is looked at, so a static method never
            // reaches the instance switch below.
            if(method.IsStatic)
            {
                switch (paramsLength)
                {
                    case 0:
                        return new StaticActionWithoutParams(method);
                    case 1:
                        return new StaticActionWithOneParam(method);
                    case 2:
                        return new StaticActionWithTwoParams(method);
                    case 3:
                        return new StaticActionWithThreeParams(method);
                    case 4:
                        return new StaticActionWithFourParams(method);
                    case 5:
                        return new StaticActionWithFiveParams(method);
                    case 6:
                        return new StaticActionWithSixParams(method);
                    case 7:
                        return new StaticActionWithSevenParams(method);
                    default:
                        Debug.LogError(string.Format("Static unsupported delegate with args count: {0}", paramsLength));
                        return null;
                }
            }

            // The instance helpers build delegates that return nothing, so Delegate.CreateDelegate
            // could not bind a method with a result to them; those methods fall through to the
            // final null.
            if (method.ReturnType == typeof(void))
            {
                switch (paramsLength)
                {
                    case 0:
                        return new ActionWithoutParams(method);
                    case 1:
                        return new ActionWithOneParam(method);
                    case 2:
                        return new ActionWithTwoParams(method);
                    case 3:
                        return new ActionWithThreeParams(method);
                    case 4:
                        return new ActionWithFourParams(method);
                    case 5:
                        return new ActionWithFiveParams(method);
                    case 6:
                        return new ActionWithSixParams(method);
                    default:
                        Debug.LogError(string.Format("Instance unsupported delegate with args count: {0}", paramsLength));
                        return null;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Wraps a parameterless void instance method; the parameters passed to Invoke are ignored and
    /// the result is always null.
    /// </summary>
    public class ActionWithoutParams : DelegateBase
    {
        readonly Action<object> _inner;

        public ActionWithoutParams(MethodInfo method)
        {
            // All the reflection work happens here once, so each later Invoke costs one delegate
            // call and one cast.
            _inner = MagicMethod(method);
        }

        public override object Invoke(object target, params object[] parameters)
        {
            _inner(target);
            return null;
        }

        protected override int MethodParamsCount
        {
            get { return 0; }
        }

        /// <summary>
        /// Bridges from a runtime Type to a generic type argument. It finds the private static
        /// generic helper by its name string, closes it over the method's declaring type with
        /// MakeGenericMethod, and invokes it to get the already wrapped delegate. Renaming
        /// MagicMethodHelper breaks the string lookup. A struct declaring type violates the class
        /// constraint, and MakeGenericMethod then throws ArgumentException.
        /// </summary>
        static Action<object> MagicMethod(MethodInfo method)
        {
            var magic = typeof(ActionWithoutParams).GetMethod(
                "MagicMethodHelper",
                BindingFlags.Static | BindingFlags.NonPublic);
            var magicMethod = magic.MakeGenericMethod(method.DeclaringType);
            // Null is passed as the instance because the helper is static.
            var result = magicMethod.Invoke(null, new object[] { method });
            return (Action<object>)result;
        }

        /// <summary>
        /// Delegate.CreateDelegate with no bound target makes an open-instance delegate whose first
        /// argument becomes this, so one delegate serves every instance of TTarget. The lambda
        /// casts the object target back, and a target of another type throws InvalidCastException
        /// at call time.
        /// </summary>
        static Action<object> MagicMethodHelper<TTarget>(MethodInfo method) where TTarget : class
        {
            var sure = (Action<TTarget>)Delegate.CreateDelegate(typeof(Action<TTarget>), method);
            Action<object> ret =
                target =>
                sure((TTarget)target);
            return ret;
        }
    }

    public class ActionWithOneParam : DelegateBase
    {
        readonly Action<object, object> _inner;

        public ActionWithOneParam(MethodInfo method)
        {
            _inner = MagicMethod(method);
        }

        /// <summary>
        /// Returns null without calling anything when no delegate was built. The argument list
        /// comes from the base GetParameters and is read from index 0.
        /// </summary>
        public override object Invoke(object target, params object[] parameters)
        {
            if (_inner == null)
                return null;
            var p = GetParameters(parameters);
            _inner(target, p[0]);
            return null;
        }

        protected override int MethodParamsCount
        {
            get { return 1; }
        }

        static Action<object, object> MagicMethod(MethodInfo method)
        {
            var magic = typeof(ActionWithOneParam).GetMethod(
                "MagicMethodHelper",
                BindingFlags.Static | BindingFlags.NonPublic);
            // The helper is closed over the declaring type and then the first parameter's type.
            // For example, void Move(float) declared on Player gives MagicMethodHelper<Player,
            // float>.
            var magicMethod = magic.MakeGenericMethod(method.DeclaringType, method.GetParameters()[0].ParameterType);
            var result = magicMethod.Invoke(null, new object[] { method });
            return (Action<object, object>)result;
        }

        /// <summary>
        /// Casting param to TParam unboxes value types. Passing null where TParam is a value type
        /// throws NullReferenceException, and a boxed int passed for a float parameter throws
        /// InvalidCastException instead of converting.
        /// </summary>
        static Action<object, object> MagicMethodHelper<TTarget, TParam>(MethodInfo method) where TTarget : class
        {
            var sure = (Action<TTarget, TParam>)Delegate.CreateDelegate(typeof(Action<TTarget, TParam>), method);
            Action<object, object> ret =
                (target, param) =>
                sure((TTarget)target, (TParam)param);
            return ret;
        }
    }

    public class ActionWithTwoParams : DelegateBase
    {
        readonly Action<object, object, object> _inner;

        public ActionWithTwoParams(MethodInfo method)
        {
            _inner = MagicMethod(method);
        }

        public override object Invoke(object target, params object[] parameters)
        {
            if (_inner == null)
                return null;
            var p = GetParameters(parameters);
            _inner(target, p[0], p[1]);
            return null;
        }

        protected override int MethodParamsCount
        {
            get { return 2; }
        }

        static Action<object, object, object> MagicMethod(MethodInfo method)
        {
            var magic = typeof(ActionWithTwoParams).GetMethod(
                "MagicMethodHelper",
                BindingFlags.Static | BindingFlags.NonPublic);
            var methodParams = method.GetParameters();
            // Parameter types go in declaration order, matching the order of the casts in the
            // helper and of p[0], p[1] in Invoke.
            var magicMethod = magic.MakeGenericMethod(method.DeclaringType,
                methodParams[0].ParameterType, methodParams[1].ParameterType);
            var result = magicMethod.Invoke(null, new object[] { method });
            return (Action<object, object, object>)result;
        }

        static Action<object, object, object> MagicMethodHelper<TTarget, TParam1, TParam2>(MethodInfo method) where TTarget : class
        {
            var sure = (Action<TTarget, TParam1, TParam2>)Delegate.CreateDelegate(typeof(Action<TTarget, TParam1, TParam2>), method);
            Action<object, object, object> ret =
                (target, param1, param2) =>
                sure((TTarget)target, (TParam1)param1, (TParam2)param2);
            return ret;
        }
    }

    public class ActionWithThreeParams : DelegateBase
    {
        readonly Action<object, object, object, object> _inner;

        public ActionWithThreeParams(MethodInfo method)
        {
            _inner = MagicMethod(method);
        }

        public override object Invoke(object target, params object[] parameters)
        {
            if (_inner == null)
                return null;
            var p = GetParameters(parameters);
            // Reads p[0] to p[2], so the list from GetParameters must hold at least three items or
            // the indexing throws.
            _inner(target, p[0], p[1], p[2]);
            return null;
        }

        protected override int MethodParamsCount
        {
            get { return 3; }
        }

        static Action<object, object, object, object> MagicMethod(MethodInfo method)
        {
            var magic = typeof(ActionWithThreeParams).GetMethod(
                "MagicMethodHelper",
                BindingFlags.Static | BindingFlags.NonPublic);
            var methodParams = method.GetParameters();
            // Same pattern as the two-parameter wrapper, with one more type argument per
            // parameter.
            var magicMethod = magic.MakeGenericMethod(method.DeclaringType,
                methodParams[0].ParameterType, methodParams[1].ParameterType, methodParams[2].ParameterType);
            var result = magicMethod.Invoke(null, new object[] { method });
            return (Action<object, object, object, object>)result;
        }

        static Action<object, object, object, object> MagicMethodHelper<TTarget, TParam1, TParam2, TParam3>(MethodInfo method) where TTarget : class
        {
            var sure = (Action<TTarget, TParam1, TParam2, TParam3>)Delegate.CreateDelegate(typeof(Action<TTarget, TParam1, TParam2, TParam3>), method);
            Action<object, object, object, object> ret =
                (target, param1, param2, param3) =>
                sure((TTarget)target, (TParam1)param1, (TParam2)param2, (TParam3)param3);
            return ret;
        }
    }

    public class ActionWithFourParams : DelegateBase
    {
        /// <summary>
        /// Typed as FourParamsInstanceDelegate, which takes the target and then four arguments; it
        /// is built and called the same way as the smaller wrappers.
        /// </summary>
        readonly FourParamsInstanceDelegate<object, object, object, object, object> _inner;

        public ActionWithFourParams(MethodInfo method)
        {
            _inner = MagicMethod(method);
        }

        public override object Invoke(object target, params object[] parameters)
        {
            if (_inner == null)
                return null;
            var p = GetParameters(parameters);
            // Needs at least four items from GetParameters; the fifth and later items, if any, are
            // not passed.
            _inner(target, p[0], p[1], p[2], p[3]);
            return null;
        }

        protected override int MethodParamsCount
        {
            get { return 4; }
        }

        static FourParamsInstanceDelegate<object, object, object, object, object> MagicMethod(MethodInfo method)
        {
            var magic = typeof(ActionWithFourParams).GetMethod(
                "MagicMethodHelper",
                BindingFlags.Static | BindingFlags.NonPublic);
            var methodParams = method.GetParameters();
            var magicMethod = magic.MakeGenericMethod(method.DeclaringType,
                methodParams[0].ParameterType, methodParams[1].ParameterType, methodParams[2].ParameterType,
                methodParams[3].ParameterType);
            var result = magicMethod.Invoke(null, new object[] { method });
            return (FourParamsInstanceDelegate<object, object, object, object, object>)result;
        }

        static FourParamsInstanceDelegate<object, object, object, object, object> MagicMethodHelper<TTarget, TParam1, TParam2, TParam3, TParam4>(MethodInfo method) where TTarget : class
        {
            // The delegate type is closed over the target and the four parameter types, in the
            // same order that MagicMethod supplied them.
            var sure = (FourParamsInstanceDelegate<TTarget, TParam1, TParam2, TParam3, TParam4>)Delegate.CreateDelegate(
                typeof(FourParamsInstanceDelegate<TTarget, TParam1, TParam2, TParam3, TParam4>), method);
            FourParamsInstanceDelegate<object, object, object, object, object> ret =
                (target, param1, param2, param3, param4) =>
                sure((TTarget)target, (TParam1)param1, (TParam2)param2, (TParam3)param3, (TParam4)param4);
            return ret;
        }
    }

    public class ActionWithFiveParams : DelegateBase
    {
        readonly FiveParamsInstanceDelegate<object, object, object, object, object, object> _inner;

        public ActionWithFiveParams(MethodInfo method)
        {
            _inner = MagicMethod(method);
        }

        public override object Invoke(object target, params object[] parameters)
        {
            if (_inner == null)
                return null;
            var p = GetParameters(parameters);
            // Reads p[0] to p[4], so at least five items are needed or the indexing throws.
            _inner(target, p[0], p[1], p[2], p[3], p[4]);
            return null;
        }

        protected override int MethodParamsCount
        {
            get { return 5; }
        }

        static FiveParamsInstanceDelegate<object, object, object, object, object, object> MagicMethod(MethodInfo method)
        {
            var magic = typeof(ActionWithFiveParams).GetMethod(
                "MagicMethodHelper",
                BindingFlags.Static | BindingFlags.NonPublic);
            var methodParams = method.GetParameters();
            var magicMethod = magic.MakeGenericMethod(method.DeclaringType,
                methodParams[0].ParameterType, methodParams[1].ParameterType, methodParams[2].ParameterType,
                methodParams[3].ParameterType, methodParams[4].ParameterType);
            var result = magicMethod.Invoke(null, new object[] { method });
            return (FiveParamsInstanceDelegate<object, object, object, object, object, object>)result;
        }

        static FiveParamsInstanceDelegate<object, object, object, object, object, object> MagicMethodHelper<TTarget, TParam1, TParam2, TParam3, TParam4, TParam5>(MethodInfo method) where TTarget : class
        {
            var sure = (FiveParamsInstanceDelegate<TTarget, TParam1, TParam2, TParam3, TParam4, TParam5>)Delegate.CreateDelegate(
                typeof(FiveParamsInstanceDelegate<TTarget, TParam1, TParam2, TParam3, TParam4, TParam5>), method);
            FiveParamsInstanceDelegate<object, object, object, object, object, object> ret =
                (target, param1, param2, param3, param4, param5) =>
                sure((TTarget)target, (TParam1)param1, (TParam2)param2, (TParam3)param3, (TParam4)param4, (TParam5)param5);
            return ret;
        }
    }

    public class ActionWithSixParams : DelegateBase
    {
        readonly SixParamsInstanceDelegate<object, object, object, object, object, object, object> _inner;

        public ActionWithSixParams(MethodInfo method)
        {
            _inner = MagicMethod(method);
        }

        public override object Invoke(object target, params object[] parameters)
        {
            if (_inner == null)
                return null;
            var p = GetParameters(parameters);
            // Reads p[0] to p[5]; six is the most any instance wrapper passes, which matches the
            // factory's highest instance case.
            _inner(target, p[0], p[1], p[2], p[3], p[4], p[5]);
            return null;
        }

        protected override int MethodParamsCount
        {
            get { return 6; }
        }

        static SixParamsInstanceDelegate<object, object, object, object, object, object, object> MagicMethod(MethodInfo method)
        {
            var magic = typeof(ActionWithSixParams).GetMethod(
                "MagicMethodHelper",
                BindingFlags.Static | BindingFlags.NonPublic);
            var methodParams = method.GetParameters();
            var magicMethod = magic.MakeGenericMethod(method.DeclaringType,
                methodParams[0].ParameterType, methodParams[1].ParameterType, methodParams[2].ParameterType,
                methodParams[3].ParameterType, methodParams[4].ParameterType, methodParams[5].ParameterType);
            var result = magicMethod.Invoke(null, new object[] { method });
            return (SixParamsInstanceDelegate<object, object, object, object, object, object, object>)result;
        }

        /// <summary>
        /// MagicMethod above must supply seven type arguments in order: the declaring type, then
        /// one per parameter. The casts follow the same rules as in the one-parameter case.
        /// </summary>
        static SixParamsInstanceDelegate<object, object, object, object, object, object, object> MagicMethodHelper<TTarget, TParam1, TParam2, TParam3, TParam4, TParam5, TParam6>(MethodInfo method) where TTarget : class
        {
            var sure = (SixParamsInstanceDelegate<TTarget, TParam1, TParam2, TParam3, TParam4, TParam5, TParam6>)Delegate.CreateDelegate(
                typeof(SixParamsInstanceDelegate<TTarget, TParam1, TParam2, TParam3, TParam4, TParam5, TParam6>), method);
            SixParamsInstanceDelegate<object, object, object, object, object, object, object> ret =
                (target, param1, param2, param3, param4, param5, param6) =>
                sure((TTarget)target, (TParam1)param1, (TParam2)param2, (TParam3)param3, (TParam4)param4, (TParam5)param5, (TParam6)param6);
            return ret;
        }
    }

    /// <summary>
    /// A serializable reference to a method on a T, chosen by name. Its fields are hidden in the
    /// inspector and hold the target, the method name, the extension flag and the cache key
    /// computed by the Name setter.
    /// </summary>
    [Serializable]
    public class MethodReferenceOf<T> : ReceiverBase where T : class
	{
        [HideInInspector, SerializeField]
		T _target;
        [HideInInspector,SerializeField]
        string _name;
        [HideInInspector,SerializeField]
        bool _isExtension;
        /// <summary>
        /// The key is serialized so it survives deserialization, which assigns fields directly
        /// without running the Name setter.
        /// </summary>
        [HideInInspector, SerializeField]
        int _delegateHash;

        public MethodReferenceOf()
        {
        }

		/// <summary>
		/// Assigns through the Name property, not the field, so the cache key is computed.
		/// </summary>
		public MethodReferenceOf(T target, string fieldName)
		{
			_target = target;
			Name = fieldName;
		}

        /// <summary>
        /// Both accessors are empty: handlers added here are dropped and never called.
        /// </summary>
        public override event EventDelegate.Callback OnControlChange
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Changing the target leaves the key unchanged, because Invoke mixes in the target's type
        /// separately on each call.
        /// </summary>
        public T Target
		{
			get { return _target; }
			set { _target = value; }
		}

		public string Name
		{
			get { return _name; }
			set { 
				_name = value;
                // The key combines T's short type name with the method name as h(T)*397 ^ h(name),
                // in unchecked int arithmetic that wraps on overflow. With h(T)=10 and h(name)=3
                // the key is 3970 ^ 3 = 3969. Invoke mixes in the target's runtime type, so methods
                // of one name on different components get their own delegates. Assigning null
                // throws at _name.GetHashCode().
                _delegateHash = typeof (T).Name.GetHashCode();
			    _delegateHash = (_delegateHash*397) ^ _name.GetHashCode();
			}
		}

		/// <summary>
		/// When set, Invoke calls the wrapper with no instance and passes the target as the first
		/// argument.
		/// </summary>
		public bool IsExtensionMethod
		{
			get { return _isExtension; }
			set { _isExtension = value; }
		}

		/// <summary>
		/// Clears only the target and the name; the extension flag and the cache key keep their
		/// values.
		/// </summary>
		public override void Reset()
		{
			_target = null;
			_name = null;
		}

        public override object GetTarget()
        {
            return Target;
        }

		/// <summary>
		/// Forwards every received value straight to Invoke as a method argument.
		/// </summary>
		public override void Receive(params object[] parameters)
		{
			Invoke(parameters);
		}

		/// <summary>
		/// A method reference holds no value to read, so this is always null.
		/// </summary>
		public override object GetReceiverValue()
		{
            return null;
		}

		public override string ToString ()
		{
            return ToString(_target, Name);
		}

        /// <summary>
        /// Builds a short label from the runtime type name, with the namespace removed. A
        /// UnityEngine.GameObject target with property Jump gives GameObject.Jump, and an empty
        /// property gives GameObject.[method]. A type name with no dot, where the index is -1, is
        /// kept whole. A null component gives null.
        /// </summary>
        public static string ToString(T comp, string property)
	    {
            if (comp != null)
            {
                var name = comp.GetType().ToString();
                int lastIndex = name.LastIndexOf('.');
                if (lastIndex > 0)
                {
                    name = name.Substring(lastIndex + 1);
                }
                if (!string.IsNullOrEmpty(property))
                {
                    return name + "." + property;
                }
                return name + ".[method]";
            }
            return null;
	    }

        /// <summary>
        /// The key is _delegateHash XORed with the hash of the target's runtime type, or with 0
        /// when the target is null. So the same method name on two component types resolves to
        /// separate wrappers.
        /// </summary>
        public void Invoke(params object[] @params)
        {
            var del =
                DelegatesCashe.GetInstance()
                              .GetOrAddDelegate(_delegateHash ^ (_target == null ? 0 : _target.GetType().GetHashCode()), () =>
                                                               {
                                                                   // The target's runtime type is searched, not T, so
                                                                   // methods declared on a subclass of T can be found.
                                                                   var type = _target.GetType();
                                                                   // GetMethod(string) matches public methods only and
                                                                   // throws AmbiguousMatchException when the name is
                                                                   // overloaded.
                                                                   var methodInfo = type.GetMethod(_name);
                                                                   if(methodInfo == null)
                                                                   {
                                                                       // When no public method has that name, the extension
                                                                       // lookup by name supplies the MethodInfo.
                                                                       methodInfo = type.TryGetMethodInExtensions(_name);
                                                                   }
                                                                   return DelegatesCashe.GetInstance()
                                                                            .Factory.CreateDelegate(methodInfo);
                                                               });
            
            // With a null target, or a method that gets no wrapper, no call is made.
            if (_target != null && del != null)
            {
                // Instance methods receive the target as this, with the arguments passed
                // unchanged.
                if (!_isExtension)
                {
                    del.Invoke(_target, @params);
                }
                else
                {
                    // An extension method is static and takes its receiver as the first parameter,
                    // so the target goes first and no instance is passed: Invoke(3) becomes
                    // del.Invoke(null, [target, 3]).
                    var invParams = new System.Collections.Generic.List<object> { _target } ;
                    for (var index = 0; index < @params.Length; index++)
                    {
                        invParams.Add(@params[index]);
                    }
                    del.Invoke(null, invParams.ToArray());
                }
            }
        }
    }
}
