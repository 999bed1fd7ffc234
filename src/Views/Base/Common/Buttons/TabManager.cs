namespace Assets.Views.Base.Common.Buttons
{
	using System.Collections.Generic;
	using System.Linq;
	using Assets.ViewModel.Base.Common.Navigation;
	using Assets.Views.Common.Buttons;
	using UnityEngine;

	/// <summary>
	///   Tabs switcher.
	/// </summary>
	[AddComponentMenu( "Braredex/UI/Controls/Tab Manager Script" )]
	public class TabManager : MonoBehaviour
	{
		#region Properties

		/// <summary>
		///   Reference to all GameObject in each button.
		/// </summary>
		public List<GameObject> Buttons;

		/// <summary>
		///   Reference to all tabs.
		/// </summary>
		public List<GameObject> Tabs;

		/// <summary>
		/// Index -1 means nothing selected; an empty list is replaced with index 0 in Awake.
		/// </summary>
		public List<int> StartIndexes = new List<int> { -1 }; //create this because attribute isn't keeping value

		public LockedState LockedItemsState = LockedState.None; //enable locked indexes

		[System.NonSerialized]
		private List<int> _lockedIndexes = new List<int> { -1 }; //locked indexes

		[System.NonSerialized]
		private List<int> _selectedIndexes = new List<int> { -1 }; //selected indexes

		[System.NonSerialized]
		private List<TargetState<GameObject>> _selectedTabs = new List<TargetState<GameObject>>(); //one selected tab

		[System.NonSerialized]
		private List<TargetState<TabButton>> _selectedButtons = new List<TargetState<TabButton>>(); //one selected button

		//Multiselect switcher
		public bool Multiselect;

		/// <summary>
		/// When on, the last unlocked selected index cannot be deselected by tapping it again in
		/// multiselect mode.
		/// </summary>
		public bool RadioButtonBehavior; //special feature for events - remove last double tapped index from ignore list

		private IForm _parentForm;

		[System.NonSerialized]
		private bool _isInited;
		#endregion

		#region EventHandlers

		public event System.Action OnSelectedIndexChanged;

		public event System.Action OnSelectedIndexesChanged;

		#endregion

		#region Accessors

		/// <summary>
		/// Before Awake the value only goes into StartIndexes and is applied during Awake.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				return _selectedIndexes[0];
			}
			set
			{
				if (!_isInited)
				{
					//store value till _isInited = true
					StartIndexes[0] = value;
					return;
				}
				SelectTabWithIndex(value);
			}
		}

		public List<int> SelectedIndexes
		{
			get
			{
				return _selectedIndexes;
			}
			set
			{
				if (!_isInited)
				{
					//store value till _isInited = true
					StartIndexes = value;
					return;
				}
				SelectTabsWithIndexes(value);
			}
		}

		/// <summary>
		/// Assignments made before Awake are dropped.
		/// </summary>
		public List<int> LockedIndexes
		{
			get
			{
				return _lockedIndexes;
			}
			set
			{
				if (_isInited)
				{
					_lockedIndexes = value;
				}
			}
		}
		#endregion

		#region Unity lifecycle

		private void Awake()
		{
			_parentForm = GetComponentInParent<IForm>();

			// Each button needs a BoxCollider; otherwise Awake throws, before any listener or
			// selection is set up.
			for (var i = 0; i < Buttons.Count; i++)
			{
				//get button from list
				var button = Buttons[i];

				var colliderBox = button.GetComponent<BoxCollider>();
				if (colliderBox == null)
				{
					throw new System.ArgumentException("GameObjects in TabManager::Buttons must contain "
					                                   + "BoxColider");
				}

				//Add script for tap handle
				var listener = button.AddComponent<TabButtonBehaviour>();

				//Handle button tap event
				int buttonIndex = i;
				listener.Click += () => PressButtonWithIndex(buttonIndex);
			}

			//Hide all tabs
			foreach (var tab in Tabs)
			{
				tab.SetActive(false);
			}

			if (StartIndexes.Count == 0)
			{
				StartIndexes.Add(0);
			}

			//Select start values after start component init
			//   This allows scripts that receive events earlier to subscribe to events.
			if (Multiselect)
			{
				// Runs while _isInited is still false, so the start selection raises no change
				// events.
				SelectTabsWithIndexes(StartIndexes);
			}
			else
			{
				SelectTabWithIndex(StartIndexes[0]);
			}

			_isInited = true;
		}

		#endregion

		#region Methods

		private bool IsItemLocked(int index)
		{
			return _lockedIndexes != null && _lockedIndexes.Contains(index);
		}

		private string GetTabName(int index)
		{
			var result = string.Empty;

			// Out-of-range indexes, including -1, yield an empty name.
			if (index > -1 && index < Tabs.Count)
			{
				if (_parentForm != null)
				{
					result = _parentForm.Type + Tabs[index].name;
				}
				else
				{
					result = Tabs[index].name;
				}
			}

			return result;
		}

		private void SelectTabWithIndex(int index)
		{
			if (Multiselect)
			{
				return;
			}

			//Do nothing if new selected tab is already selected
			if (_selectedIndexes == null || _selectedIndexes.Count != 0 && _selectedIndexes[0] == index)
			{
				return;
			}

			//Hide old tab
			if (_selectedTabs.Count > 0 && _selectedTabs[0].Target != null)
			{
				// A locked tab stays visible after deselection only when LockedItemsState is
				// Enabled.
				_selectedTabs[0].Target.SetActive(_selectedTabs[0].IsLocked
													&& LockedItemsState == LockedState.Enabled);
			}

			//Disable old button
			if (_selectedButtons.Count > 0 && _selectedButtons[0].Target != null)
			{
				_selectedButtons[0].Target.IsSelected = _selectedButtons[0].IsLocked
														&& LockedItemsState == LockedState.Enabled;
			}

			//Show new tab
			if (index > -1)
			{
				// An index may have only a tab or only a button; each part is updated only when
				// its list is long enough.
				if (index < Tabs.Count || index < Buttons.Count)
				{
					if (Tabs.Count > index)
					{
						if (_selectedTabs.Count == 0)
						{
							_selectedTabs.Add(new TargetState<GameObject>
							{
								Target = Tabs[index],
								IsLocked = IsItemLocked(index)
							});
						}
						else
						{
							_selectedTabs[0].Target = Tabs[index];
							_selectedTabs[0].IsLocked = IsItemLocked(index);
						}
						_selectedTabs[0].Target.SetActive(true);
					}

					//Enable new button
					if (Buttons.Count > index)
					{
						if (_selectedButtons.Count == 0)
						{
							_selectedButtons.Add(new TargetState<TabButton>
							{
								Target = Buttons[index].GetComponent<TabButton>(),
								IsLocked = IsItemLocked(index)
							});
						}
						else
						{
							_selectedButtons[0].Target = Buttons[index].GetComponent<TabButton>();
							_selectedButtons[0].IsLocked = IsItemLocked(index);
						}
						if (_selectedButtons[0].Target != null)
						{
							_selectedButtons[0].Target.IsSelected = true;
						}
					}
				}
			}

			//Store new tab
			_selectedIndexes[0] = index;


			//Notify all OnSelectedTabChanged that
			//   selected tab changed.
			if (OnSelectedIndexChanged != null && _isInited)
			{
				OnSelectedIndexChanged();
			}
		}

		private void SelectTabsWithIndexes(List<int> indexes)
		{
			//Do nothing if indexes are null
			if (indexes == null)
			{
				return;
			}

			//Hide old tab
			if (_selectedTabs.Count > 0)
			{
				foreach (var selectedTab in _selectedTabs)
				{
					// Unlike the single-select path, these entries are assumed to have non-null
					// targets.
					selectedTab.Target.SetActive(selectedTab.IsLocked
													&& LockedItemsState == LockedState.Enabled);
				}
			}

			//Disable old button
			if (_selectedButtons.Count > 0 && _selectedButtons[0] != null)
			{
				foreach (var selectedButton in _selectedButtons)
				{
					if (selectedButton.Target == null)
					{
						continue;
					}
					selectedButton.Target.IsSelected = selectedButton.IsLocked
														&& LockedItemsState == LockedState.Enabled;
				}
			}

			//Cleaning _selectedTabs and _selectedButtons
			_selectedTabs = new List<TargetState<GameObject>>();
			_selectedButtons = new List<TargetState<TabButton>>();

			//Show new tab
			foreach (var index in indexes)
			{
				if (index > -1)
				{
					if (index < Tabs.Count || index < Buttons.Count)
					{
						if (Tabs.Count > index)
						{
							_selectedTabs.Add(new TargetState<GameObject>
							{
								Target = Tabs[index],
								IsLocked = IsItemLocked(index)
							});
							_selectedTabs.Last().Target.SetActive(true);
						}

						//Enable new button
						if (Buttons.Count > index)
						{
							var target = Buttons[index].GetComponent<TabButton>();
							_selectedButtons.Add(new TargetState<TabButton>
							{
								Target = target,
								IsLocked = IsItemLocked(index)
							});
							if (target != null)
							{
								target.IsSelected = true;
							}
						}
					}
				}
			}

			//Store new tab
			_selectedIndexes = indexes;


			//Notify all OnSelectedTabChanged that
			//   selected tab changed.
			if (OnSelectedIndexesChanged != null && _isInited)
			{
				OnSelectedIndexesChanged();
			}
		}

		private void PressButtonWithIndex(int index)
		{
			if (!Multiselect)
			{
				SelectTabWithIndex(index);
			}
			else
			{
				// Removal needs the index to be selected and not locked; with RadioButtonBehavior,
				// unlocked selections must not drop below one. Otherwise the index is added when it
				// is not already present.
				if (_selectedIndexes.Contains(index)
						&& (_selectedIndexes.Count - _lockedIndexes.Count != 1 || !RadioButtonBehavior)
						&& !_lockedIndexes.Contains(index))
				{
					_selectedIndexes.Remove(index);
				}
				else if (!_selectedIndexes.Contains(index))
				{
					_selectedIndexes.Add(index);
				}
				SelectTabsWithIndexes(_selectedIndexes);
			}
		}

		#endregion

		public enum LockedState
		{
			Enabled,
			Disabled,
			None
		}

		private class TargetState<T>
			where T : class
		{
			public T Target { get; set; }
			public bool IsLocked { get; set; }
		}
	}
}
