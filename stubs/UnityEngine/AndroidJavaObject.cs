// Stand-in for the Unity engine: a Java object on Android. Off Android nothing is called: calls do
// nothing and return defaults (a Java object result is another such inert object).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Default<T>();
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Default<T>();
		}

		public T Get<T>(string fieldName)
		{
			return Default<T>();
		}

		public T GetStatic<T>(string fieldName)
		{
			return Default<T>();
		}

		public void Dispose()
		{
		}

		private static T Default<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(string.Empty);
			if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(string.Empty);
			return default(T);
		}
	}
}
