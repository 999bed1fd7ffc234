/*
 * Turns a list of conditions into one boolean for a subclass's ChangeValue. Bind subscribes
 * OnChange to each entry's collection or property, and Unbind removes those handlers. On each
 * change, CheckProperty tests the entries in list order, picks a string or numeric GetResult
 * overload by the value's type, and applies Invert. The results are then combined with And or Or.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Views.Base.Common.Binding.Core;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding {
	public abstract class MultiConditionBindingBase : Core.NguiBaseBinding {
		public enum ActivateModeType {
			Activate,
			Visibility
		}

		public enum BooleanOperandEnum {
			And,
			Or
		}

		public ActivateModeType ActivateMode;

		public BooleanOperandEnum BooleanOperand;

		public List<PropertyData> PropertiesList;

		protected override bool CanUpdateContext {
			get { return true; }
		}

		protected override void RegisterPaths() {
			foreach (PropertyData data in PropertiesList) {
				// Path is a field of a class instance, so it can be passed by ref and RegisterPath
				// edits the entry held in the list.
				RegisterPath(ref data.Path);
			}
		}

		protected override void Unbind() {
			foreach (PropertyData data in PropertiesList) {
				if (data.Collection != null) {
					data.Collection.OnItemsChanged -= OnChange;
				}

				// A property can't be passed by ref, so it is copied to a local for Unsubscribe.
				Property property = data.Property;
				Unsubscribe(ref property);
			}
		}

		protected override void Bind() {
			foreach (PropertyData data in PropertiesList) {
				if (HasCollection(data.Path)) {
					data.Collection = FindCollection(data.Path);
					if (data.Collection != null) {
						data.Collection.OnItemsChanged += OnChange;
					}
				} else {
					data.Property = FindProperty(data.Path);
					if (data.Property != null) {
						data.Property.OnChange += OnChange;
					}
				}
			}
		}

		protected override void OnChange() {
			bool result = false;

			// Checks stop early: And stops at the first false and Or at the first true, so result
			// is the last check made. Example with results true, false, true: And gives false and
			// Or gives true. An empty list gives false.
			foreach (PropertyData data in PropertiesList) {
				if (BooleanOperand == BooleanOperandEnum.And) {
					result = CheckProperty(data);
					if (!result) {
						break;
					}
				} else if (BooleanOperand == BooleanOperandEnum.Or) {
					result = CheckProperty(data);
					if (result) {
						break;
					}
				}
			}

			ChangeValue(result);

			base.OnChange();
		}

		public abstract void ChangeValue(bool value);

		[Serializable]
		public class PropertyData {
			public BindingPath Path;

			public ComparatorType Comparator;

			public string CompareWith;

			public bool Invert;

			public enum ComparatorType {
				Boolean,
				Equal,
				Less,
				Greater,
				Empty
			}

			public Property Property { get; set; }
			public IContextCollection Collection { get; set; }
		}

		[Serializable]
		public class TargetData {
			public GameObject Target;

			public UITweener ActivateTweener;

			public UITweener DeactivateTweener;
		}

		private bool GetResult(PropertyData data, string value) {
			bool changed = false;
			// An unset CompareWith becomes an empty string. Boolean and Equal both test for
			// equality; Boolean and the ordering tests use culture-sensitive string.Compare, while
			// Equal uses ordinal string.Equals. Example: value "b" with CompareWith unset gives
			// true for Greater.
			string compareWith = !string.IsNullOrEmpty(data.CompareWith) ? data.CompareWith : string.Empty;
			switch (data.Comparator) {
				case PropertyData.ComparatorType.Boolean:
					changed = string.Compare(value, compareWith) == 0;
					break;
				case PropertyData.ComparatorType.Equal:
					changed = string.Equals(value, compareWith);
					break;
				case PropertyData.ComparatorType.Greater:
					changed = string.Compare(value, compareWith) > 0;
					break;
				case PropertyData.ComparatorType.Less:
					changed = string.Compare(value, compareWith) < 0;
					break;
				case PropertyData.ComparatorType.Empty:
					changed = string.IsNullOrEmpty(value);
					break;
			}
			return changed;
		}

		private bool GetResult(PropertyData data, double value) {
			bool changed = false;
			// CompareWith is parsed with the invariant culture, and an unset value counts as 0.
			// Boolean means non-zero beyond 0.0001, and Equal means within 0.0001 of CompareWith;
			// Empty has no case and gives false. Example: value 3 with CompareWith "2.5" gives
			// Greater true and Equal false.
			double compareWith = !string.IsNullOrEmpty(data.CompareWith) ? double.Parse(data.CompareWith, CultureInfo.InvariantCulture) : 0;
			switch (data.Comparator) {
				case PropertyData.ComparatorType.Boolean:
					changed = Math.Abs(value) > 0.0001;
					break;
				case PropertyData.ComparatorType.Equal:
                    changed = Math.Abs(value - compareWith) < 0.0001;
					break;
				case PropertyData.ComparatorType.Greater:
					changed = value > compareWith;
					break;
				case PropertyData.ComparatorType.Less:
					changed = value < compareWith;
					break;
			}
			return changed;
		}

		private bool CheckProperty(PropertyData data) {
			// An entry with nothing bound counts as false, and this early return skips Invert.
			if (data.Property == null && data.Collection == null) {
				return false;
			}

			bool result = false;
			if (data.Collection != null) {
				if (data.Comparator == PropertyData.ComparatorType.Empty) {
					result = data.Collection.Count == 0;
				} else {
					double value = data.Collection.Count;
					result = GetResult(data, value);
				}
			} else if (data.Property != null) {
				Type type = data.Property.GetNestedType();
				object value = data.Property.GetRawValue();

				// Strings always go to the string overload, even for Empty; for other types Empty
				// only tests for null. Enum, int, long and float values widen to double for the
				// numeric overload.
				if (type == typeof(string)) {
					string val = (string)data.Property.GetRawValue();
					result = GetResult(data, val);
				} else if (data.Comparator == PropertyData.ComparatorType.Empty) {
					result = value == null;
				} else if (type.IsEnum) {
					var val = (int) value;
					result = GetResult(data, val);
				} else if (type == typeof (bool)) {
					// A bool is used as it is: Comparator and CompareWith are ignored, but Invert
					// still applies.
					result = (bool) data.Property.GetRawValue();
				} else if (type == typeof(int)) {
					var val = (int) value;
					result = GetResult(data, val);
				} else if (type == typeof(long)) {
					var val = (long) value;
					result = GetResult(data, val);
				} else if (type == typeof(double)) {
					var val = (double) value;
					result = GetResult(data, val);
				} else if (type == typeof(float)) {
					var val = (float) value;
					result = GetResult(data, val);
				} else {
					//компарим с нул
					result = value != null;
				}
			}
			return data.Invert ? !result : result;
		}
	}
}
