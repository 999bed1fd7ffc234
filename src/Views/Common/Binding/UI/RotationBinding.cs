/*
 * Rotates the Target transform about the z axis to the angle held in a bound integer property, and
 * reapplies the angle on each change. Bind subscribes only when the found property can be read as
 * Property<int>.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
	[AddComponentMenu("Braredex/Binding/Rotation Binding")]
	[System.ObsoleteAttribute]
	public class RotationBinding : NguiBinding
	{
		public Transform Target;

		private Property<int> _property;

		protected override void Bind ()
		{
			var prop = FindProperty (Path);
			if (prop == null) {
				return;
			}

			if (!prop.TryGetProperty (out _property)) {
				return;
			}

			prop.OnChange += OnChange;
		}

		protected override void Unbind ()
		{
			Unsubscribe (ref this._property);
		}

		protected override void OnChange ()
		{
			// The property is converted implicitly into the z angle in degrees; the x and y angles
			// are always reset to zero.
			Target.eulerAngles = new Vector3 (0, 0, _property);
		}	
	}
}
