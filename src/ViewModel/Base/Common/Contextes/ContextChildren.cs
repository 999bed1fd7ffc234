/*
 * Finds, by reflection, the instance fields of a context whose declared type is IContext, and
 * passes Enable and Disable on to each non-null one. Field lists are cached in a static dictionary
 * keyed by the context's runtime type and shared by all instances. The child array is built once,
 * on the first Enable or Disable, and then reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.ViewModel.Base.Common.Contextes.Core;
using static Assets.Model.Base.AppModel;
using Assets.Model.Base.Common.Logging;

namespace Assets.ViewModel.Base.Common.Contextes
{
	public class ContextChildren
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		// Constructor parameters;
		protected readonly IContext Context;
		
		// Cache
		private static readonly Dictionary<Type, FieldInfo[]> TypeToFields = new Dictionary<Type, FieldInfo[]>();
		/// <summary>
		/// Filled on first access and never rebuilt, so a child field reassigned or set from null
		/// afterwards is not picked up.
		/// </summary>
		private IContext[] _children;
		
		// State
		private readonly List<string> _ignoreChildren;
		

		public ContextChildren(IContext context) : this(context, null)
		{
			
		}
		
		public ContextChildren(IContext context, IEnumerable<string> ignoreChildren)
		{
			Context = context;
			// A null ignore list leaves _ignoreChildren null; EnumFields checks for that before
			// filtering.
			if (ignoreChildren != null)
			{
				_ignoreChildren = new List<string>(ignoreChildren);
				_ignoreChildren.TrimExcess();
			}
		}
		

		private IContext[] Children
		{
			get { return _children ?? (_children = BuildChildren()); }
		}
		

		private IContext[] BuildChildren()
		{
			// Runs before the static cache is touched; the cache is a plain Dictionary with no
			// locking.
			MainThread.CheckCurrent();
			
			FieldInfo[] fields;
			var contextType = Context.GetType();
			if (!TypeToFields.TryGetValue(contextType, out fields))
			TypeToFields.Add(contextType, fields = EnumFields().ToArray());

			var list = new List<IContext>(fields.Length);

			for (var i = 0; i < fields.Length; i++)
			{
				var field = fields[i];
				
				// The cast cannot fail, because EnumFields only yields fields whose type is
				// assignable to IContext.
				var child = (IContext) field.GetValue(Context);
				if (child != null)
				{
					list.Add(child);
				}
				else
				{
					// A null field is left out of the array, so it is not enabled or disabled.
					Log.ErrorFormat("{0}.{1}: child context is null", contextType.Name, field.Name);
				}				
			}

			return list.ToArray();
		}
		
		private IEnumerable<FieldInfo> EnumFields()
		{
			var type = Context.GetType();
			var contextType = typeof(IContext);
			
			// With these flags, private fields declared on base classes are not returned; only
			// fields declared on this type and non-private inherited ones are.
			foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				// Skip ignored fields
				if (_ignoreChildren != null && _ignoreChildren.IndexOf(field.Name) >= 0)
				{
					continue;
				}
				
				// Matches fields typed as IContext itself or as any type that implements it, such
				// as a Collection<T> field.
				if (!contextType.IsAssignableFrom(field.FieldType))
				{
					continue;
				}
				
				yield return field;
			}
		}


		public void Enable()
		{
			foreach (var child in Children)
			{
				child.Enable();
			}
		}
		
		public void Disable()
		{
			foreach (var child in Children)
			{
				child.Disable();
			}
		}
	}
}
