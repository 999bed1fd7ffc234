/*
 * Calls Execute on the target layout whenever the base listener reports a change, if a target is
 * set.
 */
using Assets.Views.Base.Common.BindingListeners;
using Assets.Views.Common.Layouts;

using UnityEngine;

namespace Assets.Views.Common.BindingListeners
{
	public class LayoutResetListener : BaseBindingListener<BaseLayout>
	{
		protected override void OnChange()
		{
			if (TargetObject)
			{
				TargetObject.Execute();
			}
		}
	}
}
