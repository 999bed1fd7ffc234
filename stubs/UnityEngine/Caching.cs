// Stand-in for the Unity engine: the download cache of asset bundles, kept in memory.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Caching
	{
		/// <summary>
		/// Memory only: empty at each start, unlike Unity's cache, which is kept on disk.
		/// </summary>
		private static readonly Dictionary<string, byte[]> Cached = new Dictionary<string, byte[]>();

		public static bool ready { get { return true; } }

		public static bool IsVersionCached(string url, int version)
		{
			lock (Cached)
			{
				return Cached.ContainsKey(Key(url, version));
			}
		}

		internal static byte[] Get(string url, int version)
		{
			lock (Cached)
			{
				byte[] bytes;
				return Cached.TryGetValue(Key(url, version), out bytes) ? bytes : null;
			}
		}

		internal static void Put(string url, int version, byte[] bytes)
		{
			lock (Cached)
			{
				Cached[Key(url, version)] = bytes;
			}
		}

		private static string Key(string url, int version)
		{
			return version + "|" + url;
		}
	}
}
