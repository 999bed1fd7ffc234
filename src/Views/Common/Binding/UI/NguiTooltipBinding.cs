/*
 * Stores the bound text and shows it as an NGUI tooltip when the widget receives OnTooltip(true).
 * OnTooltip(false) hides the tooltip, and empty text shows nothing.
 */
using Assets.Views.Common.Binding.UI.Text;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
	[System.ObsoleteAttribute("Not used", true)]
	[AddComponentMenu("NGUI/NData/Tooltip Binding")]
	public class NguiTooltipBinding : NguiTextBinding
	{
		private string _tooltipText;

		protected void OnTooltip (bool show)
		{
			if (!show) {
				UITooltip.Show (null);
				return;
			}

			if (string.IsNullOrEmpty (this._tooltipText)) {
				return;
			}

			UITooltip.Show (this._tooltipText);
		}

		protected override void ApplyNewValue (string newValue)
		{
			this._tooltipText = newValue;
		}
	}
}
