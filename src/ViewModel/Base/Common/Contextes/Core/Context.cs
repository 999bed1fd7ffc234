/*
 * Resolves binding paths against a tree of view-model objects by reflection, and gives each
 * context enable and disable hooks plus name caches for properties and commands. The Find methods
 * pass a path enumerator to ContextHelper.Find. It takes one component per step through public
 * fields, unwraps VariableContext, Property and indexed collection items, and registers the
 * binding on each wrapper it passes. The final component goes to a converter that yields a
 * delegate, property or collection; a null value met mid-path throws NotFoundException.
 */
using System.Reflection;

namespace Assets.ViewModel.Base.Common.Contextes.Core {
	public abstract class Context : IBindingTargetCache, IContext {
		/// <summary>
		/// Created on first registration, so TryGetProperty reports a miss until then; registering
		/// a name again replaces the earlier entry.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, Property> _propertiesCache;
		private System.Collections.Generic.Dictionary<string, System.Delegate> _commandCache;

		/// <summary>
		/// Runs on every Enable call before EnableImpl, even if the context is already enabled.
		/// </summary>
		public System.Action OnEnabledAction;

		protected Context() {
		}

		public abstract bool Enabled {get;}

		protected abstract void EnableImpl();

		protected abstract void DisableImpl();

		void IBindingTargetCache.RegisterProperty(string name, Property value) {
			if (_propertiesCache == null) _propertiesCache = new System.Collections.Generic.Dictionary<string, Property>();

			_propertiesCache[name] = value;
		}

		void IBindingTargetCache.RegisterCommand(string name, System.Delegate value) {
			if (_commandCache == null) _commandCache = new System.Collections.Generic.Dictionary<string, System.Delegate>();

			_commandCache[name] = value;
		}

		bool IBindingTargetCache.TryGetProperty(string name, out Property value) {
			if (_propertiesCache == null) {
				value = null;
				return false;
			}

			return _propertiesCache.TryGetValue(name, out value);
		}

		bool IBindingTargetCache.TryGetCommand(string name, out System.Delegate value) {
			if (_commandCache == null) {
				value = null;
				return false;
			}

			return _commandCache.TryGetValue(name, out value);
		}

		public void Enable() {
			if (OnEnabledAction != null) OnEnabledAction();

			EnableImpl();
		}

		public void Disable() {
			DisableImpl();
		}

		/// <summary>
		/// A NotFoundException from ContextHelper.Find reaches the caller, here and in the other
		/// Find and Has methods.
		/// </summary>
		public System.Delegate FindCommand(IBindingPath path, IBinding binding) {
			return ContextHelper.Find(this, path.GetEnumerator(), binding, ContextHelper.NodeToDelegate);
		}

		public Property FindProperty(IBindingPath path, IBinding binding) {
			return ContextHelper.Find(this, path.GetEnumerator(), binding, ContextHelper.NodeToProperty);
		}

		public IContextCollection FindCollection(IBindingPath path, IBinding binding) {
			return ContextHelper.Find(this, path.GetEnumerator(), binding, ContextHelper.NodeToCollection);
		}

		/// <summary>
		/// Also true when the last component names a non-Property field, because NodeToProperty
		/// wraps such a field in a NotFoundProperty.
		/// </summary>
		public bool HasProperty(IBindingPath path, IBinding binding) {
			return FindProperty(path, binding) != null;
		}

		/// <summary>
		/// The silent converter makes a missing collection return false without the warning
		/// FindCollection logs.
		/// </summary>
		public bool HasCollection(IBindingPath path, IBinding binding) {
			return ContextHelper.Find(this, path.GetEnumerator(), binding, ContextHelper.NodeToCollectionSilently) != null;
		}
	}

	static class ContextHelper {
		public delegate void NotFoundDelegate();

		public class NotFoundException : System.Exception {

			public NotFoundException(bool dependencyAdded) {
				DependencyAdded = dependencyAdded;
			}

			public bool DependencyAdded {get; private set;}
		}

		internal delegate T Converter<out T>(object node, string leafPropertyName);

		/// <summary>
		/// Recurses on the resolved child with the same enumerator. Example: for Player.Health, the
		/// field Player is read and unwrapped if it is a VariableContext or Property. The next call
		/// sees that Health is last and returns converter(player, "Health"). An empty path gives
		/// default(T).
		/// </summary>
		internal static T Find<T>(object node, IPathEnumerator path, IBinding binding, Converter<T> converter) {
			if (node == null) return default(T);

			if (!path.MoveNext()) return default(T);

			object value;
			var isDependencyAdded = false;
			int index;

			// A numeric component on a collection goes through that index's placeholder instead of
			// a field lookup, and registers the binding on the placeholder.
			if (node is IContextCollection && int.TryParse(path.Current, out index)) {
				var children = (IContextCollection)node;
				var placeholder = children.GetItemPlaceholder(index);
				placeholder.AddBindingDependency(binding);
				isDependencyAdded = true;
				value = placeholder.BaseValue;
			}
			else {
				var pathComponentName = path.Current;

				if (!path.CanMoveNext()) {
					return converter(node, path.Current);
				}

				// Intermediate components must be public instance fields, since GetField uses the
				// default flags; a missing one gives default(T).
				var field = node.GetType().GetField(pathComponentName);
				if (field == null) return default(T);

				var fieldValue = field.GetValue(node);

				if (fieldValue is VariableContext) {
					var variable = fieldValue as VariableContext;
					variable.AddBindingDependency(binding);
					isDependencyAdded = true;
					value = variable.BaseValue;
				}
				else if (fieldValue is Property) {
					var p = fieldValue as Property;
					p.AddBindingDependency(binding);
					isDependencyAdded = true;
					value = p.GetRawValue();
				}
				else {
					value = fieldValue;
				}
			}

			if (value == null) {
				// DependencyAdded is true when the null came from a placeholder, VariableContext
				// or Property that now holds the binding.
				throw new NotFoundException(isDependencyAdded);
			}
			return Find(value, path, binding, converter);
		}

		internal static System.Delegate NodeToDelegate(object node, string path) {
			if (node == null) return null;

			// Non-public methods count too; an overloaded name makes GetMethod throw
			// AmbiguousMatchException.
			var method = node.GetType().GetMethod(path, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null) return null;

			var paramsCount = method.GetParameters().Length;
			System.Type delegateType;

			// The parameter count alone picks the delegate type: one gives CommandArg, two give
			// CommandArgs, any other count gives Command. CreateDelegate throws if the method does
			// not fit the chosen type.
			switch (paramsCount) {
				case 1:
					delegateType = typeof(CommandArg);
					break;
				case 2:
					delegateType = typeof(CommandArgs);
					break;
				default:
					delegateType = typeof(Command);
					break;
			}

			return System.Delegate.CreateDelegate(delegateType, node, method);
		}

		internal static Property NodeToProperty(object node, string path) {
			if (node == null) return null;

			var field = node.GetType().GetField(path, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

			// A Property-typed field returns its value, which may be null; any other field is
			// wrapped in a NotFoundProperty; no field gives null.
			if (field != null) {
				return typeof(Property).IsAssignableFrom(field.FieldType) ? (field.GetValue(node) as Property) : new NotFoundProperty(field, node);
			}

			return null;
		}

		internal static IContextCollection NodeToCollectionSilently(object node, string path) {
			if (node == null) return null;

			var tc = typeof (IContextCollection);

			var field = node.GetType().GetField(path);
			// Matching goes by the field's declared type, so a field typed as something else
			// returns null whatever its value.
			if (field != null && tc.IsAssignableFrom(field.FieldType)) {
				return field.GetValue(node) as IContextCollection;
			}

			return null;
		}

		internal static IContextCollection NodeToCollection(object node, string path) {
			if (node == null) return null;

			var val = NodeToCollectionSilently(node, path);
			if (val == null) {
				UnityEngine.Debug.LogWarning(string.Format("Cannot bind Collection '{0}' in node '{1}'", string.IsNullOrEmpty(path) ? "<EMPTY>" : path, node));
			}
			return val;
		}

		private static object GetNestedFieldValue(object node, string name) {
			if (node == null) return null;

			var field = node.GetType().GetField(name);
			if (field == null) return null;

			return field.GetValue(node);

		}

		public static IContext FindInnerContext(this IContext node, IBindingPath path, IBinding binding) {
			return FindInnerContext(node, path.GetEnumerator(), binding);
		}

		/// <summary>
		/// Unlike Find, this walk never throws and stops at an empty component. A missing field
		/// makes node null, and it stays null through every later step. The result is null unless
		/// the last node is an IContext.
		/// </summary>
		private static IContext FindInnerContext(object node, IPathEnumerator path, IBinding binding) {
			while (path.MoveNext()) {
				var pathComponentName = path.Current;
				if (string.IsNullOrEmpty(pathComponentName)) break;
				node = GetNestedFieldValue(node, pathComponentName);

				if (node is VariableContext) {
					var variable = (VariableContext)node;
					variable.AddBindingDependency(binding);
					node = variable.BaseValue;
				}

			}
			return node as IContext;
		}

	}

}
