// Stand-in for the Unity engine: assets in the build's Resources folders. No art or data ships with
// this build, so a path finds only what the host put there with EngineLoop.AddResource.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

		internal static void Add(string path, Object asset)
		{
			Assets[path] = asset;
		}

		internal static void Clear()
		{
			Assets.Clear();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		/// <summary>
		/// The live asset at the path when it is of the type, else null; for a prefab, its component of
		/// the type (or its game object).
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (path == null || !Assets.TryGetValue(path, out asset) || asset == null) return null;
			if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
			var go = asset as GameObject;
			if (go == null && asset is Component) go = ((Component)asset).gameObject;
			if (go == null) return null;
			if (systemTypeInstance == typeof(GameObject)) return go;
			return typeof(Component).IsAssignableFrom(systemTypeInstance) ? go.GetComponent(systemTypeInstance) : null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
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

		/// <summary>Every live object of the type, inactive ones and prefabs included.</summary>
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			var result = new List<T>();
			foreach (Object o in EngineLoop.FindObjects(typeof(T), true))
			{
				result.Add((T)o);
			}
			foreach (Object asset in Assets.Values)
			{
				if (asset is T && asset && !(asset is GameObject) && !result.Contains((T)asset)) result.Add((T)asset);
			}
			return result.ToArray();
		}
	}
}
