// Stand-in for the Unity engine: a shader. No shaders ship; Find makes a named one, and property
// names map to stable ids.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
		private static readonly Dictionary<string, Shader> Found = new Dictionary<string, Shader>();

		private Shader(string name)
		{
			this.name = name;
		}

		public static Shader Find(string name)
		{
			Shader shader;
			if (!Found.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader(name);
				Found[name] = shader;
			}
			return shader;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!Ids.TryGetValue(name, out id))
			{
				id = Ids.Count + 1;
				Ids[name] = id;
			}
			return id;
		}

		internal static string IdToName(int id)
		{
			foreach (var pair in Ids)
			{
				if (pair.Value == id) return pair.Key;
			}
			return null;
		}
	}
}
