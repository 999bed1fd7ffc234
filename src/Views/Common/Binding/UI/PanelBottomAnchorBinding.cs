/*
 * Moves one anchor of this object's UIPanel between two offsets according to a bound boolean. True
 * writes Offset1 and false writes Offset2 to the anchor's absolute value, and then UpdateAnchors
 * refreshes the panel. Anchor chooses the side.
 */
using System;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
	[Serializable]
	[System.ObsoleteAttribute]
	[AddComponentMenu ("Braredex/Binding/Panel Bottom Anchor Binding")]
	public class PanelBottomAnchorBinding : NguiBooleanBinding
	{
		public AnchorSides Anchor = AnchorSides.Bottom;
		public int Offset1;
		public int Offset2;
		public GameObject TargetObject;

		private UIPanel _uiPanel;

		public enum AnchorSides
		{
			Left,
			Right,
			Top,
			Bottom
		}

		protected override void OnAwake ()
		{
			_uiPanel = this.gameObject.GetComponent<UIPanel> ();
		}

		protected override void ApplyNewValue (bool newValue)
		{
			
			if (_uiPanel == null || TargetObject == null) {
				return;
			}
			
			UIRect.AnchorPoint anchor = null;
			switch (Anchor) {
			case AnchorSides.Bottom:
				anchor = _uiPanel.bottomAnchor;
				break;
			case AnchorSides.Top:
				anchor = _uiPanel.topAnchor;
				break;
			case AnchorSides.Left:
				anchor = _uiPanel.leftAnchor;
				break;
			case AnchorSides.Right:
				anchor = _uiPanel.rightAnchor;
				break;
			}

			if (anchor == null) {
				return;
			}

			// An anchor with no target is first pointed at TargetObject; an existing target is
			// kept.
			if (anchor.target == null) {
				anchor.target = TargetObject.transform;
			}

			// For example, Offset1 40 and Offset2 0 set the chosen edge's absolute offset to 40
			// while the value is true.
			anchor.absolute = newValue ? Offset1 : Offset2;
			_uiPanel.UpdateAnchors ();
		}
	}
}
