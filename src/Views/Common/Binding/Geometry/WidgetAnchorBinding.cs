/*
 * Boolean binding that points one anchor of the UIWidget on its own GameObject at TargetObject.
 * The anchor's absolute offset is Offset1 when the value is true and Offset2 when it is false.
 * OnAwake caches the widget, and ApplyNewValue does nothing while the widget or TargetObject is
 * missing.
 */
using System;
using UnityEngine;

namespace Assets.Views.Common.Binding.Geometry {
 
	[Serializable]
	[AddComponentMenu("Braredex/Binding/Widget Bottom Anchor Binding")]
	[Obsolete]
	public class WidgetAnchorBinding : UI.NguiBooleanBinding {
		public enum AnchorType {
			TopAnchor,
			BottomAnchor,
			LeftAnchor,
			RightAnchor
		}

		public enum Side {
			Top = 1,
			Bottom = 2,
			Center = 3
		}

		public int Offset1;
		public int Offset2;
		public GameObject TargetObject;
		public AnchorType Anchor;
		public Side AnchorSide = Side.Bottom;

		private UIWidget _uiWidget;
        
		protected override void OnAwake() {
			base.OnAwake();
			_uiWidget = gameObject.GetComponent<UIWidget>();
		}

		protected override void ApplyNewValue(bool newValue) {
			if (_uiWidget == null || TargetObject == null) {
				return;
			}
			SetAnchor(newValue);
		}

		private void SetSide(UIRect.AnchorPoint anchorPoint) {
			switch (AnchorSide) {
				case Side.Bottom:
					anchorPoint.SetToNearest(0f, 0f, 1f);
					break;
				case Side.Center:
					anchorPoint.SetToNearest(0f, 1f, 0f);
					break;
				case Side.Top:
					anchorPoint.SetToNearest(1f, 0f, 0f);
					break;
			}
		}

		private void SetAnchor(bool newValue) {
			// The bottom anchor is the starting choice, so an Anchor value outside the switch
			// still edits the bottom anchor.
			var anchor = _uiWidget.bottomAnchor;
			switch (Anchor) {
				case AnchorType.TopAnchor:
					anchor = _uiWidget.topAnchor;
					break;
				case AnchorType.BottomAnchor:
					anchor = _uiWidget.bottomAnchor;
					break;
				case AnchorType.LeftAnchor:
					anchor = _uiWidget.leftAnchor;
					break;
				case AnchorType.RightAnchor:
					anchor = _uiWidget.rightAnchor;
					break;
			}
			anchor.target = TargetObject.transform;
			// Example: with Offset1 20 and Offset2 -5, a false value gives an absolute offset of
			// -5 from TargetObject.
			anchor.absolute = newValue ? Offset1 : Offset2;
			// Recalculates the widget's placement from its anchors so the new target and offset
			// take effect.
			_uiWidget.UpdateAnchors();
		}

		private void UpdateWidgetAnchors(UIWidget currWidget) {
			var panelList = currWidget.GetComponentsInChildren<UIWidget>();
			if (panelList == null) {
				return;
			}
			foreach (UIWidget panel in panelList) {
				panel.UpdateAnchors();
			}
		}
	}
}
