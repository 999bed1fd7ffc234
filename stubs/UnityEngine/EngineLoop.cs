// Stand-in for the Unity engine: the frame loop. It keeps the live objects, delivers the
// MonoBehaviour messages (found by name through reflection), steps coroutines, advances Time and
// destroys what was destroyed during the frame. The start example and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private static readonly List<GameObject> GameObjects = new List<GameObject>();
		private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		private static readonly List<Object> Destroys = new List<Object>();
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		private static readonly object EndOfFrame = new object();

		[ThreadStatic]
		internal static GameObject ConstructingOwner;

		/// <summary>Seconds that every frame lasts (Time.deltaTime at time scale 1).</summary>
		public static float FrameTime = 1f / 30f;

		/// <summary>Set by Application.Quit().</summary>
		public static bool QuitRequested { get; set; }

		#region Frames

		/// <summary>
		/// Runs one frame: scene loads, pending Start calls, Update, coroutines, LateUpdate, coroutines
		/// waiting for the end of the frame, then destroys what was destroyed during the frame.
		/// </summary>
		public static void Step()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = FrameTime;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.unscaledTime += FrameTime;
			Time.time += Time.deltaTime;

			SceneManager.ProcessPendingLoads();
			RunStarts();

			foreach (MonoBehaviour b in Behaviours.ToArray())
			{
				if (b._isOn && b._started && !b._destroyed) Send(b, "Update", null);
			}

			RunCoroutines(false);

			foreach (MonoBehaviour b in Behaviours.ToArray())
			{
				if (b._isOn && b._started && !b._destroyed) Send(b, "LateUpdate", null);
			}

			RunCoroutines(true);
			FlushDestroys();
		}

		/// <summary>Delivers OnApplicationQuit to the live behaviours.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour b in LiveAwokenBehaviours())
			{
				Send(b, "OnApplicationQuit", null);
			}
		}

		/// <summary>Delivers OnApplicationFocus and OnApplicationPause, as an app going to or back from the background.</summary>
		public static void Pause(bool paused)
		{
			if (paused)
			{
				foreach (MonoBehaviour b in LiveAwokenBehaviours()) Send(b, "OnApplicationFocus", new object[] { false });
				foreach (MonoBehaviour b in LiveAwokenBehaviours()) Send(b, "OnApplicationPause", new object[] { true });
			}
			else
			{
				foreach (MonoBehaviour b in LiveAwokenBehaviours()) Send(b, "OnApplicationPause", new object[] { false });
				foreach (MonoBehaviour b in LiveAwokenBehaviours()) Send(b, "OnApplicationFocus", new object[] { true });
			}
		}

		/// <summary>
		/// Puts an asset under a Resources path, for Resources.Load to find (no assets ship with this
		/// build). A game object (or the one of a component) becomes a prefab: with its children it
		/// leaves its scene and counts as inactive, so its scripts get no messages; Instantiate copies
		/// it as active as it was. Register a game object before adding its components, so that their
		/// Awake waits for the copies.
		/// </summary>
		public static void AddResource(string path, Object asset)
		{
			var go = asset as GameObject;
			if (go == null && asset is Component) go = ((Component)asset)._gameObject;
			if (go != null)
			{
				go = go._transform.root._gameObject;
				go._isPrefab = true;
				foreach (Transform t in go._transform.SelfAndDescendants()) t._gameObject._scene = null;
				RefreshTree(go);
			}
			Resources.Add(path, asset);
		}

		/// <summary>Destroys every object (with OnDisable and OnDestroy), forgets scenes, coroutines and unsaved preferences, and resets time.</summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObjects.ToArray())
			{
				if (!go._destroyed && go._transform._parent == null) DestroyNow(go);
			}
			GameObjects.Clear();
			Behaviours.Clear();
			Coroutines.Clear();
			Destroys.Clear();
			SceneManager.Reset();
			Resources.Clear();
			PlayerPrefs.Unload();
			Time.frameCount = 0;
			Time.time = 0f;
			Time.unscaledTime = 0f;
			Time.deltaTime = 0f;
			Time.unscaledDeltaTime = 0f;
			Time.timeScale = 1f;
			QuitRequested = false;
		}

		private static IEnumerable<MonoBehaviour> LiveAwokenBehaviours()
		{
			foreach (MonoBehaviour b in Behaviours.ToArray())
			{
				if (!b._destroyed && b._awoken && b._gameObject.activeInHierarchy) yield return b;
			}
		}

		private static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour b in Behaviours.ToArray())
				{
					if (b._isOn && !b._started && !b._destroyed)
					{
						b._started = true;
						any = true;
						Send(b, "Start", null);
					}
				}
			}
		}

		#endregion

		#region Objects

		internal static void Register(GameObject go)
		{
			GameObjects.Add(go);
		}

		internal static void Register(MonoBehaviour behaviour)
		{
			Behaviours.Add(behaviour);
		}

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			foreach (GameObject go in GameObjects.ToArray())
			{
				if (!go._destroyed) yield return go;
			}
		}

		/// <summary>Components of the type (or game objects, when the type is GameObject) on live game objects.</summary>
		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			foreach (GameObject go in LiveGameObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go))
				{
					yield return go;
					continue;
				}
				foreach (Component c in go._components.ToArray())
				{
					if (type.IsInstanceOfType(c) && !c._destroyed) yield return c;
				}
			}
		}

		internal static Component CreateComponent(Type type, GameObject owner)
		{
			GameObject previous = ConstructingOwner;
			ConstructingOwner = owner;
			try
			{
				var component = (Component)Activator.CreateInstance(type, true);
				component._gameObject = owner;
				return component;
			}
			finally
			{
				ConstructingOwner = previous;
			}
		}

		/// <summary>Brings the behaviour's messages in line with its state: Awake once its object is active, then OnEnable or OnDisable as it turns on or off.</summary>
		internal static void Refresh(MonoBehaviour b)
		{
			if (b._destroyed) return;
			if (IsActive(b) && !b._awoken)
			{
				b._awoken = true;
				Send(b, "Awake", null);
			}
			bool active = IsActive(b);
			bool on = active && b._enabled && b._awoken;
			if (on != b._isOn)
			{
				b._isOn = on;
				Send(b, on ? "OnEnable" : "OnDisable", null);
			}
			if (!active) StopCoroutines(b, c => true);
		}

		private static bool IsActive(MonoBehaviour b)
		{
			GameObject go = b._gameObject;
			return !b._destroying && go != null && !go._destroyed && !go._destroying && go.activeInHierarchy;
		}

		/// <summary>Refreshes every behaviour of the game object and its children (after SetActive or SetParent).</summary>
		internal static void RefreshTree(GameObject root)
		{
			foreach (Transform t in root._transform.SelfAndDescendants())
			{
				foreach (Component c in t._gameObject._components.ToArray())
				{
					var b = c as MonoBehaviour;
					if (b != null) Refresh(b);
				}
			}
		}

		internal static void QueueDestroy(Object target)
		{
			Destroys.Add(target);
		}

		private static void FlushDestroys()
		{
			// OnDestroy may destroy more; those go in the same frame.
			while (Destroys.Count > 0)
			{
				Object[] due = Destroys.ToArray();
				Destroys.Clear();
				foreach (Object target in due)
				{
					DestroyNow(target);
				}
			}
		}

		internal static void DestroyNow(Object target)
		{
			if (ReferenceEquals(target, null) || target._destroyed) return;

			var go = target as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}

			var component = target as Component;
			if (component != null)
			{
				if (component is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				var b = component as MonoBehaviour;
				if (b != null)
				{
					b._destroying = true;
					Refresh(b);
					if (b._awoken) Send(b, "OnDestroy", null);
					Behaviours.Remove(b);
				}
				if (component._gameObject != null) component._gameObject._components.Remove(component);
				component._destroyed = true;
				return;
			}

			target._destroyed = true;
		}

		private static void DestroyGameObject(GameObject root)
		{
			var tree = new List<GameObject>();
			foreach (Transform t in root._transform.SelfAndDescendants())
			{
				if (!t._gameObject._destroyed) tree.Add(t._gameObject);
			}
			foreach (GameObject go in tree) go._destroying = true;
			foreach (GameObject go in tree)
			{
				foreach (Component c in go._components.ToArray())
				{
					var b = c as MonoBehaviour;
					if (b != null) Refresh(b);
				}
			}
			foreach (GameObject go in tree)
			{
				foreach (Component c in go._components.ToArray())
				{
					var b = c as MonoBehaviour;
					if (b != null && b._awoken && !b._destroyed) Send(b, "OnDestroy", null);
				}
			}
			if (root._transform._parent != null) root._transform._parent._children.Remove(root._transform);
			foreach (GameObject go in tree)
			{
				foreach (Component c in go._components)
				{
					c._destroyed = true;
				}
				go._destroyed = true;
			}
			GameObjects.RemoveAll(g => g._destroyed);
			Behaviours.RemoveAll(b => b._destroyed);
		}

		#endregion

		#region Messages

		/// <summary>The most derived instance method of that name and parameter count, public or not.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			Dictionary<string, MethodInfo> byName;
			if (!Methods.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				Methods[type] = byName;
			}
			string key = name + "/" + parameterCount;
			MethodInfo found;
			if (byName.TryGetValue(key, out found)) return found;

			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount)
					{
						found = m;
						break;
					}
				}
				if (found != null) break;
			}
			byName[key] = found;
			return found;
		}

		/// <summary>Calls a message on the behaviour if it has it; an IEnumerator result runs as a coroutine. Errors are logged.</summary>
		private static bool Send(MonoBehaviour b, string name, object[] args)
		{
			MethodInfo method = FindMethod(b.GetType(), name, args == null ? 0 : args.Length);
			if (method == null) return false;
			try
			{
				object result = method.Invoke(b, args);
				var routine = result as IEnumerator;
				if (routine != null && b._gameObject.activeInHierarchy) StartCoroutine(b, routine, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}

		#endregion

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { _owner = owner, _routine = routine, _methodName = methodName };
			Coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in Coroutines.ToArray())
			{
				if (c._owner == owner && !c._finished && match(c)) c._finished = true;
			}
			Coroutines.RemoveAll(c => c._finished);
		}

		private static void Advance(Coroutine c)
		{
			bool more;
			try
			{
				more = c._routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more || c._finished)
			{
				c._finished = true;
				// A coroutine that waits on this one goes on at once.
				foreach (Coroutine parent in Coroutines.ToArray())
				{
					if (parent._waitFor == c && !parent._finished) Advance(parent);
				}
				return;
			}

			object current = c._routine.Current;
			c._waitFor = null;
			c._waitFrame = Time.frameCount;
			if (current is WaitForSeconds)
			{
				c._waitFor = current;
				c._waitUntil = Time.time + ((WaitForSeconds)current)._seconds;
			}
			else if (current is WaitForEndOfFrame)
			{
				c._waitFor = EndOfFrame;
			}
			else if (current is Coroutine || current is AsyncOperation || current is CustomYieldInstruction)
			{
				c._waitFor = current;
			}
			else if (current is IEnumerator)
			{
				c._waitFor = StartCoroutine(c._owner, (IEnumerator)current, null);
			}
		}

		private static bool IsReady(Coroutine c, bool endOfFrame)
		{
			object wait = c._waitFor;
			if (wait == EndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (wait == null) return Time.frameCount > c._waitFrame;
			if (wait is WaitForSeconds) return Time.time >= c._waitUntil;
			if (wait is Coroutine) return ((Coroutine)wait)._finished;
			if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
			if (wait is CustomYieldInstruction) return !((CustomYieldInstruction)wait).keepWaiting;
			return true;
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in Coroutines.ToArray())
			{
				if (c._finished) continue;
				MonoBehaviour owner = c._owner;
				if (owner._destroyed || !IsActive(owner))
				{
					c._finished = true;
					continue;
				}
				if (IsReady(c, endOfFrame)) Advance(c);
			}
			Coroutines.RemoveAll(c => c._finished);
		}

		#endregion
	}
}
