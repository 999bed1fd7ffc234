using UnityEngine;

namespace Assets.Views.Common.Binding.UI.Activity
{
	/// <summary>
	/// Switches ActivityTarget on for true and off for false.
	/// </summary>
	public abstract class ActivityBaseBinding : NguiBooleanBinding
	{
		protected abstract GameObject ActivityTarget { get; }

		protected override void ApplyNewValue(bool newValue)
		{
			var target = ActivityTarget;
			if (target != null)
			{
				target.SetActive(newValue);
			}
		}
	}
}
