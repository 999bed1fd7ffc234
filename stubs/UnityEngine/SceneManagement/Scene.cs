// Stand-in for the Unity engine: a handle to a scene; the default one is not valid.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		private readonly SceneData _data;

		internal Scene(SceneData data)
		{
			_data = data;
		}

		internal SceneData Data { get { return _data; } }

		public string name { get { return _data != null ? _data.Name : null; } }

		public int buildIndex { get { return _data != null ? _data.BuildIndex : -1; } }

		public int handle { get { return _data != null ? _data.Handle : 0; } }

		public bool isLoaded { get { return _data != null && _data.IsLoaded; } }

		public int rootCount { get { return GetRootGameObjects().Length; } }

		public bool IsValid()
		{
			return _data != null;
		}

		public GameObject[] GetRootGameObjects()
		{
			var roots = new List<GameObject>();
			if (_data == null) return roots.ToArray();
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (go._scene == _data && go.transform.parent == null) roots.Add(go);
			}
			return roots.ToArray();
		}

		public static bool operator ==(Scene lhs, Scene rhs) { return lhs._data == rhs._data; }
		public static bool operator !=(Scene lhs, Scene rhs) { return lhs._data != rhs._data; }
		public override bool Equals(object other) { return other is Scene && ((Scene)other)._data == _data; }
		public override int GetHashCode() { return handle; }
	}
}
