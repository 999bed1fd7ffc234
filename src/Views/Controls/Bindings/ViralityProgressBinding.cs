/*
 * Maps an integer count onto a UISlider through a piecewise-linear curve. Fixed control points
 * give exact slider values, and values between points are interpolated linearly. OnChange
 * recomputes the slider from the bound int property whenever it changes.
 */
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;

namespace Assets.Views.Controls.Bindings
{
	public class ViralityProgressBinding : NguiBinding
	{
		#region Fields

		public UISlider Slider;

		private Property<int> _targetProperty;

		/// <summary>
		/// Keys are counts and values are slider fractions. The steps widen toward 50, which maps
		/// to a full bar.
		/// </summary>
		private readonly Dictionary<int, float> _controlPoints = new Dictionary<int, float>(){{0, 0.0f},
			{1, .04f},
			{2, .09f},
			{3, .14f},
			{4, .2f},
			{5, .25f},
			{10, .37f},
			{15, .5f},
			{25, .69f},
			{50, 1f}};
		#endregion

		#region Overrides

		protected override void Bind()
		{
			// Without a slider nothing is subscribed, so OnChange never runs.
			if (Slider == null)
			{
				return;
			}

			_targetProperty = FindProperty<int>(Path);

			if (_targetProperty == null)
			{
				return;
			}

			_targetProperty.OnChange += OnChange;
		}

		protected override void Unbind()
		{
			if (_targetProperty != null)
			{
				_targetProperty.OnChange -= OnChange;
			}
		}

		protected override void OnChange()
		{
			base.OnChange();
			// Exact control-point counts read the table directly.
			switch (_targetProperty.Value)
			{
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 10:
				case 15:
				case 25:
				case 50:
					Slider.value = _controlPoints[_targetProperty.Value];
					break;
				default:
					// Between points the value is interpolated. Count 7 gives
					// (7-5)*(0.37-0.25)/5+0.25 = 0.298. Counts below 0 or above 50 match no branch
					// and leave the slider unchanged.
					if (_targetProperty.Value > 5 && _targetProperty.Value < 10)
					{
						Slider.value = (_targetProperty.Value - 5)*(_controlPoints[10] - _controlPoints[5])/(5) + _controlPoints[5];
					}
					else if (_targetProperty.Value > 10 && _targetProperty.Value < 15)
					{
						Slider.value = (_targetProperty.Value - 10) * (_controlPoints[15] - _controlPoints[10]) / (5) + _controlPoints[10];
					}
					else if (_targetProperty.Value > 15 && _targetProperty.Value < 25)
					{
						Slider.value = (_targetProperty.Value - 15) * (_controlPoints[25] - _controlPoints[15]) / (10) + _controlPoints[15];
					}
					else if (_targetProperty.Value > 25 && _targetProperty.Value < 50)
					{
						Slider.value = (_targetProperty.Value - 25) * (_controlPoints[50] - _controlPoints[25]) / (25) + _controlPoints[25];
					}
					break;
			}
		}
		#endregion
	}
}
