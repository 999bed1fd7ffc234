// Stand-in for the Unity engine: a handle to a scene; the default one names no scene.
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

		public string name { get { return _data != null ? _data.Name : null; } }

		public int buildIndex { get { return _data != null ? _data.BuildIndex : -1; } }

		public bool isLoaded { get { return _data != null && _data.IsLoaded; } }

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
	}
}
