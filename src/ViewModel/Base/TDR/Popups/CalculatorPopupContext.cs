/*
 * Runs a numeric keypad popup that edits two integer fields, X and Y, held as strings. OnClick
 * routes each key name: a digit is appended to the field picked by SelectedField, '-' flips its
 * sign, 'delete' drops the last digit, and 'ok' clamps both fields, hands them to the state's
 * OnOkClickAction and closes. Set must run first, since it loads the bounds (defaulting to -99999
 * and 99999) and the initial values.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.TDR.Popups
{
	public class CalculatorPopupContext : PopupContext<CalculatorPopupContext.State>
	{
		public const string Key0 = "0";
		public const string Key1 = "1";
		public const string Key2 = "2";
		public const string Key3 = "3";
		public const string Key4 = "4";
		public const string Key5 = "5";
		public const string Key6 = "6";
		public const string Key7 = "7";
		public const string Key8 = "8";
		public const string Key9 = "9";
		public const string KeyMinus = "-";

		public const string KeyOK = "ok";
		public const string KeyDel = "delete";

		public const string FieldNameX = "X";
		public const string FieldNameY = "Y";

		public readonly StringProperty TargetXPos = new StringProperty("0");
		public readonly StringProperty TargetYPos = new StringProperty("0");
		public readonly StringProperty SelectedField = new StringProperty(FieldNameX);
		public readonly BoolProperty IsSignAvailable = new BoolProperty();
		public readonly BoolProperty SimpleValue = new BoolProperty();
		public readonly BoolProperty StickToLeft = new BoolProperty();

		private int _maxValue;
		private int _minValue;
		private bool _ignoreMinDuringInput; //Во время ввода не учитывается минимальное значение

		protected override void Set()
		{
			IsSignAvailable.Set(CurrentState.NeedToUseSignedValues);
			SelectedField.Set(FieldNameX);
			SimpleValue.Set(CurrentState.SimpleValue);
			StickToLeft.Set(CurrentState.StickToLeft);

			_maxValue = CurrentState.MaxValue.HasValue ? CurrentState.MaxValue.Value : 99999;
			_minValue = CurrentState.MinValue.HasValue ? CurrentState.MinValue.Value : -99999;
			// A null flag means the minimum is enforced while typing.
			_ignoreMinDuringInput = CurrentState.IgnoreMinValueDuringInput ?? (default(bool));

			// An initial value outside the bounds is ignored, so the field keeps its previous
			// text, which is '0' on a fresh context.
			if (CurrentState.FirstInitialValue != null && CurrentState.FirstInitialValue.Value >= _minValue && CurrentState.FirstInitialValue.Value <= _maxValue)
				TargetXPos.Set(CurrentState.FirstInitialValue.Value);
			if (CurrentState.SecondInitialValue != null && CurrentState.SecondInitialValue.Value >= _minValue && CurrentState.SecondInitialValue.Value <= _maxValue)
				TargetYPos.Set(CurrentState.SecondInitialValue.Value);
		}

		public void OnFieldClicked(object arg)
		{
			string fieldName = arg.ToString();

			if (fieldName == FieldNameX)
			{
				SelectedField.Set(FieldNameX);
			}
			else if (fieldName == FieldNameY)
			{
				SelectedField.Set(FieldNameY);
			}
		}

		/// <summary>
		/// Any key name other than delete, minus and ok is treated as a digit. callerName must
		/// parse as a number, or long.Parse throws in AddSymbol.
		/// </summary>
		public void OnClick(object arg)
		{
			string callerName = arg.ToString();

			if (callerName == KeyDel)
			{
				DeleteSymbol();
			}
			else if (callerName == KeyMinus)
			{
				ChangeSign();
			}
			else if (callerName == KeyOK)
			{
				ApplyData();
			}
			else
			{
				AddSymbol(callerName);
			}
		}

		private void AddSymbol(string callerName)
		{
			StringProperty textField = ActiveField;

			string newValue = textField.Value + callerName;

			// Parsing removes leading zeros, so typing 5 after "0" gives "5". Values below the
			// int range are clamped to the minimum even while it is ignored during input.
			long newInt = long.Parse(newValue);

			// Example with max 500: '60' followed by '7' gives 607, which is cut to 500. With the
			// minimum ignored and min 10, '0' followed by '5' stays 5 until ApplyData raises it to
			// 10.
			if (newInt > _maxValue)
				newInt = _maxValue;
			else if ((!_ignoreMinDuringInput || newInt < int.MinValue) && (newInt < _minValue))
				newInt = _minValue;

			textField.Set(newInt.ToString());
		}

		private void ApplyData()
		{
			// Both bounds are enforced here, because a sign change can leave a value out of range.
			if (int.Parse(TargetXPos.Value) < _minValue)
				TargetXPos.Set(_minValue);
			else if (int.Parse(TargetXPos.Value) > _maxValue)
				TargetXPos.Set(_maxValue);
			if (int.Parse(TargetYPos.Value) < _minValue)
				TargetYPos.Set(_minValue);
			else if (int.Parse(TargetYPos.Value) > _maxValue)
				TargetYPos.Set(_maxValue);

			// The callback gets the clamped strings. The popup closes whether or not a callback
			// was given.
			if (CurrentState.OnOkClickAction != null)
				CurrentState.OnOkClickAction(new CalculatorDataFields { FirstField = TargetXPos.Value, SecondField = TargetYPos.Value });
			OnCloseClick();
		}

		private void ChangeSign()
		{
			StringProperty textField = ActiveField;
			// No range check happens here: '12' becomes '-12' even when the minimum is 0, and
			// ApplyData clamps it later.
			if (textField.Value[0] != '-')
			{
				textField.Set("-" + textField.Value);
			}
			else
			{
				textField.Set(textField.Value.Substring(1, textField.Value.Length - 1));
			}
		}

		private void DeleteSymbol()
		{
			StringProperty textField = ActiveField;

			// The sign is ignored when counting digits, so '-73' becomes '-7', while '-7' or '5'
			// reset to '0' and lose the sign.
			string value = textField.Value.TrimStart('-');

			if (value.Length > 1)
			{
				textField.Set(textField.Value.Substring(0, textField.Value.Length - 1));
			}
			else
			{
				textField.Set("0");
			}
		}

		private StringProperty ActiveField
		{
			// Any value other than 'X' selects the Y field.
			get { return SelectedField.Value == FieldNameX ? TargetXPos : TargetYPos; }
		}

		public void OnCloseClick()
		{
			Close(false);
		}

		public class State
		{
			public Action<CalculatorDataFields> OnOkClickAction;
			public bool NeedToUseSignedValues;
			public bool FirstFieldIsActive;
			public bool SimpleValue;
			public bool StickToLeft;

			public int? MaxValue;
			public int? MinValue;
			public int? FirstInitialValue;
			public int? SecondInitialValue;
			public bool? IgnoreMinValueDuringInput;
		}
	}
}
