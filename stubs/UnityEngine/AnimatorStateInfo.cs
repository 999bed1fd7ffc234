// Stand-in for the Unity engine: the state an Animator plays.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private readonly string _name;

		internal AnimatorStateInfo(string name)
		{
			_name = name;
		}

		public bool IsName(string name)
		{
			return _name == name;
		}

		public float normalizedTime { get { return 0f; } }

		public int fullPathHash { get { return Hash(_name ?? string.Empty); } }

		private static readonly System.Collections.Generic.Dictionary<int, string> Names = new System.Collections.Generic.Dictionary<int, string>();

		/// <summary>A stable hash of a state name (FNV-1a), remembered so that Play can find the name again.</summary>
		private static int Hash(string name)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char c in name)
				{
					h = (h ^ c) * 16777619;
				}
				lock (Names) Names[(int)h] = name;
				return (int)h;
			}
		}

		internal static string NameOfHash(int hash)
		{
			string name;
			lock (Names) return Names.TryGetValue(hash, out name) ? name : null;
		}
	}
}
