/*
 * Virtual vertical list layout that keeps only a window of controls around a starting index and
 * asks Provider to create, place and release them. The list front holds the lowest control, at the
 * start offset, and each later node sits higher, with a parallel list holding their data indexes.
 * StartLayout fills outward until DesiredHeight and the extra items are covered. OnContentMoved
 * then adds a control at one edge or trims invisible ones and returns the y shift, and
 * OnItemSizeChanged re-flows positions after a resize.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Assets.Views.Controls.Layouts.Virtual.LayoutEngines
{
    public class VerticalVirtualLayout<T> : LayoutBase<T> where T : class
    {
        /// <summary>
        /// Runs parallel to _addedElementsIndexes: both lists always change at the same end, so
        /// nodes at the same position belong together.
        /// </summary>
        private readonly LinkedList<T> _addedElements = new LinkedList<T>();
        private readonly LinkedList<int> _addedElementsIndexes = new LinkedList<int>();
        /// <summary>
        /// Step from one data index to the next: 1 for Natural fill and -1 for Reverse.
        /// </summary>
        private int _nextIndex;
        /// <summary>
        /// Set when StartLayout stretched Height up to DesiredHeight; while it is set, item resizes
        /// leave Height unchanged.
        /// </summary>
        private bool _heighForcedFitToPanel;

        public VerticalVirtualLayout()
        {
        }

        public int FirstIndex
        {
            // Data index at the list front, the bottom control, or 0 when nothing is laid out.
            get { return _addedElementsIndexes.Count > 0 ? _addedElementsIndexes.First.Value : 0; }
        }

        /// <summary>
        /// Releases every control through Provider and zeroes the size, but keeps IndexStart and
        /// IndexEnd.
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
            // Has to run first, because IsToBottom and the index bookkeeping depend on _nextIndex.
            InitIndexOffsets();
            IndexStart = IndexEnd = IndexCurrent = index;
            var i = 0;
            var startInited = false;
            var endInited = false;
            int extraShiftIndex = 0;
            var extraItemsChecklist = 0;
            // Ends after two null results in a row, one attempt on each side. It also ends early
            // once DesiredHeight is reached and the provider's extra items have been added after
            // that.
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
                    if (Height >= DesiredHeight)
                    {
                        startInited = true;
                    }
                    // Example: with 2 extras, the second successful addition after the height is
                    // reached ends the loop; with 0 extras, the loop ends on the control that
                    // reaches the height.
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
                // i runs 0, 1, -1, 2, -2 and so on. Example, Natural fill from index 5: 5 goes to
                // the bottom, 6 below it, then 4 on top, giving the list 6, 5, 4 with IndexEnd 6
                // and IndexStart 4.
                i = i > 0 ? -1 * i : -1 * i + 1;
            }
            if (Provider.FitContainerToPanel)
            {
                // When the content is shorter than the panel, Height becomes DesiredHeight and
                // every control is offset by the missing height along y.
                var desiredHeightDelta = DesiredHeight - Height;
                _heighForcedFitToPanel = desiredHeightDelta > 0;
                if (_heighForcedFitToPanel)
                {
                    Height = DesiredHeight;
                    foreach (var addedElement in _addedElements)
                    {
                        var shift = new Vector3(0, desiredHeightDelta, 0);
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
            // Example: pivot y 0.5 and a growth of 20 move the item up by 10, each control after
            // it in the list (above it) by 20, and each control before it by 0.
            var pivotUpdateShift = sizeDelta.y*(pivotOffset.y);
            var itemPosition = Provider.GetControlPosition(item);
            itemPosition.y += pivotUpdateShift;
            Provider.SetControlPosition(item, itemPosition);
            var currNode = itemNode.Next;
            while (currNode != null)
            {
                var np = Provider.GetControlPosition(currNode.Value);
                Provider.SetControlPosition(currNode.Value,
                                            new Vector3(np.x, np.y + pivotUpdateShift + sizeDelta.y - sizeDelta.y*(pivotOffset.y), np.z));
                currNode = currNode.Next;
            }
            currNode = itemNode.Previous;
            while (currNode != null)
            {
                var np = Provider.GetControlPosition(currNode.Value);
                Provider.SetControlPosition(currNode.Value, new Vector3(np.x, np.y + pivotUpdateShift - sizeDelta.y*(pivotOffset.y), np.z));
                currNode = currNode.Previous;
            }
            if (!_heighForcedFitToPanel)
            {
                Height += sizeDelta.y;
            }
            return new Vector2(0, sizeDelta.y);
        }

        private bool IsToBottom(int radius)
        {
            // Radius 0 always counts as the bottom; otherwise Natural fill sends positive radii to
            // the bottom and Reverse fill sends negative ones.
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
                if (_addedElements.Count > 0)
                {
                    Height += gap.y;
                }
                else
                {
                    // The first control adds both outer offsets to Height, and each later one adds
                    // a single gap.
                    Height += Provider.GetStartOffset().y + Provider.GetEndOffset().y;
                }
                // A control added at the bottom sits at startOffset.y, and the loop below lifts
                // every existing control by its height plus the gap. A control added on top is
                // placed at Height minus the end offset, measured before its own height is added.
                Provider.SetControlPosition(newControl, new Vector3(0, toBottom ? startOffset.y : Height - endOffset.y, 0));
                var controlSize = Provider.GetControlSize(newControl);
                Height += controlSize.y;
                Width = Math.Max(controlSize.x, Width);
                if (toBottom)
                {
                    foreach (var control in _addedElements)
                    {
                        ShiftControlPos(control, new Vector2(0, controlSize.y + gap.y));
                    }
                }
                // The list front is the bottom: a bottom addition goes to the front and sets the
                // end index, while a top addition goes to the back and sets the start index.
                if (!toBottom)
                {
                    SetStartIndex(toIndex);
                    _addedElements.AddLast(newControl);
                    _addedElementsIndexes.AddLast(toIndex);
                }
                else
                {
                    SetEndIndex(toIndex);
                    _addedElements.AddFirst(newControl);
                    _addedElementsIndexes.AddFirst(toIndex);
                }
            }
            return newControl;
        }

        /// <summary>
        /// Drops the top control, the list's back, and leaves the others in place. The start index
        /// then moves to the new back's index, or to 0 when the list is empty.
        /// </summary>
        private void RemoveTopControl()
        {
            var removedControl = _addedElements.Last.Value;
            Height -= Provider.GetControlSize(removedControl).y;
            if (_addedElements.Count > 1)
            {
                Height -= Provider.GetGap().y;
            }
            else
            {
                Height -= Provider.GetStartOffset().y + Provider.GetEndOffset().y;
            }
            _addedElements.RemoveLast();
            _addedElementsIndexes.RemoveLast();
            SetStartIndex(_addedElementsIndexes.Count > 0 ? _addedElementsIndexes.Last.Value : 0);
            Provider.RemoveControl(removedControl);
        }

        /// <summary>
        /// Drops the bottom control and moves every remaining control down by its height plus the
        /// gap, so the new front sits at the start offset; that amount is returned.
        /// </summary>
        private float RemoveBotControl()
        {
            var removedControl = _addedElements.First.Value;
            var controlHeight = Provider.GetControlSize(removedControl).y;
            if (_addedElements.Count > 1)
            {
                controlHeight += Provider.GetGap().y;
            }
            else
            {
                controlHeight += Provider.GetStartOffset().y + Provider.GetEndOffset().y;
            }
            Height -= controlHeight;
            _addedElements.RemoveFirst();
            _addedElementsIndexes.RemoveFirst();
            foreach (var item in _addedElements)
            {
                var pos = Provider.GetControlPosition(item);
                pos.y -= controlHeight;
                Provider.SetControlPosition(item, pos);
            }
            SetEndIndex(_addedElementsIndexes.Count > 0 ? _addedElementsIndexes.First.Value : 0);
            Provider.RemoveControl(removedControl);
            return controlHeight;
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
            // Moves of less than one unit along y are ignored.
            if (Math.Abs(offset.y) < 1 || _addedElements.Count == 0)
            {
                return new Vector2();
            }
            var itemmMinSizePart = 0f;
            // Positive y: if the bottom control is visible, a control is added below it and the
            // negative of its height plus the gap is returned. Separately, invisible controls
            // counted from the top are trimmed, keeping one.
            if (!IsOffsetFromStartToEnd(offset))
            {
                var firstNodeIsVisible = Provider.IsControlVisible(_addedElements.First.Value);
                var currNode = _addedElements.Last;
                var extraNodes = 0;
                while (currNode != null && !Provider.IsControlVisible(currNode.Value))
                {
                    currNode = currNode.Previous;
                    extraNodes++;
                }
                if (firstNodeIsVisible)
                {
                    var addedControl = AddControl(_addedElementsIndexes.First.Value + _nextIndex, true);
                    if (addedControl != null)
                    {
                        itemmMinSizePart = -(Provider.GetControlSize(addedControl).y + Provider.GetGap().y);
                    }
                }
                while (extraNodes > 1)
                {
                    RemoveTopControl();
                    extraNodes--;
                }
            }
            else
            {
                // Negative y: a control is added above only while the top control is visible.
                // Invisible controls are then trimmed from the bottom, keeping one, and the
                // heights they freed are returned.
                if (Provider.IsControlVisible(_addedElements.Last.Value))
                {
                    AddControl(_addedElementsIndexes.Last.Value - _nextIndex, false);
                }
                var currNode = _addedElements.First;
                var extraNodes = 0;
                while (currNode != null && !Provider.IsControlVisible(currNode.Value))
                {
                    currNode = currNode.Next;
                    extraNodes++;
                }
                while (extraNodes > 1)
                {
                    itemmMinSizePart += RemoveBotControl();
                    extraNodes--;
                }
            }
            return new Vector2(0, itemmMinSizePart);
        }

        /// <summary>
        /// In Reverse fill, data indexes fall from the bottom of the list upward, so the top end
        /// holds IndexEnd.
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
            // Negative y counts as moving from start to end.
            return offset.y < 0;
        }
    }
}
