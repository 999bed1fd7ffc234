/*
 * Runs the delegates listed in onClick when OnClick is invoked, and does nothing while the
 * component is disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Base.Common.Misc
{
	[Serializable]
	public class OnClickNotifier : MonoBehaviour
	{
		[HideInInspector]
		public List<EventDelegate> onClick = new List<EventDelegate>();

		public virtual void OnClick()
		{
			if (!enabled) return;

			if (EventDelegate.IsValid(this.onClick))
			{
				EventDelegate.Execute(this.onClick);
			}
		}
	}
}
