/*
 * Scrolls a UIScrollView to the item chosen by a bound 1-based index after the layout repositions,
 * and tracks which items are open. OnChange stores the index minus one and toggles that item's
 * open state. The layout's OnRepostion event then starts a coroutine that waits MoveFrame frames,
 * reads the item's vertical offset and moves the panel by it, either at once or in steps when
 * ScrollSmoothly is set. _layoutRepositionApply blocks further repositions until that coroutine
 * ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Views.Base.Common.Binding.Collections;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Layouts;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
	[Serializable]
	[AddComponentMenu ("Braredex/Binding/ScrollToPositionBinding")]
	[Obsolete ("Not used", true)]
	public class ScrollToPositionBinding : NguiBinding
	{
		private const int FrameDelay = 5;
		private const int MoveFrame = 5;

		public UIScrollView Panel;
		public CollectionSourceBinding Items;
		public BaseLayout Layout;

		public IntProperty ItemIndex;
		public bool OnlyOneItemOpen;
		public bool ScrollSmoothly;

		/// <summary>
		/// A value of -1 ignores repositions before the first selection; ClearValues resets it to
		/// 0, not -1.
		/// </summary>
		private int _index = -1;
		private int _indexPrev = -1;
		private float _offsetY;
		private float _offsetYTween;
		private float _moveVelocity;

		private bool _indexChanged;
		private bool _layoutRepositionApply = true;
		private Dictionary<int, bool> _itemsState;
		private IEnumerator _moveEnumerator;
	
		protected override void Bind ()
		{			
			ItemIndex = (IntProperty) FindProperty (Path);
			if (ItemIndex == null) {
				return;
			}

			_itemsState = new Dictionary<int, bool> ();
			ItemIndex.OnChange += OnChange;
			Layout.OnRepostion += LayoutReposition;
		}

		private void LayoutReposition ()
		{
			if (!_layoutRepositionApply) {
				return;
			}
			
			if (_index == -1) {
				return;
			}

			// If OnChange did not trigger this reposition, the current item's open state is
			// toggled here instead. With OnlyOneItemOpen, a different previously open item is
			// closed.
			if (!_indexChanged) {
				if (OnlyOneItemOpen && _indexPrev != _index) {
					_itemsState [_indexPrev] = false;
				} else {
					_offsetYTween = 0;
				}

				_indexPrev = _index;

				bool itemState;
				_itemsState.TryGetValue (_index, out itemState);
				_itemsState [_index] = !itemState;
			}

			_moveEnumerator = StartMoveRelative ();
			StartCoroutine (_moveEnumerator);

			_layoutRepositionApply = false;
		}

		private IEnumerator StartMoveRelative ()
		{
			for (int i = 0; i < MoveFrame; ++i) {
				yield return null;
			}
			
			_moveEnumerator = null;
			var item = Items.GetItemByIndex (_index);
			var itemWidget = item.GetComponent<UIWidget> ();

			_offsetY = Math.Abs (itemWidget.transform.localPosition.y);

			// An item at the top has y near zero, so its offset is estimated from its index and
			// widget height. For example, index 3 with height 40 gives 120.
			if (_offsetY < 1) {
				_offsetY = _index * itemWidget.height;
			}

			// Velocity is the distance moved per step. Indexes below 5 split the offset into five
			// steps and larger indexes into _index steps; for example, offset 400 at index 8 moves
			// 50 per step.
			if (_index < 5) {
				_moveVelocity = _offsetY / 5f;
			} else {
				_moveVelocity = _offsetY / _index;
			}

			bool itemState;
			_itemsState.TryGetValue (_index, out itemState);

			// The panel moves only toward an item that is now open and not already at the top.
			if (itemState && _offsetY > 0) {
				if (ScrollSmoothly) {
					MoveSmoothly ();
				} else {
					Panel.MoveRelative (new Vector3 (0f, _offsetY));
				}
			}

			if (_indexChanged) {
				_indexChanged = false;
			}

			_layoutRepositionApply = true;
		}

		private void MoveSmoothly ()
		{
			// Each step adds the unrounded velocity to _offsetYTween but moves the panel by the
			// rounded value. Stepping stops once _offsetYTween reaches _offsetY, so offset 400 at
			// velocity 80 takes five moves.
			_offsetYTween += _moveVelocity;
			StartCoroutine ("MoveSmoothlyStart", Mathf.RoundToInt (_moveVelocity));
		}

		private IEnumerator MoveSmoothlyStart (int offsetY)
		{
			yield return null;
			
			Panel.MoveRelative (new Vector3 (0f, offsetY));

			if (_offsetY > _offsetYTween) {
				MoveSmoothly ();
			}
		}
		
		protected override void OnChange ()
		{
			if ((int) ItemIndex == -1) {
				ClearValues ();
				return;
			}

			// A value of zero is ignored, so the bound value is 1-based: 1 selects item 0.
			if ((int) ItemIndex == 0) {
				return;
			}

			_indexPrev = _index;
			if (OnlyOneItemOpen) {
				_itemsState [_indexPrev] = false;
			}

			_index = ItemIndex.Value - 1;
			_indexChanged = true;
			_offsetYTween = 0;

			bool itemState;
			_itemsState.TryGetValue (_index, out itemState);
			if (itemState) {
				_itemsState [_index] = false;
			} else {
				_itemsState [_index] = true;
			}
		}

		private void ClearValues ()
		{
			_itemsState.Clear ();
			_index = 0;
			_indexPrev = 0;
			_offsetYTween = 0;
		}
	}
}
