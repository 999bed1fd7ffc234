/*
 * Forces the target progress bar to update whenever the base listener reports a change, if a
 * target is set.
 */
using Assets.Views.Base.Common.BindingListeners;
using Assets.Views.Common.Layouts;

using UnityEngine;

namespace Assets.Views.Common.BindingListeners
{
	class ProgressResetListener : BaseBindingListener<UIProgressBar>
	{
		protected override void OnChange()
		{
			if (TargetObject)
			{
				TargetObject.ForceUpdate();
			}
		}
	}
}
