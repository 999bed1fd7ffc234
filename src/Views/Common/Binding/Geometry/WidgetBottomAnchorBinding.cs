/*
 * Boolean binding marked obsolete as an error, so any code naming it fails to compile. On each
 * value it points all four anchors of the UIWidget on its GameObject at TargetObject and sets the
 * bottom anchor through SetSide. It then gives the bottom anchor the absolute offset Offset1 for
 * true or Offset2 for false. Finally it resets and updates the anchors of that widget and of every
 * UIWidget in its hierarchy.
 */
using System;
using UnityEngine;

namespace Assets.Views.Common.Binding.Geometry {
	[Serializable]
	[AddComponentMenu("Braredex/Binding/Widget Bottom Anchor Binding")]
	[Obsolete("Not used", true)]
	public class WidgetBottomAnchorBinding : UI.NguiBooleanBinding {
		public enum Side {
			Top = 1,
			Bottom = 2,
			Center = 3
		}

		public int Offset1;
		public int Offset2;
		public GameObject TargetObject;
		public Side side = Side.Top;

		private UIWidget _uiWidget;

		protected override void OnAwake() {
			base.OnAwake();
			_uiWidget = gameObject.GetComponent<UIWidget>();
		}

		protected override void ApplyNewValue(bool newValue) {
			if (_uiWidget == null || TargetObject == null) {
				return;
			}

			_uiWidget.topAnchor.target = TargetObject.transform;
			_uiWidget.leftAnchor.target = TargetObject.transform;
			_uiWidget.rightAnchor.target = TargetObject.transform;
			_uiWidget.bottomAnchor.target = TargetObject.transform;

			SetSide();
			_uiWidget.bottomAnchor.absolute = newValue ? Offset1 : Offset2;

			_uiWidget.ResetAnchors();
			_uiWidget.UpdateAnchors();

			UpdateWidgetAnchors(_uiWidget);
		}

		private void SetSide() {
			switch (side) {
				case Side.Top:
					_uiWidget.bottomAnchor.SetToNearest(0f, 0f, 1f);
					break;
				case Side.Center:
					_uiWidget.bottomAnchor.SetToNearest(0f, 1f, 0f);
					break;
				case Side.Bottom:
					_uiWidget.bottomAnchor.SetToNearest(1f, 0f, 0f);
					break;
			}
		}

		private void UpdateWidgetAnchors(UIWidget currWidget) {
			// GetComponentsInChildren includes the widget itself, so it gets updated a second time
			// here.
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
