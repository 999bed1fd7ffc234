// Stand-in for the Unity engine: the base of everything attached to a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public Component()
		{
			// AddComponent names the owner before it runs the constructor.
			_gameObject = EngineLoop.ConstructingOwner;
		}

		public GameObject gameObject
		{
			get
			{
				ThrowIfDestroyed();
				return _gameObject;
			}
		}

		public Transform transform
		{
			get
			{
				ThrowIfDestroyed();
				return _gameObject == null ? null : _gameObject._transform;
			}
		}

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		internal override string GetName() { return _gameObject != null ? _gameObject.name : base.GetName(); }

		internal override void SetName(string value)
		{
			if (_gameObject != null) _gameObject.name = value;
			else base.SetName(value);
		}

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { gameObject.GetComponentsInChildren(includeInactive, result); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return gameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
	}
}
