// Stand-in for the Unity engine: an object of the scene, holding a Transform and other components.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		internal bool _destroying;
		internal SceneData _scene;
		internal bool _isPrefab;

		public GameObject()
			: this("New Game Object")
		{
		}

		public GameObject(string name)
			: this(name, true)
		{
		}

		/// <summary>A game object with its Transform; registered with the engine unless a clone is being built.</summary>
		internal GameObject(string name, bool register)
		{
			this.name = name;
			_transform = (Transform)EngineLoop.CreateComponent(typeof(Transform), this);
			_components.Add(_transform);
			tag = "Untagged";
			if (register)
			{
				_scene = SceneManager.ActiveSceneData;
				EngineLoop.Register(this);
			}
		}

		public Transform transform
		{
			get
			{
				ThrowIfDestroyed();
				return _transform;
			}
		}

		public GameObject gameObject { get { return this; } }

		public string tag { get; set; }

		public int layer { get; set; }

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!_activeSelf) return false;
				Transform parent = _transform._parent;
				return parent == null ? !_isPrefab : parent._gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			ThrowIfDestroyed();
			if (_activeSelf == value) return;
			_activeSelf = value;
			EngineLoop.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			ThrowIfDestroyed();
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType == typeof(Transform))
			{
				Debug.LogError("AddComponent: cannot add a component of type " + componentType);
				return null;
			}

			// Only the first type of each RequireComponent is added here; Unity also adds its
			// second and third types.
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type needed = require.m_Type0;
				if (needed != null && !needed.IsAbstract && GetComponent(needed) == null)
				{
					AddComponent(needed);
				}
			}

			// DisallowMultipleComponent is not checked here, so a second such component is added
			// where Unity refuses it.
			Component component = EngineLoop.CreateComponent(componentType, this);
			_components.Add(component);
			var behaviour = component as MonoBehaviour;
			if (behaviour != null)
			{
				EngineLoop.Register(behaviour);
				EngineLoop.Refresh(behaviour);
			}
			return component;
		}

		public T GetComponent<T>()
		{
			ThrowIfDestroyed();
			foreach (Component c in _components)
			{
				if (c is T) return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			ThrowIfDestroyed();
			foreach (Component c in _components)
			{
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			var result = new List<T>();
			foreach (Component c in _components)
			{
				if (c is T) result.Add((T)(object)c);
			}
			return result.ToArray();
		}

		/// <summary>The first component of type T on this active game object or its active children.</summary>
		public T GetComponentInChildren<T>()
		{
			var result = new List<T>();
			CollectInChildren(this, false, result, true);
			return result.Count > 0 ? result[0] : default(T);
		}

		public Component GetComponentInChildren(Type type)
		{
			foreach (Component c in GetComponentsInChildren<Component>(false))
			{
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var result = new List<T>();
			CollectInChildren(this, includeInactive, result, false);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			CollectInChildren(this, includeInactive, result, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var result = new List<Component>();
			foreach (Component c in GetComponentsInChildren<Component>(includeInactive))
			{
				if (type.IsInstanceOfType(c)) result.Add(c);
			}
			return result.ToArray();
		}

		private static bool CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result, bool firstOnly)
		{
			if (!includeInactive && !go.activeInHierarchy) return false;
			foreach (Component c in go._components)
			{
				if (c is T)
				{
					result.Add((T)(object)c);
					if (firstOnly) return true;
				}
			}
			foreach (Transform child in go._transform._children.ToArray())
			{
				if (CollectInChildren(child._gameObject, includeInactive, result, firstOnly) && firstOnly) return true;
			}
			return false;
		}

		/// <summary>The first component of type T on this active game object or its parents.</summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; t != null; t = t._parent)
			{
				if (!t._gameObject.activeInHierarchy) continue;
				T found = t._gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		/// <summary>The first active game object of that name, or at that path ("a/b/c").</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.IndexOf('/') >= 0)
			{
				bool rootOnly = name[0] == '/';
				string path = rootOnly ? name.Substring(1) : name;
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				string rest = slash < 0 ? null : path.Substring(slash + 1);
				foreach (GameObject go in EngineLoop.LiveGameObjects())
				{
					if (go.name != first || (rootOnly && go._transform._parent != null)) continue;
					Transform found = rest == null ? go._transform : go._transform.Find(rest);
					if (found != null && found._gameObject.activeInHierarchy) return found._gameObject;
				}
				return null;
			}
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub, unlike Unity, which throws.
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (go.tag == tag && go.activeInHierarchy) return go;
			}
			return null;
		}
	}
}
