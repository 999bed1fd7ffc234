/*
 * Exposes a field that is not a Property through the Property interface, reading the live field
 * value on each access; writes through Set are ignored.
 */
using System.Reflection;

namespace Assets.ViewModel.Base.Common.Contextes.Core {
	internal class NotFoundProperty : Property {
		private readonly FieldInfo _field;
		private readonly object _node;

		public NotFoundProperty(FieldInfo field, object node) {
			if (field == null) throw new System.ArgumentNullException("field");

			if (node == null) throw new System.ArgumentNullException("node");

			_field = field;
			_node = node;
		}

		/// <summary>
		/// Returns a new Property&lt;T&gt; holding the current value, or null when the field type
		/// is not assignable to T.
		/// </summary>
		public Property<T> Convert<T>() {
			if (_field == null || !typeof(T).IsAssignableFrom(GetNestedType())) {
				return null;
			}

			var value = (T) GetRawValue();

			return new Property<T>(value);
		}

		public override object GetRawValue() {
			return _field.GetValue(_node);
		}

		public override System.Type GetNestedType() {
			return _field.FieldType;
		}

		public override void Set(object value) {}
	}
}
