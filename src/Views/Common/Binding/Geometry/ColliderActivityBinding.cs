/*
 * Enables or disables this object's Collider to match the bound boolean, and does nothing when no
 * Collider is attached.
 */
using System;

using Assets.Views.Common.Binding.UI;
using UnityEngine;

namespace Assets.Views.Common.Binding.Geometry
{
	[AddComponentMenu("Braredex/Binding/Collider Activity Binding")]
	[Serializable]
    [Obsolete("Not used", true)]
	public class ColliderActivityBinding : NguiBooleanBinding
	{
		protected override void ApplyNewValue(bool newValue)
		{
			if (GetComponent<Collider>() != null)
			{
				GetComponent<Collider>().enabled = newValue;
			}
		}
	}
}
