// Stand-in for the Unity engine: a downloaded asset bundle. The engine's bundle format is not
// read here, so a bundle holds its bytes but yields no assets.
using System;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		private byte[] _bytes;

		internal AssetBundle(string name, byte[] bytes)
		{
			this.name = name;
			_bytes = bytes;
		}

		public Object LoadAsset(string name)
		{
			return null;
		}

		public Object LoadAsset(string name, Type type)
		{
			return null;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			_bytes = null;
			EngineLoop.DestroyNow(this);
		}
	}
}
