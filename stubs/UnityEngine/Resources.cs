// Stand-in for the Unity engine: assets in the build's Resources folders. No art or data ships
// with this build, so loading finds nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			return null;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return null;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return new ResourceRequest(Load<T>(path));
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			var operation = new AsyncOperation();
			operation.Complete();
			return operation;
		}

		/// <summary>Every live object of the type, inactive ones included.</summary>
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			var result = new List<T>();
			foreach (Object o in EngineLoop.FindObjects(typeof(T), true))
			{
				result.Add((T)o);
			}
			return result.ToArray();
		}
	}
}
