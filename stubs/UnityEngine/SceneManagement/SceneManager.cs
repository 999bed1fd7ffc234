// Stand-in for the Unity engine: scene loading. No scene content ships, so a loaded scene starts
// empty, unless the start gave that scene's name content to build (SetSceneContent, which plays
// the scene file's part). As in the engine, LoadScene completes at the start of the next frame
// (EngineLoop.Step); a Single load destroys the objects of the other scenes, except those kept by DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		private struct PendingLoad
		{
			public SceneData Scene;
			public LoadSceneMode Mode;
			public AsyncOperation Operation;
		}

		private static readonly List<SceneData> Loaded = new List<SceneData>();
		private static readonly List<PendingLoad> Pending = new List<PendingLoad>();
		private static readonly List<string> BuildOrder = new List<string>();
		private static readonly Dictionary<string, Action> Contents = new Dictionary<string, Action>();
		private static SceneData _active;
		private static SceneData _dontDestroyOnLoad;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>The scene that new game objects go to; an unnamed one before any load.</summary>
		internal static SceneData ActiveSceneData
		{
			get
			{
				if (_active == null)
				{
					_active = new SceneData { Name = string.Empty, BuildIndex = -1, IsLoaded = true };
					Loaded.Add(_active);
				}
				return _active;
			}
		}

		public static Scene GetActiveScene()
		{
			return new Scene(ActiveSceneData);
		}

		/// <summary>The loaded (or loading) scene of that name; not valid when there is none.</summary>
		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData s in Loaded)
			{
				if (s.Name == name) return new Scene(s);
			}
			foreach (PendingLoad p in Pending)
			{
				if (p.Scene.Name == name) return new Scene(p.Scene);
			}
			return default(Scene);
		}

		/// <summary>
		/// Not the engine's: what the scene of that name holds, built into it each time it loads,
		/// as the engine builds a scene from its file.
		/// </summary>
		public static void SetSceneContent(string sceneName, Action build)
		{
			Contents[sceneName] = build;
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			QueueLoad(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return QueueLoad(sceneName, mode);
		}

		private static AsyncOperation QueueLoad(string sceneName, LoadSceneMode mode)
		{
			// Scenes get build indices in the order they are first loaded.
			int index = BuildOrder.IndexOf(sceneName);
			if (index < 0)
			{
				BuildOrder.Add(sceneName);
				index = BuildOrder.Count - 1;
			}
			var load = new PendingLoad
			{
				Scene = new SceneData { Name = sceneName, BuildIndex = index },
				Mode = mode,
				Operation = new AsyncOperation()
			};
			Pending.Add(load);
			return load.Operation;
		}

		internal static void ProcessPendingLoads()
		{
			while (Pending.Count > 0)
			{
				PendingLoad load = Pending[0];
				Pending.RemoveAt(0);

				if (load.Mode == LoadSceneMode.Single)
				{
					foreach (SceneData s in Loaded.ToArray())
					{
						if (s != _dontDestroyOnLoad) Unload(s);
					}
				}

				load.Scene.IsLoaded = true;
				Loaded.Add(load.Scene);
				if (load.Mode == LoadSceneMode.Single) _active = load.Scene;
				BuildContent(load.Scene);
				load.Operation.Complete();
				if (sceneLoaded != null) sceneLoaded(new Scene(load.Scene), load.Mode);
			}
		}

		/// <summary>The scene's content, its new objects going to that scene.</summary>
		private static void BuildContent(SceneData scene)
		{
			Action build;
			if (!Contents.TryGetValue(scene.Name, out build)) return;
			SceneData active = _active;
			_active = scene;
			try
			{
				build();
			}
			finally
			{
				_active = active;
			}
		}

		private static void Unload(SceneData scene)
		{
			foreach (GameObject root in new Scene(scene).GetRootGameObjects())
			{
				EngineLoop.DestroyNow(root);
			}
			scene.IsLoaded = false;
			Loaded.Remove(scene);
			if (_active == scene) _active = null;
		}

		internal static void MoveToDontDestroyOnLoad(GameObject root)
		{
			if (_dontDestroyOnLoad == null)
			{
				_dontDestroyOnLoad = new SceneData { Name = "DontDestroyOnLoad", BuildIndex = -1, IsLoaded = true };
			}
			foreach (Transform t in root.transform.SelfAndDescendants())
			{
				t.gameObject._scene = _dontDestroyOnLoad;
			}
		}

		/// <summary>Forgets every scene, pending load and event handler.</summary>
		internal static void Reset()
		{
			Loaded.Clear();
			Pending.Clear();
			BuildOrder.Clear();
			Contents.Clear();
			_active = null;
			_dontDestroyOnLoad = null;
			sceneLoaded = null;
		}
	}
}
