/*
 * Writes a bound number into the absolute offset of this object's UIWidget left or right anchor,
 * chosen by TargetType. The error flag in Obsolete makes any reference to the class a compile
 * error.
 */
using System;

using UnityEngine;

namespace Assets.Views.Common.Binding.Geometry
{
	[AddComponentMenu("Braredex/Binding/Anchor Offset Binding")]
    [Serializable]
    [Obsolete("Not used", true)]
	public class AnchorOffsetBinding : NguiNumericBinding
	{
		public enum Target
		{
			RightAnchor,
			LeftAnchor
		}

		public Target TargetType;

		protected override void ApplyNewValue(double newValue)
		{
			// The cast truncates toward zero, so 12.9 becomes 12 and -3.7 becomes -3.
			var integerValue = (int)newValue;

			var widget = transform.GetComponent<UIWidget>();
			switch (TargetType)
			{
				case Target.RightAnchor:
					widget.rightAnchor.absolute = integerValue;
					break;
				case Target.LeftAnchor:
					widget.leftAnchor.absolute = integerValue;
					break;
			}
		}
	}
}
