// Stand-in for the Unity engine: the base of every engine object (name, destroying, cloning, finding).
using System;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		private static int _lastInstanceId;

		private int _instanceId = Interlocked.Increment(ref _lastInstanceId);
		private string _name;

		/// <summary>Set once the object is destroyed; from then on it compares equal to null.</summary>
		internal bool _destroyed;

		public string name
		{
			get
			{
				ThrowIfDestroyed();
				return GetName();
			}
			set
			{
				ThrowIfDestroyed();
				SetName(value);
			}
		}

		internal virtual string GetName() { return _name; }

		internal virtual void SetName(string value) { _name = value; }

		/// <summary>As in the engine, using a destroyed object throws.</summary>
		internal void ThrowIfDestroyed()
		{
			if (_destroyed)
			{
				throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
			}
		}

		/// <summary>A member-wise copy with its own instance id (for objects that are not in a scene).</summary>
		internal Object CloneShallow()
		{
			var copy = (Object)MemberwiseClone();
			copy._instanceId = Interlocked.Increment(ref _lastInstanceId);
			return copy;
		}

		private static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o._destroyed;
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public override bool Equals(object other)
		{
			var o = other as Object;
			if (ReferenceEquals(o, null) && other != null) return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return _instanceId;
		}

		public override string ToString()
		{
			return (IsNull(this) ? "null" : name) + " (" + GetType().FullName + ")";
		}

		/// <summary>Destroys the object at the end of the current frame.</summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			EngineLoop.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			EngineLoop.DestroyNow(obj);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			EngineLoop.DestroyNow(obj);
		}

		/// <summary>Keeps the object's root game object when scenes are loaded.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go == null) return;
			SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static Object Instantiate(Object original)
		{
			return ObjectCloner.Clone(original);
		}

		/// <summary>The first live component of type T on an active game object.</summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineLoop.FindObjects(type, false))
			{
				return o;
			}
			return null;
		}
	}
}
