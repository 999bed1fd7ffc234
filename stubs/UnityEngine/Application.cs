// Stand-in for the Unity engine: the running application (paths, frame rate, quitting, links).
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Application
	{
		private static string _productName;

		public static bool isPlaying { get { return true; } }

		public static int targetFrameRate { get; set; } = -1;

		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		/// <summary>The name of the program that runs the engine.</summary>
		public static string productName
		{
			get
			{
				if (_productName == null)
				{
					Assembly entry = Assembly.GetEntryAssembly();
					_productName = entry != null ? entry.GetName().Name : "Game";
				}
				return _productName;
			}
		}

		/// <summary>A folder under the user's home that lasts between runs.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), productName);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(Path.GetTempPath(), productName);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			EngineLoop.QuitRequested = true;
		}
	}
}
