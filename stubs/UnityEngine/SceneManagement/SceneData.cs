// Stand-in for the Unity engine: what the engine keeps of one loaded scene.
namespace UnityEngine.SceneManagement
{
	internal sealed class SceneData
	{
		internal string Name;
		internal int BuildIndex;
		internal bool IsLoaded;
	}
}
