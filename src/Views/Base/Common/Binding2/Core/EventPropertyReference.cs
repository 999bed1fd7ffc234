using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.Core
{
	/// <summary>
	/// A component's event list (a public List&lt;EventDelegate&gt; field or property, such as a
	/// toggle's onChange), found by name; handlers added here are added to that list. A member of
	/// any other type raises nothing.
	/// </summary>
	[Serializable]
	public class EventPropertyReference
	{
		[HideInInspector]
		[SerializeField]
		private Component _target;

		[HideInInspector]
		[SerializeField]
		private String _name;

		/// <summary>
		/// Handlers added, kept so they can be moved to a new target.
		/// </summary>
		[NonSerialized]
		private readonly List<EventDelegate.Callback> _callbacks = new List<EventDelegate.Callback>();

		public EventPropertyReference()
		{
		}

		public EventPropertyReference(Component target, String name)
		{
			_target = target;
			_name = name;
		}

		public event EventDelegate.Callback OnControlChange
		{
			add
			{
				if (value == null)
				{
					return;
				}
				_callbacks.Add(value);
				var list = GetEventList();
				if (list != null)
				{
					EventDelegate.Add(list, value);
				}
			}
			remove
			{
				_callbacks.Remove(value);
				var list = GetEventList();
				if (list != null)
				{
					EventDelegate.Remove(list, value);
				}
			}
		}

		/// <summary>
		/// A new target takes over the handlers from the old one.
		/// </summary>
		public Component Target
		{
			get { return _target; }
			set
			{
				var oldList = GetEventList();
				if (oldList != null)
				{
					foreach (var callback in _callbacks)
					{
						EventDelegate.Remove(oldList, callback);
					}
				}

				_target = value;

				var newList = GetEventList();
				if (newList != null)
				{
					foreach (var callback in _callbacks)
					{
						EventDelegate.Add(newList, callback);
					}
				}
			}
		}

		/// <summary>
		/// Takes the handlers off the target and forgets the target.
		/// </summary>
		public void Reset()
		{
			var list = GetEventList();
			if (list != null)
			{
				foreach (var callback in _callbacks)
				{
					EventDelegate.Remove(list, callback);
				}
			}
			_callbacks.Clear();
			_target = null;
			_name = null;
		}

		private List<EventDelegate> GetEventList()
		{
			if (_target == null || String.IsNullOrEmpty(_name))
			{
				return null;
			}

			var type = _target.GetType();
			var field = type.GetField(_name);
			if (field != null)
			{
				return field.GetValue(_target) as List<EventDelegate>;
			}

			var property = type.GetProperty(_name);
			if (property != null && property.CanRead)
			{
				return property.GetValue(_target, null) as List<EventDelegate>;
			}
			return null;
		}
	}
}
