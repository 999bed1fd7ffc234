/*
 * Activity binding that hands its own GameObject to ActivityBaseBinding as the target.
 */
using System;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI.Activity {
	[AddComponentMenu("Braredex/Binding/Activity Binding")]
	[Obsolete("Use ActivityBinding2")]
	public class ActivityBinding : ActivityBaseBinding {
		protected override GameObject ActivityTarget {
			get { return gameObject; }
		}
	}
}
