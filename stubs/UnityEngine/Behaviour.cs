// Stand-in for the Unity engine: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				var behaviour = this as MonoBehaviour;
				if (behaviour != null) EngineLoop.Refresh(behaviour);
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
	}
}
