/*
 * Binds to one public field or property, picked by name on a target object, and reads or writes it
 * through reflection for the receiver side of the binding system. Cache looks up the FieldInfo and
 * PropertyInfo lazily. Setting Target or Name drops them, so the next Get or Set looks them up
 * again. Set runs incoming values through the static Convert overloads before writing.
 * Change-event handlers are passed on to a serialized list of event references, which are kept
 * pointing at Target when it is a Component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;


namespace Assets.Views.Base.Common.Binding2.Core
{
	[Serializable]
	public class PropertyReferenceOf<T> : Assets.Views.Base.Common.Binding2.ReceiverBlock.ReceiverBase where T : class
	{
		#region Variable

		#region SerializeFields that can control from inside
		[HideInInspector]
		[SerializeField]
		private T _target;

		[HideInInspector]
		[SerializeField]
		private String _name;
		#endregion

		#region externals
		/// <summary>
		/// Lookup cache, not serialized. Both stay null until Cache runs, and they are cleared
		/// again after any change of target or name.
		/// </summary>
		[NonSerialized]
		private FieldInfo _field;
		[NonSerialized]
		private PropertyInfo _property;
		#endregion

		#region SerializeFields for receiver
		[SerializeField]
		private List<EventPropertyReference> _events = new List<EventPropertyReference>();
		#endregion
		#endregion

		#region Constructor

		/// <summary>
		/// With no target or name yet, Cache clears both lookups and returns false.
		/// </summary>
		public PropertyReferenceOf()
		{
			Cache();
		}

		public PropertyReferenceOf(T target, String fieldName)
		{
			_target = target;
			_name = fieldName;
		}

		#endregion

		#region Property

		public override event EventDelegate.Callback OnControlChange
		{
			add
			{
				if (_events == null)
				{
					return;
				}

				// When AotAny reports no entries and a handler is given, one reference is built
				// from Target and Name first. Target as Component yields null when T is not a
				// Component. The handler is then attached to every reference in the list.
				if (!Assets.Model.Base.AotFixes.AotAny(_events) && (value != null))
				{
					_events.Add(new EventPropertyReference(Target as Component, Name));
				}

				foreach (var eventReference in _events)
				{
					eventReference.OnControlChange += value;
				}
			}
			remove
			{
				if (_events == null)
				{
					return;
				}

				foreach (var eventReference in _events)
				{
					eventReference.OnControlChange -= value;
				}
			}
		}

		public T Target
		{
			get
			{
				return _target;
			}
			set
			{
				_target = value;
				// Pushes the new target to the event references before the cached lookups are
				// dropped. A target that is not a Component leaves the references unchanged.
				UpdateTarget();
				_property = null;
				_field = null;
			}
		}

		public String Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
				_property = null;
				_field = null;
			}
		}

		public List<EventPropertyReference> Events
		{
			get
			{
				return _events;
			}
			set
			{
				_events = value;
				UpdateTarget();
			}
		}
		#endregion

		#region Private/Protected Methods



		private void UpdateTarget()
		{
			if (_events == null)
			{
				return;
			}

			foreach (var eventReference in _events)
			{
				if (Target is Component)
				{
					eventReference.Target = Target as Component;
				}
			}
		}
		#endregion

		#region Public Methods

		public override void Receive(params object[] parameters)
		{
			if (parameters == null || parameters.Length == 0)
			{
				Debug.LogError("PropertyReferenceOf::Receive() \"parameters == null\"");
				return;
			}

			// Only the first parameter is written, and any extra ones are ignored.
			Set(parameters[0]);
		}

		public override object GetReceiverValue()
		{
			return Get();
		}

		public override void Reset()
		{
			_target = null;
			_name = null;

			_field = null;
			_property = null;

			for (var i = 0; i < _events.Count; i++)
			{
				_events[i].Reset();
			}
		}

		public override object GetTarget()
		{
			return Target;
		}

		/// <summary>
		/// 返回当前响应的属性类型  由于以及缓存  不需要外部重新设置就能直接调用
		/// </summary>
		public Type GetPropertyType()
		{
			// Unlike Get and Set, this looks the member up again on every call while target and
			// name are set, so it follows the current target's runtime type. When nothing is found
			// it returns typeof(void).
			if (_target != null && !String.IsNullOrEmpty(_name))
			{
				Cache();
			}

			if (_property != null)
			{
				return _property.PropertyType;
			}

			if (_field != null)
			{
				return _field.FieldType;
			}

			return typeof(void);
		}

		public void Set(T target, String methodName)
		{
			_target = target;
			_name = methodName;
			_property = null;
			_field = null;
		}

		public override string ToString()
		{
			return ToString(_target, Name);
		}

		/// <summary>
		/// Keeps only the text after the last dot of the full type name. A UnityEngine.Transform
		/// with property position gives Transform.position, an empty property gives
		/// Transform.[property], and a null object gives null.
		/// </summary>
		public static String ToString(T comp, String property)
		{
			if (comp != null)
			{
				var typeName = comp.GetType().ToString();
				var dot = typeName.LastIndexOf('.');

				if (dot > 0)
				{
					typeName = typeName.Substring(dot + 1);
				}

				if (!String.IsNullOrEmpty(property))
				{
					return typeName + "." + property;
				}
				return typeName + ".[property]";
			}
			return null;
		}

		public object Get()
		{
			// Looks the member up only when neither is cached. A property that cannot be read
			// falls back to the field, and with no member the result is null.
			if (_property == null && _field == null)
			{
				Cache();
			}

			if (_property != null && _property.CanRead)
			{
				return _property.GetValue(_target, null);
			}

			return _field != null ? _field.GetValue(_target) : null;
		}

		public bool Set(object value)
		{
			if (_property == null && _field == null)
			{
				Cache();
			}

			if (_property == null && _field == null)
			{
				return false;
			}

			// Null skips conversion. Any exception from the write is swallowed and reported as
			// false.
			if (value == null)
			{
				try
				{
					if (_property != null && _property.CanWrite)
					{
						_property.SetValue(_target, null, null);
						return true;
					}
					if (_field != null)
					{
						_field.SetValue(_target, null);
						return true;
					}
				}
				catch (Exception)
				{
// ignored
				}
				return false;
			}

			// Convert may replace value with the converted object before it is written below.
			if (!Convert(ref value) && Application.isPlaying)
			{
				Debug.LogError("Unable to convert " + value.GetType() + " to " + GetPropertyType());
			}
			else
			{
				if (_property != null && _property.CanWrite)
				{
					_property.SetValue(_target, value, null);
					return true;
				}
				if (_field != null)
				{
					_field.SetValue(_target, value);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// GetField and GetProperty are called with just a name, so only public members are found.
		/// Returns whether either lookup succeeded.
		/// </summary>
		protected bool Cache() 
		{
			if (_target != null && !String.IsNullOrEmpty(_name)) {
				Type type = _target.GetType();
				_field = type.GetField(_name);
				_property = type.GetProperty(_name);
			} else {
				_field = null;
				_property = null;
			}
			return ((_field != null) || (_property != null));
		}

		protected bool Convert(ref object value)
		{
			if (_target == null)
			{
				return false;
			}

			Type to = GetPropertyType();
			Type from;

			if (value == null)
			{
				// A null value fits only a reference-type member, so null into an int member
				// returns false.
				if (!to.IsClass)
				{
					return false;
				}
				from = to;
			}
			else
			{
				from = value.GetType();
			}

			return Convert(ref value, from, to);
		}

		public static bool Convert(Type from, Type to)
		{
			object val = null;
			return Convert(ref val, from, to);
		}

		public static bool Convert(object value, Type to)
		{
			if (value == null)
			{
				return Convert(ref value, to, to);
			}
			return Convert(ref value, value.GetType(), to);
		}

		public static bool Convert(ref object value, Type from, Type to)
		{
			// Assignable types pass with the value unchanged.
			if (to.IsAssignableFrom(from))
			{
				return true;
			}

			if (to == typeof(String))
			{
				// Any value becomes its ToString text, and null becomes the literal text null.
				value = value != null ? value.ToString() : "null";
				return true;
			}

			if (value == null)
			{
				return false;
			}

			//int解析
			if (to == typeof(int))
			{
				if ((from == typeof(string)))
				{
					int num;
					if (int.TryParse((string)value, out num))
					{
						value = num;
						return true;
					}
				}
				else if (from == typeof(float))
				{
					// Float to int rounds to the nearest whole number, so 2.6f becomes 3.
					value = Mathf.RoundToInt((float)value);
					return true;
				}

				return false;
			}


			//float解析
			if (to == typeof(float))
			{
				// Float accepts only strings, so an int value for a float member fails here rather
				// than being converted.
				if ((from == typeof(string)))
				{
					Single num;
					if (Single.TryParse((string)value, out num))
					{
						value = num;
						return true;
					}
				}
				return false;
			}
			return false;
		}


		#endregion
	}
}
