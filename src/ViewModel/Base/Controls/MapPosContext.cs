/*
 * Drives an on-screen keypad for entering an X/Y map position or a tower number. SelectedInput
 * chooses the field (0 X, 1 Y, 2 tower); digit, backspace, minus and clear buttons change the
 * matching backing int and its display string, keeping values at or below 50000 in size. A zero
 * that has been given a minus sign is displayed as "-" and remembered in the RememberMinus flags,
 * so the next digit comes out negative. OnApply passes either the coordinates or a found tower's
 * position to the callback given through Set, then hides the keypad.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.ViewModel.Base.Controls
{
public class MapPosContext : SimpleContext
{
	/// <summary>
	/// These values match the integers stored in SelectedInput and used directly in the switches on
	/// 0, 1 and 2.
	/// </summary>
	public enum Inputs
	{
		X,
		Y,
		Tower
	}

	protected const int Limit = 50000;

	private int _x;

	private int _y;

	private int _tower;

	protected bool RememberMinusX;

	protected bool RememberMinusY;

	private Action<int, int> _onApply;

	public readonly StringProperty X = new StringProperty("0");

	public readonly StringProperty Y = new StringProperty("0");

	public readonly StringProperty Tower = new StringProperty();

	public readonly IntProperty SelectedInput = new IntProperty();

	public readonly BoolProperty IsShowMapPosInput = new BoolProperty();

	protected override void OnEnabled()
	{
		SelectedInput.Set(0);
		IsShowMapPosInput.Set(value: false);
	}

	public MapPosContext Set(Action<int, int> func)
	{
		_onApply = func;
		return this;
	}

	protected void AddDigit(int digit)
	{
		switch ((Inputs)SelectedInput.Value)
		{
		case Inputs.X:
			AddDigit(digit, X, ref _x, ref RememberMinusX);
			break;
		case Inputs.Y:
			AddDigit(digit, Y, ref _y, ref RememberMinusY);
			break;
		case Inputs.Tower:
			_tower = _tower * 10 + digit;
			if (_tower > Limit)
			{
				_tower = Limit;
			}
			Tower.Set(_tower);
			break;
		}
	}

	/// <summary>
	/// The digit is appended to the magnitude and the result clamped to Limit before the sign is
	/// reapplied. For example, -12 then 3 gives -123; 12345 then 6 clamps to 50000. A pending minus
	/// on zero (rememberMinus) turns 0 then 5 into -5 and clears the flag.
	/// </summary>
	protected void AddDigit(int digit, StringProperty prop, ref int val, ref bool rememberMinus)
	{
		if (val < 0)
		{
			rememberMinus = true;
		}
		val = Math.Abs(val) * 10 + digit;
		if (Math.Abs(val) > Limit)
		{
			val = Limit;
		}
		if (rememberMinus)
		{
			val = -val;
			rememberMinus = false;
		}
		prop.Set(val);
	}

	protected void RemoveDigit()
	{
		switch ((Inputs)SelectedInput.Value)
		{
		case Inputs.X:
		{
			if (_x == 0)
			{
				RememberMinusX = false;
			}
			// Integer division truncates toward zero, so -123 becomes -12 and -5 becomes 0. When a
			// negative value reaches 0, OnClickMinus redisplays "-". Backspace on a bare "-"
			// clears the flag first, so it shows 0.
			bool wasNegativeX = _x < 0 || RememberMinusX;
			_x /= 10;
			X.Set(_x);
			if (wasNegativeX && _x == 0)
			{
				OnClickMinus();
			}
			break;
		}
		case Inputs.Y:
		{
			if (_y == 0)
			{
				RememberMinusY = false;
			}
			bool wasNegativeY = _y < 0 || RememberMinusY;
			_y /= 10;
			Y.Set(_y);
			if (wasNegativeY && _y == 0)
			{
				OnClickMinus();
			}
			break;
		}
		case Inputs.Tower:
			_tower /= 10;
			Tower.Set(_tower);
			break;
		}
	}

	/// <summary>
	/// Negating 0 leaves 0, so at zero this always shows "-" and sets the remember flag. The tower
	/// field has no case here and is unaffected.
	/// </summary>
	public void OnClickMinus()
	{
		switch (SelectedInput.Value)
		{
		case 0:
		{
			_x = -_x;
			string textX = _x.ToString();
			if (_x == 0)
			{
				textX = "-";
				RememberMinusX = true;
			}
			X.Set(textX);
			break;
		}
		case 1:
		{
			_y = -_y;
			string textY = _y.ToString();
			if (_y == 0)
			{
				textY = "-";
				RememberMinusY = true;
			}
			Y.Set(textY);
			break;
		}
		}
	}

	public void OnClickBackspace()
	{
		RemoveDigit();
	}

	public void OnClearCoord()
	{
		switch (SelectedInput.Value)
		{
		case 0:
			_x = 0;
			X.Set(0);
			break;
		case 1:
			_y = 0;
			Y.Set(0);
			break;
		case 2:
			_tower = 0;
			Tower.Set(0);
			break;
		}
	}

	protected void OnClearAll()
	{
		X.Set(_x = 0);
		Y.Set(_y = 0);
		Tower.Set(_tower = 0);
	}

	public void OnEnterX()
	{
		SelectedInput.Set(0);
	}

	public void OnEnterTowerIndex()
	{
		SelectedInput.Set(2);
	}

	public void OnEnterY()
	{
		SelectedInput.Set(1);
	}

	/// <summary>
	/// X and Y both apply the pair of coordinates, whichever one is selected. The tower branch
	/// keeps names that contain the typed text and whose last space-separated word equals it
	/// exactly, and uses only the first such name: for input "12", "Tower 12" matches but "Tower
	/// 112" does not. The callback from Set must be present before this runs. The keypad hides in
	/// every case.
	/// </summary>
	public void OnApply()
	{
		switch ((Inputs)SelectedInput.Value)
		{
		case Inputs.X:
		case Inputs.Y:
			_onApply(_x, _y);
			break;
		case Inputs.Tower:
		{
			bool notFound = true;
			List<LocationNote> towerNotes = AppModel.LocationNotes.GetTowerNotes();
			IEnumerable<LocationNote> matchingNotes = from tower in towerNotes
				where tower.Name.Contains(Tower.Value)
				select new
				{
					note = tower,
					number = tower.Name.Split(' ')
				} into a
				where a.number[a.number.Length - 1] == Tower.Value
				select a.note;
			foreach (LocationNote item in matchingNotes)
			{
				_onApply(item.MapPos.X, item.MapPos.Y);
				notFound = false;
				break;
			}
			if (notFound)
			{
				AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("popup-alert-towerNotFound", Tower.Value), DialogResult.Ok, true);
			}
			break;
		}
		}
		OnHide();
	}

	/// <summary>
	/// Opening the keypad resets it to the X field with all values at zero; closing it keeps the
	/// values.
	/// </summary>
	public void OnShowHide()
	{
		IsShowMapPosInput.Set(!IsShowMapPosInput.Value);
		if (IsShowMapPosInput.Value)
		{
			SelectedInput.Set(0);
			OnClearAll();
		}
	}

	public void OnHide()
	{
		IsShowMapPosInput.Set(value: false);
	}

	public void OnClick1()
	{
		AddDigit(1);
	}

	public void OnClick2()
	{
		AddDigit(2);
	}

	public void OnClick3()
	{
		AddDigit(3);
	}

	public void OnClick4()
	{
		AddDigit(4);
	}

	public void OnClick5()
	{
		AddDigit(5);
	}

	public void OnClick6()
	{
		AddDigit(6);
	}

	public void OnClick7()
	{
		AddDigit(7);
	}

	public void OnClick8()
	{
		AddDigit(8);
	}

	public void OnClick9()
	{
		AddDigit(9);
	}

	public void OnClick0()
	{
		AddDigit(0);
	}
}
}
