/*
 * GetValue returns and SetValue assigns this transform's local Euler angles, in degrees, as the
 * Vector3 for the base binding.
 */
using System;

using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Common.Binding.Geometry
{
	[AddComponentMenu("NGUI/NData/Local Euler Angles Binding")]
	[Serializable]
	public class NguiLocalEulerAnglesBinding : NguiPollingVector3Binding
	{
		protected override Vector3 GetValue()
		{
			return this.gameObject.transform.localEulerAngles;
		}

		/// <summary>
		/// Unity stores rotation as a quaternion, so a value read back may differ but be
		/// equivalent, such as 360 read as 0.
		/// </summary>
		protected override void SetValue(Vector3 value)
		{
			this.gameObject.transform.localEulerAngles = value;
		}
	}
}
