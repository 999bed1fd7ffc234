/*
 * Wraps a static method with zero to four parameters in a delegate that takes plain object
 * arguments, so each call runs a bound delegate instead of reflective invocation. For one to four
 * parameters, the constructor finds the private generic helper by name, closes it over the
 * method's own parameter types with MakeGenericMethod, and invokes it once through reflection. The
 * helper binds a typed Action and returns a lambda that casts each object argument back to its
 * parameter type. Invoke ignores the target, passes the arguments through the inherited
 * GetParameters, calls the stored delegate and returns null.
 */
using System;
using System.Reflection;

namespace Assets.Views.Base.Common.Binding2.Core
{
	/// <summary>
	/// Static action with zero parameter.
	/// </summary>
	public class StaticActionWithoutParams : DelegateBase
	{
		#region Variable
		/// <summary>
		/// Bound once in the constructor. Delegate.CreateDelegate throws if the method is not a
		/// static void method without parameters.
		/// </summary>
		private readonly Action _inner;
		#endregion

		#region Constructor
		public StaticActionWithoutParams(MethodInfo method)
		{
			_inner = (Action)Delegate.CreateDelegate(typeof(Action), method);
		}
		#endregion

		#region Property

		protected override Int32 MethodParamsCount
		{
			get
			{
				return 0;
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// The target argument is unused because the wrapped method is static.
		/// </summary>
		public override object Invoke(object target, params object[] parameters)
		{
			if (_inner != null)
			{
				_inner();
			}

			return null;
		}
		#endregion
	}

	/// <summary>
	/// Static action with one parameter.
	/// </summary>
	public class StaticActionWithOneParam : DelegateBase
	{
		#region Variable
		private readonly Action<object> _inner;
		#endregion

		#region Constructor
		public StaticActionWithOneParam(MethodInfo method)
		{
			// The parameter type is read from the MethodInfo at construction, so the wrapper needs
			// nothing but the method.
			_inner = MagicMethod(method);
		}
		#endregion

		#region Property

		protected override Int32 MethodParamsCount
		{
			get
			{
				return 1;
			}
		}
		#endregion

		#region Public Methods

		public override object Invoke(object target, params object[] parameters)
		{
			if (_inner == null) return null;

			// Arguments go through the inherited GetParameters before the first entry is handed
			// on. Its result must hold at least one entry, or the indexing throws.
			var parms = GetParameters(parameters);

			_inner(parms[0]);

			return null;
		}
		#endregion

		#region Private/Protected Methods

		static Action<object> MagicMethod(MethodInfo method)
		{
			// The helper is found by its name as a string. Renaming MagicMethodHelper makes
			// GetMethod return null, and construction then fails.
			var helperMethod = typeof(StaticActionWithOneParam).GetMethod("MagicMethodHelper", (BindingFlags.Static | BindingFlags.NonPublic));

			// Reads the first parameter without a length check, so a method without parameters
			// throws here.
			var p1 = method.GetParameters()[0];
			var genericMethod = helperMethod.MakeGenericMethod(p1.ParameterType);
			// Reflection is used only here, once per wrapper. Later calls go through the returned
			// delegate.
			var result = genericMethod.Invoke(null, new object[] { method });

			return (Action<object>)result;
		}

		static Action<object> MagicMethodHelper<TParam>(MethodInfo method)
		{
			var func = (Action<TParam>)Delegate.CreateDelegate(typeof(Action<TParam>), method);
			// The cast unboxes or downcasts the argument. For a method taking int, a boxed int
			// passes, while a boxed float or null throws at call time.
			Action<object> result = (param) => func((TParam)param);
			return result;
		}
		#endregion
	}

	/// <summary>
	/// Static action with two params.
	/// </summary>
	public class StaticActionWithTwoParams : DelegateBase
	{
		#region Variable
		private readonly Action<object, object> _inner;
		#endregion

		#region Constructor
		public StaticActionWithTwoParams(MethodInfo method)
		{
			_inner = MagicMethod(method);
		}
		#endregion

		#region Property

		protected override Int32 MethodParamsCount
		{
			get
			{
				return 2;
			}
		}
		#endregion

		#region Public Methods

		public override object Invoke(object target, params object[] parameters)
		{
			if (_inner == null) return null;

			var parms = GetParameters(parameters);

			// Arguments are matched to parameters by position only.
			_inner(parms[0], parms[1]);

			return null;
		}
		#endregion

		#region Private/Protected Methods

		static Action<object, object> MagicMethod(MethodInfo method)
		{
			var helperMethod = typeof(StaticActionWithTwoParams).GetMethod("MagicMethodHelper", (BindingFlags.Static | BindingFlags.NonPublic));

			var parms = method.GetParameters();
			var type1 = parms[0].ParameterType;
			var type2 = parms[1].ParameterType;
			// Type arguments follow the method's parameter order, so a method taking (string, int)
			// yields MagicMethodHelper<string, int>.
			var genericMethod = helperMethod.MakeGenericMethod(type1, type2);
			var result = genericMethod.Invoke(null, new object[] { method });

			return (Action<object, object>)result;
		}

		static Action<object, object> MagicMethodHelper<TParam1, TParam2>(MethodInfo method)
		{
			var func = (Action<TParam1, TParam2>)Delegate.CreateDelegate(typeof(Action<TParam1, TParam2>), method);
			// Each argument is cast separately to its own parameter type before the typed delegate
			// runs.
			Action<object, object> result = (param1, param2) => func((TParam1)param1, (TParam2)param2);
			return result;
		}
		#endregion
	}

	/// <summary>
	/// Three params static action.
	/// </summary>
	public class StaticActionWithThreeParams : DelegateBase
	{
		#region Variable
		private readonly Action<object, object, object> _inner;
		#endregion

		#region Constructor
		public StaticActionWithThreeParams(MethodInfo method)
		{
			_inner = MagicMethod(method);
		}
		#endregion


		#region Property
		protected override Int32 MethodParamsCount
		{
			get
			{
				return 3;
			}
		}
		#endregion

		#region Public Methods

		public override object Invoke(object target, params object[] parameters)
		{
			if (_inner == null) return null;

			var parms = GetParameters(parameters);

			_inner(parms[0], parms[1], parms[2]);

			return null;
		}
		#endregion

		#region Private/Protected Methods


		/// <summary>
		/// Same pattern as the one- and two-parameter wrappers, but closing the helper over three
		/// types.
		/// </summary>
		static Action<object, object, object> MagicMethod(MethodInfo method)
		{
			var helperMethod = typeof(StaticActionWithThreeParams).GetMethod("MagicMethodHelper", (BindingFlags.Static | BindingFlags.NonPublic));

			var parms = method.GetParameters();
			var type1 = parms[0].ParameterType;
			var type2 = parms[1].ParameterType;
			var type3 = parms[2].ParameterType;
			var genericMethod = helperMethod.MakeGenericMethod(type1, type2, type3);
			var result = genericMethod.Invoke(null, new object[] { method });

			return (Action<object, object, object>)result;
		}

		static Action<object, object, object> MagicMethodHelper<TParam1, TParam2, TParam3>(MethodInfo method)
		{
			var func = (Action<TParam1, TParam2, TParam3>)Delegate.CreateDelegate(typeof(Action<TParam1, TParam2, TParam3>), method);
			Action<object, object, object> result = (param1, param2, param3) => func((TParam1)param1, (TParam2)param2, (TParam3)param3);
			return result;
		}
		#endregion
	}

	/// <summary>
	/// Four parameters static action.
	/// </summary>
	public class StaticActionWithFourParams : DelegateBase
	{
		#region Variable
		private readonly Action<object, object, object, object> _inner;
		#endregion

		#region Constructor
		public StaticActionWithFourParams(MethodInfo method)
		{
			_inner = MagicMethod(method);
		}
		#endregion


		#region Property
		protected override Int32 MethodParamsCount
		{
			get
			{
				return 4;
			}
		}
		#endregion

		#region Public Methods

		public override object Invoke(object target, params object[] parameters)
		{
			if (_inner == null)
			{
				return null;
			}

			var parms = GetParameters(parameters);

			_inner(parms[0], parms[1], parms[2], parms[3]);

			return null;
		}
		#endregion

		#region Private/Protected Methods


		/// <summary>
		/// Needs at least four parameters. The first four types close the helper, and
		/// CreateDelegate then rejects a method with more parameters, because its signature does
		/// not match.
		/// </summary>
		static Action<object, object, object, object> MagicMethod(MethodInfo method)
		{
			var helperMethod = typeof(StaticActionWithFourParams).GetMethod("MagicMethodHelper", (BindingFlags.Static | BindingFlags.NonPublic));

			var parms = method.GetParameters();
			var type1 = parms[0].ParameterType;
			var type2 = parms[1].ParameterType;
			var type3 = parms[2].ParameterType;
			var type4 = parms[3].ParameterType;
			var genericMethod = helperMethod.MakeGenericMethod(type1, type2, type3, type4);
			var result = genericMethod.Invoke(null, new object[] { method });

			return (Action<object, object, object, object>)result;
		}

		static Action<object, object, object, object> MagicMethodHelper<TParam1, TParam2, TParam3, TParam4>(MethodInfo method)
		{
			var func = (Action<TParam1, TParam2, TParam3, TParam4>)Delegate.CreateDelegate(typeof(Action<TParam1, TParam2, TParam3, TParam4>), method);
			// Value-type parameters need boxed values of exactly that type. A boxed int for a long
			// parameter throws InvalidCastException.
			Action<object, object, object, object> result = (param1, param2, param3, param4) => func((TParam1)param1, (TParam2)param2, (TParam3)param3, (TParam4)param4);
			return result;
		}
		#endregion
	}
}
