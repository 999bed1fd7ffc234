/*
 * Switches the slider on this object between filling left to right and right to left according to
 * a bound boolean. It mirrors the thumb sprite and moves the thumb and container pivots to the
 * matching side. The slider and any ProgressAnimator are then forced to update so the new
 * direction shows immediately.
 */
using System;
using Assets.Views.Controls.Bindings;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
	[Serializable]
	[System.ObsoleteAttribute]
	[AddComponentMenu ("Braredex/Binding/Slider Direction Binding")]
	public class SliderDirectionBinding : NguiBooleanBinding
	{
		public UIWidget Container;
		public UISprite Thumb;

		private UISlider _uiSlider;
		private ProgressAnimator _animator;

		protected override void OnAwake ()
		{
			base.OnAwake ();
			this._uiSlider = this.gameObject.GetComponent<UISlider> ();
			this._animator = this.gameObject.GetComponent<ProgressAnimator> ();
		}

		protected override void ApplyNewValue (bool newValue)
		{
			if (_uiSlider == null) {
				return;
			}

			_uiSlider.fillDirection = newValue ? UIProgressBar.FillDirection.RightToLeft : UIProgressBar.FillDirection.LeftToRight;

			if (Thumb != null) {
				// Setting an NGUI pivot can move the transform, so the saved local position is
				// restored afterwards to keep the thumb's origin in place.
				Vector3 pos = Thumb.transform.localPosition;
				Thumb.flip = newValue ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;
				Thumb.pivot = newValue ? UIWidget.Pivot.Right : UIWidget.Pivot.Left;
				Thumb.transform.localPosition = pos;
			}

			if (Container != null) {
				Container.pivot = newValue ? UIWidget.Pivot.Right : UIWidget.Pivot.Left;
			}

			_uiSlider.ForceUpdate();
			
			if ( _animator != null ) _animator.ForceUpdate();
		}
	}
}
