// Stand-in for the Unity engine: an asynchronous Resources load, completed at once.
namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		private readonly Object _asset;

		internal ResourceRequest(Object asset)
		{
			_asset = asset;
			Complete();
		}

		public Object asset { get { return _asset; } }
	}
}
