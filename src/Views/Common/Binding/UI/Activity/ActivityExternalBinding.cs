/*
 * Activity bindings with external targets: one named GameObject, a list of them, or a list whose
 * tweeners restart on each change.
 */
using System;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI.Activity {
	[AddComponentMenu("Braredex/Binding/Activity External Binding")]
	[Obsolete]
	public class ActivityExternalBinding : ActivityBaseBinding {
		public GameObject Target;

		protected override GameObject ActivityTarget {
			get { return Target; }
		}
	}

	[Obsolete]
	public class ActivityExternalMultiBinding : ActivityBaseBinding {
		public System.Collections.Generic.List<GameObject> Targets;

		private int _currentIndex = -1;

		protected override GameObject ActivityTarget {
			get { return Targets == null || Targets.Count == 0 || _currentIndex >= Targets.Count ? null : Targets[_currentIndex]; }
		}
        
		/// <summary>
		/// Steps _currentIndex through every entry, so each base ApplyNewValue call sees the next
		/// target through ActivityTarget. The index is set back to 0 afterwards.
		/// </summary>
		protected override void ApplyNewValue(bool newValue) {
			if (Targets == null || Targets.Count == 0) {
				return;
			}

			_currentIndex = 0;
			while(_currentIndex < Targets.Count) {
				base.ApplyNewValue(newValue);
				_currentIndex ++;
			}
			_currentIndex = 0;
		}
		
	}

	[Obsolete]
	public class ActivityExternalTweenableMultiBinding : ActivityExternalMultiBinding {
		public System.Collections.Generic.List<UITweener> TargetsTweeners;

		protected override void ApplyNewValue(bool newValue) {
			// Targets are applied first; then every tweener restarts and plays forward, whether
			// the value is true or false.
			base.ApplyNewValue(newValue);
			if (TargetsTweeners == null || TargetsTweeners.Count == 0) {
				return;
			}

			for (int i = 0; i < TargetsTweeners.Count; i++) {
				TargetsTweeners[i].ResetToBeginning();
				TargetsTweeners[i].PlayForward();
			}
		}
	}
}
