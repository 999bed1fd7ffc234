/*
 * Turns a static method of seven parameters into a delegate over seven objects once, in the
 * constructor, so Invoke can call it without reflection. Invoke passes on the seven values
 * DelegateBase.GetParameters gives, never uses target itself, and always returns null.
 */
using System;
using System.Reflection;

namespace Assets.Views.Base.Common.Binding2.Core
{
	/// <summary>
	/// Seven parameters static action; an extension method called on a target takes its target as
	/// the first of them.
	/// </summary>
	public class StaticActionWithSevenParams : DelegateBase
	{
		#region Variable
		private readonly Action<object, object, object, object, object, object, object> _inner;
		#endregion

		#region Constructor
		public StaticActionWithSevenParams(MethodInfo method)
		{
			_inner = MagicMethod(method);
		}
		#endregion


		#region Property
		protected override Int32 MethodParamsCount
		{
			get
			{
				return 7;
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

			_inner(parms[0], parms[1], parms[2], parms[3], parms[4], parms[5], parms[6]);

			return null;
		}
		#endregion

		#region Private/Protected Methods

		/// <summary>
		/// The helper is found by name and closed over the method's first seven parameter types by
		/// reflection; a method with fewer than seven parameters stops here with
		/// IndexOutOfRangeException.
		/// </summary>
		static Action<object, object, object, object, object, object, object> MagicMethod(MethodInfo method)
		{
			var helperMethod = typeof(StaticActionWithSevenParams).GetMethod("MagicMethodHelper", (BindingFlags.Static | BindingFlags.NonPublic));

			var parms = method.GetParameters();
			var type1 = parms[0].ParameterType;
			var type2 = parms[1].ParameterType;
			var type3 = parms[2].ParameterType;
			var type4 = parms[3].ParameterType;
			var type5 = parms[4].ParameterType;
			var type6 = parms[5].ParameterType;
			var type7 = parms[6].ParameterType;
			var genericMethod = helperMethod.MakeGenericMethod(type1, type2, type3, type4, type5, type6, type7);
			var result = genericMethod.Invoke(null, new object[] { method });

			return (Action<object, object, object, object, object, object, object>)result;
		}

		static Action<object, object, object, object, object, object, object> MagicMethodHelper<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TParam7>(MethodInfo method)
		{
			// CreateDelegate binds the typed Action to the static method and throws
			// ArgumentException when the signature does not match the seven types, for instance
			// when there is an eighth parameter.
			var func = (Action<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TParam7>)Delegate.CreateDelegate(typeof(Action<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TParam7>), method);
			// Every call casts each object to its parameter type: a wrong type throws
			// InvalidCastException, and null for a non-nullable value-type parameter throws
			// NullReferenceException.
			Action<object, object, object, object, object, object, object> result = (param1, param2, param3, param4, param5, param6, param7) => func((TParam1)param1, (TParam2)param2, (TParam3)param3, (TParam4)param4, (TParam5)param5, (TParam6)param6, (TParam7)param7);
			return result;
		}
		#endregion
	}
}
