using Assets.Views.Common.Layouts;

using UnityEngine;

namespace Assets.Views.Base.Common.BindingListeners
{
	/// <summary>
	/// TargetObject is the component acted on in OnChange; it may be on a different object from the
	/// sources.
	/// </summary>
	public abstract class BaseBindingListener<T> : BaseBindingListener where T : Component
	{
		public T TargetObject;
	}
}
