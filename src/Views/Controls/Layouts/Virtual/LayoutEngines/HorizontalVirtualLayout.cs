/*
 * Virtual horizontal list layout that keeps only a window of controls around a starting index and
 * asks Provider to create, place and release them. Controls sit along x in list order from left to
 * right, the last one at the start offset, with a parallel list holding their data indexes.
 * StartLayout fills outward from the index until DesiredWidth and the provider's extra items are
 * covered. OnContentMoved then adds a control at one edge or trims invisible ones and returns the
 * resulting x shift, and OnItemSizeChanged re-flows positions after a resize.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Assets.Views.Controls.Layouts.Virtual.LayoutEngines
{
    public class HorizontalVirtualLayout<T> : LayoutBase<T> where T : class
    {
        /// <summary>
        /// Runs parallel to _addedElementsIndexes: every add or remove touches both lists at the
        /// same end, so nodes at the same position belong together.
        /// </summary>
        private readonly LinkedList<T> _addedElements = new LinkedList<T>();
        private readonly LinkedList<int> _addedElementsIndexes = new LinkedList<int>();
        /// <summary>
        /// Step from one data index to the next along list order: 1 for Natural fill and -1 for
        /// Reverse, set by InitIndexOffsets.
        /// </summary>
        private int _nextIndex;
        /// <summary>
        /// Set when StartLayout stretched Width up to DesiredWidth; while it is set, item resizes
        /// leave Width unchanged.
        /// </summary>
        private bool _heighForcedFitToPanel;

        public HorizontalVirtualLayout()
        {
        }

        public int FirstIndex
        {
            // Data index of the leftmost control, or 0 when nothing is laid out.
            get { return _addedElementsIndexes.Count > 0 ? _addedElementsIndexes.First.Value : 0; }
        }

        /// <summary>
        /// Releases every control through Provider and zeroes the size, but leaves IndexStart and
        /// IndexEnd as they were.
        /// </summary>
        public override void Clear()
        {
            LinkedListNode<T> node;
            while ((node = _addedElements.First) != null)
            {
                Provider.RemoveControl(node.Value);
                _addedElements.RemoveFirst();
            }
            _addedElementsIndexes.Clear();
            Height = 0;
            Width = 0;
        }

        public override void StartLayout(int index)
        {
            Clear();
            // Has to run before the loop, because IsToBottom and the index bookkeeping depend on
            // _nextIndex.
            InitIndexOffsets();
            IndexStart = IndexEnd = IndexCurrent = index;
            var i = 0;
            var startInited = false;
            var endInited = false;
            int extraShiftIndex = 0;
            var extraItemsChecklist = 0;
            // Ends after two failed additions in a row; because i alternates sides, that means one
            // attempt on each side returned null.
            while (extraItemsChecklist < 2)
            {
                var newIndex = index + i;
                var newItem = AddControl(newIndex, IsToBottom(i));
                if (newItem != null)
                {
                    extraItemsChecklist = 0;
                    if (startInited)
                    {
                        extraShiftIndex++;
                    }
                    // The control that first reaches DesiredWidth does not count as extra; only
                    // the controls added after it, plus the first failure, raise extraShiftIndex.
                    if (Width >= DesiredWidth)
                    {
                        startInited = true;
                    }
                    // Example: with 2 extra items, the second successful addition after the width
                    // is reached ends the loop; with 0 extras, the loop ends on the control that
                    // reaches the width.
                    if (startInited && extraShiftIndex >= Provider.GetAmountOfExtraItems())
                    {
                        break;
                    }
                }
                else
                {
                    extraItemsChecklist++;
                    if (startInited && !endInited)
                    {
                        endInited = true;
                        extraShiftIndex++;
                    }
                }
                // i runs 0, 1, -1, 2, -2 and so on, and a side that failed is still tried at the
                // next distance. Example, Natural fill from index 5: the list becomes 4, 5, 6 from
                // left to right, with IndexStart 4 and IndexEnd 6.
                i = i > 0 ? -1 * i : -1 * i + 1;
            }
            if (Provider.FitContainerToPanel)
            {
                // When the content is narrower than the panel, Width is raised to DesiredWidth and
                // every control is offset by the missing width along x.
                var desiredHeightDelta = DesiredWidth - Width;
                _heighForcedFitToPanel = desiredHeightDelta > 0;
                if (_heighForcedFitToPanel)
                {
                    Width = DesiredWidth;
                    foreach (var addedElement in _addedElements)
                    {
                        var shift = new Vector3(desiredHeightDelta, 0, 0);
                        Provider.SetControlPositionOffset(addedElement, shift);
                    }
                }
            }
        }

        public override Vector2 OnItemSizeChanged(T item, Vector3 sizeDelta)
        {
            var itemNode = _addedElements.Find(item);
            // An item outside the current window changes nothing.
            if (itemNode == null)
            {
                return Vector2.zero;
            }
            var pivotOffset = Provider.GetControlPivotOffset(item);
            // Example: pivot x 0.5 and a growth of 20 move the item by 10, every control after it
            // by 20 (10 + 20 - 10) and every control before it by 0.
            var pivotUpdateShift = sizeDelta.x*(pivotOffset.x);
            var itemPosition = Provider.GetControlPosition(item);
            itemPosition.x += pivotUpdateShift;
            Provider.SetControlPosition(item, itemPosition);
            var currNode = itemNode.Next;
            while (currNode != null)
            {
                var np = Provider.GetControlPosition(currNode.Value);
                Provider.SetControlPosition(currNode.Value,
                                            new Vector3(np.x + pivotUpdateShift + sizeDelta.x - sizeDelta.x*(pivotOffset.x), np.y, np.z));
                currNode = currNode.Next;
            }
            currNode = itemNode.Previous;
            while (currNode != null)
            {
                var np = Provider.GetControlPosition(currNode.Value);
                Provider.SetControlPosition(currNode.Value, new Vector3(np.x + pivotUpdateShift - sizeDelta.x*(pivotOffset.x), np.y, np.z));
                currNode = currNode.Previous;
            }
            if (!_heighForcedFitToPanel)
            {
                Width += sizeDelta.x;
            }
            return new Vector2(0, sizeDelta.y);
        }

        /// <summary>
        /// Radius 0 always counts as the end side; otherwise Natural fill sends positive radii to
        /// the end of the list and Reverse fill sends negative ones.
        /// </summary>
        private bool IsToBottom(int radius)
        {
            return _nextIndex*radius >= 0;
        }

        private void InitIndexOffsets()
        {
            switch (FillType)
            {
                case ControlsFillType.Natural:
                    _nextIndex = 1;
                    break;
                case ControlsFillType.Reverse:
                    _nextIndex = -1;
                    break;
            }
        }

        /// <summary>
        /// Returns null and changes nothing when Provider has no control for the index.
        /// </summary>
        private T AddControl(int toIndex, bool toBottom)
        {
            var newControl = Provider.AddControl(toIndex);
            if (newControl != null)
            {
                var gap = Provider.GetGap();
                var startOffset = Provider.GetStartOffset();
                var endOffset = Provider.GetEndOffset();
                // The first control adds both outer offsets to Width, and each later one adds a
                // single gap.
                if (_addedElements.Count > 0)
                {
                    Width += gap.x;
                }
                else
                {
                    Width += Provider.GetStartOffset().x + Provider.GetEndOffset().x;
                }
                // A control added at the end sits at startOffset.x, and the loop below moves every
                // earlier control left by its width plus the gap. A control added at the front is
                // placed using Width before its own size is added.
                Provider.SetControlPosition(newControl, new Vector3(toBottom ? startOffset.x : -Width + endOffset.x, 0, 0));
                var controlSize = Provider.GetControlSize(newControl);
                Width += controlSize.x;
                Height = Mathf.Max(Height, controlSize.y);
                if (toBottom)
                {
                    foreach (var control in _addedElements)
                    {
                        ShiftControlPos(control, new Vector2(-(controlSize.x+gap.x), 0));
                    }
                }
                if (toBottom)
                {
                    SetEndIndex(toIndex);
                    _addedElements.AddLast(newControl);
                    _addedElementsIndexes.AddLast(toIndex);
                }
                else
                {
                    SetStartIndex(toIndex);
                    _addedElements.AddFirst(newControl);
                    _addedElementsIndexes.AddFirst(toIndex);
                }
            }
            return newControl;
        }

        /// <summary>
        /// Drops the leftmost control and leaves the rest in place. When it was the only control,
        /// the outer offsets are subtracted instead of a gap. The start index then moves to the new
        /// first index, or to 0 when the list is empty.
        /// </summary>
        private void RemoveTopControl()
        {
            var removedControl = _addedElements.First.Value;
            Width -= Provider.GetControlSize(removedControl).x;            
            if (_addedElements.Count > 1)
            {
                Width -= Provider.GetGap().x;
            }
            else
            {
                Width -= Provider.GetStartOffset().x + Provider.GetEndOffset().x;
            }            
            _addedElements.RemoveFirst();
            _addedElementsIndexes.RemoveFirst();
            SetStartIndex(_addedElementsIndexes.Count > 0 ? _addedElementsIndexes.First.Value : 0);
            Provider.RemoveControl(removedControl);
        }

        /// <summary>
        /// Drops the rightmost control and moves every remaining control right by its width plus
        /// the gap, so that the new last control takes its place; that amount is returned.
        /// </summary>
        private float RemoveBotControl()
        {
            var removedControl = _addedElements.Last.Value;
            var controlWidth = Provider.GetControlSize(removedControl).x;
            if (_addedElements.Count > 1)
            {
                controlWidth += Provider.GetGap().x;
            }
            else
            {
                controlWidth += Provider.GetStartOffset().x + Provider.GetEndOffset().x;
            }
            Width -= controlWidth;
            _addedElements.RemoveLast();
            _addedElementsIndexes.RemoveLast();
            foreach (var item in _addedElements)
            {
                var pos = Provider.GetControlPosition(item);
                pos.x += controlWidth;
                Provider.SetControlPosition(item, pos);
            }
            SetEndIndex(_addedElementsIndexes.Count > 0 ? _addedElementsIndexes.Last.Value : 0);
            Provider.RemoveControl(removedControl);
            return controlWidth;
        }

        private void ShiftControlPos(T control, Vector2 p)
        {
            var pos = Provider.GetControlPosition(control);
            pos.x += p.x;
            pos.y += p.y;
            Provider.SetControlPosition(control, pos);
        }

        public override Vector2 OnContentMoved(Vector3 offset)
        {
            // Moves of less than one unit along x are ignored. The returned x is positive for an
            // appended control and negative for trimmed ones.
            if (Math.Abs(offset.x) < 1 || _addedElements.Count == 0)
            {
                return new Vector2();
            }
            var itemmMinSizePart = 0f;
            // Negative x. The add and the trim below never happen together, because extraNodes
            // stays 0 when the first control is visible.
            if (!IsOffsetFromStartToEnd(offset))
            {
                var firstNodeIsVisible = Provider.IsControlVisible(_addedElements.First.Value);
                var currNode = _addedElements.First;
                var extraNodes = 0;
                while (currNode != null && !Provider.IsControlVisible(currNode.Value))
                {
                    currNode = currNode.Next;
                    extraNodes++;
                }
                if (firstNodeIsVisible)
                {
                    // A new item is appended only while the first control is still visible. Its
                    // width plus the gap is returned so the caller can adjust the scroll.
                    var addedControl = AddControl(_addedElementsIndexes.Last.Value + _nextIndex, true);
                    if (addedControl != null)
                    {
                        itemmMinSizePart = Provider.GetControlSize(addedControl).x + Provider.GetGap().x;
                    }
                }
                // Keeps one invisible control at the left edge and releases the rest.
                while (extraNodes > 1)
                {
                    RemoveTopControl();
                    extraNodes--;
                }
            }
            else
            {
                // Positive x: one control is always added before the first, whether or not the
                // first is visible. Invisible controls are then trimmed from the right, keeping
                // one, and their widths are subtracted from the result.
                AddControl(_addedElementsIndexes.First.Value - _nextIndex, false);

                var currNode = _addedElements.Last;
                var extraNodes = 0;
                while (currNode != null && !Provider.IsControlVisible(currNode.Value))
                {
                    currNode = currNode.Previous;
                    extraNodes++;
                }
                while (extraNodes > 1)
                {
                    itemmMinSizePart -= RemoveBotControl();
                    extraNodes--;
                }
            }
            return new Vector2(itemmMinSizePart, 0);
        }

        /// <summary>
        /// Maps the list front to the window bound it represents. In Reverse fill, data indexes
        /// fall along the list, so the front holds IndexEnd.
        /// </summary>
        private void SetStartIndex(int index)
        {
            switch (FillType)
            {
                case ControlsFillType.Natural:
                    IndexStart = index;
                    break;
                case ControlsFillType.Reverse:
                    IndexEnd = index;
                    break;
            }
        }

        /// <summary>
        /// Mirror of SetStartIndex for the list end.
        /// </summary>
        private void SetEndIndex(int index)
        {
            switch (FillType)
            {
                case ControlsFillType.Natural:
                    IndexEnd = index;
                    break;
                case ControlsFillType.Reverse:
                    IndexStart = index;
                    break;
            }
        }

        public override bool IsOffsetFromStartToEnd(Vector3 offset)
        {
            // Positive x counts as moving from start to end.
            return offset.x > 0;
        }
    }
}
