/*
 * Keeps a TabManager and up to four bound properties in sync in both directions: the single
 * selected index, the multiselect flag, the selected index list and the locked index list. Bind
 * subscribes to each property whose path is set. OnChange pushes their values into the manager.
 * The manager's selection events push its state back. Lists are copied on each transfer so that
 * the manager and the view model never share one list instance. The list handler briefly detaches
 * OnChange so its own write does not echo back into the manager.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Base.Common.Buttons;
using UnityEngine;

namespace Assets.Views.Base.Controls.Bindings
{
	[RequireComponent(typeof(TabManager))]
	[AddComponentMenu("Braredex/Binding/Tab Manager Binding")]
	public class TabManagerBinding : NguiBinding
	{
		#region Fields

		private Property<int> _tabIndex;
		private TabManager _tabManager;

		public BindingPath IndexesPath;
		public BindingPath MultiselectPath;
		public BindingPath LockedIndexesPath;

		private Property<List<int>> _tabIndexes;
		private Property<List<int>> _lockedTabIndexes;
		private Property<bool> _multiselectEnabled;

		#endregion

		#region Overrides

		/// <summary>
		/// Manager events are hooked here once, not in Bind, so they outlive rebinding. The
		/// handlers do nothing while the matching property is null.
		/// </summary>
		protected override void OnAwake()
		{
			_tabManager = gameObject.GetComponent<TabManager>();
			
			if( _tabManager != null )
			{
				_tabManager.OnSelectedIndexChanged += TabManagerOnSelectedIndexChanged;
				_tabManager.OnSelectedIndexesChanged += TabManagerOnSelectedIndexesChanged;
			}
		}
		
		protected override void Bind()
		{
			if( !Path.Empty )
			{
				_tabIndex = FindProperty<int>( Path );
				if( _tabIndex != null )
				{
					_tabIndex.OnChange += OnChange;
				}
			}

			if( !MultiselectPath.Empty )
			{
				_multiselectEnabled = FindProperty<bool>( MultiselectPath );
				if( _multiselectEnabled != null )
				{
					_multiselectEnabled.OnChange += OnChange;
				}
			}

			if( !IndexesPath.Empty )
			{
				_tabIndexes = FindProperty<List<int>>( IndexesPath );
				if( _tabIndexes != null )
				{
					_tabIndexes.OnChange += OnChange;
				}
			}

			if (!LockedIndexesPath.Empty)
			{
				_lockedTabIndexes = FindProperty<List<int>>( LockedIndexesPath );
				if (_lockedTabIndexes != null)
				{
					_lockedTabIndexes.OnChange += OnChange;
				}
			}
		}

		/// <summary>
		/// The base class registers Path. The three extra paths are registered only when they are
		/// non-empty.
		/// </summary>
		protected override void RegisterPaths()
		{
			base.RegisterPaths();

			RegisterNotEmptyPath( IndexesPath );
			RegisterNotEmptyPath( LockedIndexesPath );
			RegisterNotEmptyPath( MultiselectPath );
		}

		protected override void Unbind()
		{
			Unsubscribe( ref _tabIndex );
			Unsubscribe( ref _multiselectEnabled );
			Unsubscribe( ref _tabIndexes );
			Unsubscribe( ref _lockedTabIndexes );
			base.Unbind();
		}
		
		protected override void OnChange()
		{
			// Locked indexes and the multiselect flag are applied before any selection, so the
			// selection is set under the new rules.
			if( _tabManager != null && _lockedTabIndexes != null )
			{
				_tabManager.LockedIndexes = _lockedTabIndexes.Value != null
					? new List<int>(_lockedTabIndexes.Value)
					: null;
			}
			
			if (_tabManager != null && _multiselectEnabled != null)
			{
				_tabManager.Multiselect = _multiselectEnabled.Value;
			}

			if (_tabManager != null && _tabIndex != null)
            {
	            // The single index is applied only while multiselect is off or unbound.
	            if (_multiselectEnabled == null || !_multiselectEnabled.Value)
	            {
		            _tabManager.SelectedIndex = _tabIndex.Value;
	            }
            }

			// The list is written only when it differs as a set, which avoids a needless
			// reassignment when the manager already matches.
			if( _tabManager != null && _tabIndexes != null && !CompareListsEquality(_tabIndexes.Value, _tabManager.SelectedIndexes) )
			{
				_tabManager.SelectedIndexes = _tabIndexes.Value != null
					? new List<int>(_tabIndexes.Value)
					: null;
			}
			
			base.OnChange();
		}
		#endregion

		#region Event handlers

		private void TabManagerOnSelectedIndexChanged()
		{
			if (_tabManager != null && _tabIndex != null)
			{
				// Writes the manager's index to the property, which raises OnChange. That sets the
				// same index again.
				_tabIndex.Set(_tabManager.SelectedIndex);
			}
		}

		private void TabManagerOnSelectedIndexesChanged()
		{
			if( _tabManager!= null && _tabIndexes != null && !CompareListsEquality( _tabManager.SelectedIndexes, _tabIndexes.Value ) )
			{
				// Detaching OnChange around Set keeps the property change from pushing the copied
				// list straight back into the manager.
				_tabIndexes.OnChange -= OnChange;
				_tabIndexes.Set(new List<int>(_tabManager.SelectedIndexes));
				_tabIndexes.OnChange += OnChange;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Compares as sets, so order and duplicates are ignored: [1,2,2] equals [2,1]. Two nulls
		/// are equal, and null never equals a list.
		/// </summary>
		private bool CompareListsEquality( List<int> list1, List<int> list2)
		{
			if( list1 != null && list2 != null )
			{
				return !list1.Except(list2).Any() && !list2.Except(list1).Any();
			}
			else
			{
				return list1 == list2;
			}
		}

		#endregion
	}
}
