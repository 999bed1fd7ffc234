/*
 * Serializable description of one bound value. It holds the path and the declared value type, plus
 * the property, collection or command delegate and the arguments filled in at runtime.
 */
using System;
using System.Collections.Generic;
using Assets.Views.Base.Common.Binding.Core;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.Views.Base.Common.Binding2.PropertyBlock {
	[Serializable]
	public class PropertyData {
		public BindingPath Path;
		public PropertyType PropType = PropertyType.Bool;

		public Property Property { get; set; }
		public IContextCollection Collection { get; set; }
		public Delegate Command { get; set; }

		/// <summary>
		/// Extra arguments sent with the value to a receiver, in the order the receiver takes them.
		/// </summary>
		public List<object> Params { get; set; }

		/// <summary>
		/// Maps PropType to its CLR type; a number outside the enum, such as a cast integer, gives
		/// null.
		/// </summary>
		public Type GetPropertyType() {
			switch (PropType) {
				case PropertyType.Bool:
					return typeof (bool);
				case PropertyType.Double:
					return typeof (double);
				case PropertyType.Float:
					return typeof (float);
				case PropertyType.Int:
					return typeof (int);
				case PropertyType.Long:
					return typeof (long);
				case PropertyType.String:
					return typeof (string);
				default: return null;
			}
		}

		public enum PropertyType {
			Float,
			Int,
			Long,
			Double,
			String,
			Bool
		}
	}
}
