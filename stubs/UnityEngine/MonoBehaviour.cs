// Stand-in for the Unity engine: the base of the game's scripts. EngineLoop delivers their messages
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, ...) and runs their coroutines.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		internal bool _started;
		internal bool _isOn;
		internal bool _destroying;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// A null routine logs an error and gives null in this stub, unlike Unity, which throws
			// a NullReferenceException.
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: the routine is null");
				return null;
			}
			if (_gameObject == null || !_gameObject.activeInHierarchy || _destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + (_gameObject != null && !_gameObject._destroyed ? _gameObject.GetName() : string.Empty) + "' is inactive!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = EngineLoop.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? EngineLoop.FindMethod(GetType(), methodName, 1);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (_gameObject == null || !_gameObject.activeInHierarchy || _destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + (_gameObject != null && !_gameObject._destroyed ? _gameObject.GetName() : string.Empty) + "' is inactive!");
				return null;
			}
			var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			EngineLoop.StopCoroutines(this, c => c._routine == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			EngineLoop.StopCoroutines(this, c => c == routine);
		}

		public void StopCoroutine(string methodName)
		{
			EngineLoop.StopCoroutines(this, c => c._methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopCoroutines(this, c => true);
		}
	}
}
