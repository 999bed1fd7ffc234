/*
 * Keeps only a window of a larger item collection alive as controls in a horizontal strip, and
 * asks the Provider to create, place, measure and remove them. Two linked lists run in step, one
 * holding the controls and one their collection indexes. The front holds the highest index, placed
 * at the start offset, and each lower index sits further along +x. StartLayout seeds the window
 * outward from one index, and OnContentMoved grows one side and trims the other so that two
 * invisible controls stay past each visible edge. Width always equals both offsets plus the sizes
 * and gaps of the live controls, and when sizes differ, additions at the front are handed to the
 * provider and finished later through InsertElementToEnd.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Base.Common.Layouts.Virtual.LayoutEngines
{
  public class HorizontalVirtualLayout<T> : LayoutBase<T> where T : class
  {
    /// <summary>
    /// Number of invisible controls kept beyond each visible edge; it is also the count of
    /// consecutive failed additions that ends StartLayout.
    /// </summary>
    private const int InvisibleElementsNumToKeepExisted = 2;

    /// <summary>
    /// Step between neighbouring collection indexes; StartLayout sets it to 1, and there its sign
    /// also picks the side for each index.
    /// </summary>
    private int _nextIndex;
    /// <summary>
    /// Frame of the last deferred front addition or Clear; AddControl lets at most one deferred
    /// front addition start per frame.
    /// </summary>
    private int _rightElementsAdditionLaunchLastFrame;
    /// <summary>
    /// Deferred front additions started but not yet inserted; added to the target index so that
    /// each new deferred addition asks for a fresh index.
    /// </summary>
    private int _rightElementsAdditionPendingNum;
    private float _minimalContentWidth;

    /// <summary>
    /// Ordered from highest index (front, at the start offset) to lowest (back, farthest along x);
    /// every add or remove updates both lists together.
    /// </summary>
    private readonly LinkedList<T>   _addedElements = new LinkedList<T>();
    private readonly LinkedList<int> _addedElementsIndexes = new LinkedList<int>();

    public HorizontalVirtualLayout()
    {

    }

    /// <summary>
    /// Index of the front control, which is the highest index laid out, or 0 when the window is
    /// empty.
    /// </summary>
    public int FirstIndex
    {
      get { return _addedElementsIndexes.Count > 0 ? _addedElementsIndexes.First.Value : 0; }
    }

    /// <summary>
    /// Removes each control through the provider and zeroes the sizes; stamping the current frame
    /// blocks deferred front additions until the next frame.
    /// </summary>
    public override void Clear()
    {
      LinkedListNode<T> cursor;
      while ((cursor = _addedElements.First) != null)
      {
        Provider.RemoveControl(cursor.Value);
        _addedElements.RemoveFirst();
      }

      _addedElementsIndexes.Clear();
      _rightElementsAdditionLaunchLastFrame = Time.frameCount;
      _rightElementsAdditionPendingNum = 0;

      Height = 0;
      Width = 0;
    }

    /// <summary>
    /// Tries indexes outward from the given one: with index 10 it tries 10, 11, 9, 12, 8 and so on.
    /// Every addition is immediate because isLayoutStarting skips deferral.
    /// </summary>
    public override void StartLayout(int index)
    {
      Clear();

      _nextIndex = 1;
      IndexCurrent = IndexEnd = IndexStart = index;

      int count = 0;
      bool afterDesiredWidthPassed = false, additionalRightItemAdded = false;
      int additionalItemsAdded = 0;
      // A success resets the counter, so the loop only ends after two failures in a row, meaning
      // both sides ran out, or when enough extras were added.
      for (int iterationCounter = 0; iterationCounter < InvisibleElementsNumToKeepExisted; )
      {
        int nextIndex = index + count;
        bool toRight = _nextIndex * count >= 0;
        T addedElement = AddControl(nextIndex, toRight, true);

        if (addedElement != null)
        {
          iterationCounter = 0;

          // The control that first reaches DesiredWidth is not an extra. With
          // GetAmountOfExtraItems 2, the next two successes count 1 and 2, and the loop breaks.
          if (afterDesiredWidthPassed)
            additionalItemsAdded++;

          if (Width >= DesiredWidth)
            afterDesiredWidthPassed = true;
          
          if (afterDesiredWidthPassed && additionalItemsAdded >= Provider.GetAmountOfExtraItems())
            break;
        }
        else
        {
          iterationCounter++;
          // Only the first failure after DesiredWidth is reached counts as an extra, so a side
          // that has run out adds one extra at most.
          if (afterDesiredWidthPassed && !additionalRightItemAdded)
          {
            additionalRightItemAdded = true;
            additionalItemsAdded++;
          }
        }

        // Moves count through 1, -1, 2, -2 and so on; count >= 0 sends an index to the front.
        count = (count > 0) ? -1 * count : -1 * count + 1;
      }
    }

    /// <summary>
    /// Shifts depend on the pivot. The item moves by sizeDelta.x * pivot.x, controls after it in
    /// the list move by the full sizeDelta.x, and those before it stay put. Example: delta 20 and
    /// pivot 0.5 move the item by 10, later controls by 20 and earlier ones by 0. A control outside
    /// the window returns zero and changes nothing.
    /// </summary>
    public override Vector2 OnItemSizeChanged(T item, Vector3 sizeDelta)
    {
      LinkedListNode<T> itemNode = _addedElements.Find(item);

      if (itemNode == null)
        return Vector2.zero;

      Vector2 pivotOffset = Provider.GetControlPivotOffset(item);

      float toPush = (sizeDelta.x * pivotOffset.x);

      Vector3 controlPos = Provider.GetControlPosition(item);
      controlPos.x += toPush;
      Provider.SetControlPosition(item, controlPos);

      LinkedListNode<T> cursor;
      for (cursor = itemNode.Next; cursor != null; cursor = cursor.Next)
      {
        Vector3 p = Provider.GetControlPosition(cursor.Value);
        Provider.SetControlPosition(cursor.Value, new Vector3(p.x + toPush + sizeDelta.x - sizeDelta.x * pivotOffset.x, p.y, p.z));
      }

      for (cursor = itemNode.Previous; cursor != null; cursor = cursor.Previous)
      {
        Vector3 p = Provider.GetControlPosition(cursor.Value);
        Provider.SetControlPosition(cursor.Value, new Vector3(p.x + toPush - sizeDelta.x * pivotOffset.x , p.y, p.z));
      }

      Width += sizeDelta.x;

      return new Vector2(sizeDelta.x, 0);
    }

    /// <summary>
    /// Returns null when a deferred front addition was already started this frame, or when
    /// Provider.AddControl returns null; otherwise it returns the control, which may not be
    /// positioned yet if deferred.
    /// </summary>
    private T AddControl(int toIndex, bool toRight, bool isLayoutStarting = false)
    {
      if (toRight && !isLayoutStarting && Provider.HaveDfferentSizeElements)
      {
        if (Time.frameCount - _rightElementsAdditionLaunchLastFrame == 0)
          return null;

        // Pending controls are not in _addedElementsIndexes yet, so the index skips past them.
        toIndex += _rightElementsAdditionPendingNum;
      }

      T addedControl = Provider.AddControl(toIndex);
      if (addedControl == null)
        return null;

      if (toRight)
      {
        if (isLayoutStarting || !Provider.HaveDfferentSizeElements)
        {
          InsertElementToEnd(addedControl, toIndex, false);
        }
        else
        {
          // The provider finishes this control later; InsertElementToEnd with addedWithDelay true
          // then lowers the pending count.
          Provider.LaunchElementAdditionToEnd(addedControl, toIndex);
          _rightElementsAdditionLaunchLastFrame = Time.frameCount;
          _rightElementsAdditionPendingNum++;
        }
      }
      else
      {
        Vector2 gap        = Provider.GetGap();
        Vector2 endOffset = Provider.GetEndOffset();

        // Example: start 5, end 5 and one 100-wide control give Width 110. A gap of 10 raises it
        // to 120, the new control is placed at 115 (5 + 100 + 10), and then its own width is
        // added.
        if (_addedElements.Count > 0)
          Width += gap.x;
        else
          Width += Provider.GetStartOffset().x + Provider.GetEndOffset().x;

        Provider.SetControlPosition(addedControl, new Vector3(Width - endOffset.x, 0, 0));
        Vector2 controlSize = Provider.GetControlSize(addedControl);

        Width += controlSize.x;
        Height = Math.Max(controlSize.y, Height);

        IndexStart = toIndex;
        _addedElements.AddLast(addedControl);
        _addedElementsIndexes.AddLast(toIndex);
      }

      return addedControl;
    }

    /// <summary>
    /// Places the control at the start offset and pushes every existing control along by its width
    /// plus the gap; with an empty window nothing moves and Width starts from both offsets.
    /// </summary>
    public override void InsertElementToEnd(T control, int index, bool addedWithDelay)
    {
      Vector2 gap         = Provider.GetGap();
      Vector2 startOffset = Provider.GetStartOffset();

      if (_addedElements.Count > 0)
        Width += gap.x;
      else
        Width += Provider.GetStartOffset().x + Provider.GetEndOffset().x;

      Provider.SetControlPosition(control, new Vector3(startOffset.x, 0, 0));

      Vector2 controlSize = Provider.GetControlSize(control);

      Width += controlSize.x;
      Height = Math.Max(controlSize.y, Height);

      for (LinkedListNode<T> cursor = _addedElements.First; cursor != null; cursor = cursor.Next)
        ShiftControlPos(cursor.Value, new Vector2(controlSize.x + gap.x, 0));

      IndexEnd = index;
      _addedElements.AddFirst(control);
      _addedElementsIndexes.AddFirst(index);

      if (addedWithDelay)
        _rightElementsAdditionPendingNum--;
    }

    /// <summary>
    /// Removes the back control, which has the lowest index. No other control moves because it lies
    /// farthest along x. Its gap is subtracted, or both offsets when it was the last one, and
    /// IndexStart falls back to 0 on empty.
    /// </summary>
    private void RemoveLeftControl()
    {
      T toRemoveControl = _addedElements.Last.Value;
      Width -= Provider.GetControlSize(toRemoveControl).x;
      if (_addedElements.Count > 1)
        Width -= Provider.GetGap().x;
      else
        Width -= Provider.GetStartOffset().x + Provider.GetEndOffset().x;

      _addedElements.RemoveLast();
      _addedElementsIndexes.RemoveLast();
      IndexStart = _addedElementsIndexes.Count > 0 ? _addedElementsIndexes.Last.Value : 0;

      Provider.RemoveControl(toRemoveControl);
    }

    /// <summary>
    /// Removes the front control and slides every remaining control back by its width plus gap (or
    /// by both offsets), and returns that shift.
    /// </summary>
    private float RemoveRightControl()
    {
      T toRemoveControl = _addedElements.First.Value;
      float hOffset = Provider.GetControlSize(toRemoveControl).x;
      if (_addedElements.Count > 1)
        hOffset += Provider.GetGap().x;
      else
        hOffset += Provider.GetStartOffset().x + Provider.GetEndOffset().x;

      Width -= hOffset;

      _addedElements.RemoveFirst();
      _addedElementsIndexes.RemoveFirst();

      foreach (T element in _addedElements)
      {
        Vector3 p = Provider.GetControlPosition(element);
        p.x -= hOffset;
        Provider.SetControlPosition(element, p);
      }

      IndexEnd = _addedElementsIndexes.Count > 0 ? _addedElementsIndexes.First.Value : 0;
      Provider.RemoveControl(toRemoveControl);

      return hOffset;
    }

    private void ShiftControlPos(T control, Vector2 p)
    {
      Vector3 newPos = Provider.GetControlPosition(control);
      newPos.x += p.x;
      newPos.y += p.y;

      Provider.SetControlPosition(control, newPos);
    }

    /// <summary>
    /// Moves under 1 unit on x or an empty window do nothing. Positive x adds at the front and
    /// trims the back; negative x trims the front and adds at the back. The returned x sums
    /// position shifts: negative for immediate front additions, positive for front removals.
    /// </summary>
    public override Vector2 OnContentMoved(Vector3 offset)
    {
      if (Math.Abs(offset.x) < 1 || _addedElements.Count == 0)
        return new Vector2();

      float contentPositionOffset = 0;
      
      if (!IsOffsetFromStartToEnd(offset))
      {
        AddRightNewElements(ref contentPositionOffset);
        RemoveLeftInvisibleElements();
      }
      else
      {
        RemoveRightInvisibleElements(ref contentPositionOffset);
        AddLeftNewElements();
      }

      return new Vector2(contentPositionOffset, 0);
    }

    /// <summary>
    /// Counts from the back until the first visible control, so invisible controls beyond a visible
    /// one are not counted.
    /// </summary>
    private int GetLeftInvisibleElementsCount()
    {
      int iterations = 0;
      LinkedListNode<T> cursor = _addedElements.Last;
      while (cursor != null && !Provider.IsControlVisible(cursor.Value))
      {
        cursor = cursor.Previous;
        iterations++;
      }

      return iterations;
    }

    private int GetRightInvisibleElementsCount()
    {
      LinkedListNode<T> cursor = _addedElements.First;
      int iterations = 0;
      while (cursor != null && !Provider.IsControlVisible(cursor.Value))
      {
        cursor = cursor.Next;
        iterations++;
      }

      return iterations;
    }

    /// <summary>
    /// Trims while more than two controls are invisible and Width minus that control's width stays
    /// above the minimum; the gap is left out of that test.
    /// </summary>
    private void RemoveLeftInvisibleElements()
    {
      for (var invisibleCount = GetLeftInvisibleElementsCount(); invisibleCount > InvisibleElementsNumToKeepExisted &&
         IsEnoughWidthToRemoveElement(_addedElements.Last.Value); invisibleCount--)
      {
        RemoveLeftControl();
      }
    }

    private void RemoveRightInvisibleElements(ref float contentPositionOffset)
    {
      for (var invisibleCount = GetRightInvisibleElementsCount(); invisibleCount > InvisibleElementsNumToKeepExisted &&
         IsEnoughWidthToRemoveElement(_addedElements.First.Value); invisibleCount--)
      {
        contentPositionOffset += RemoveRightControl();
      }
    }

    /// <summary>
    /// Extends toward lower indexes until two invisible controls lie beyond the visible edge,
    /// stopping below index 0.
    /// </summary>
    private void AddLeftNewElements()
    {
      while (GetLeftInvisibleElementsCount() < InvisibleElementsNumToKeepExisted)
      {
        int idx = _addedElementsIndexes.Last.Value - _nextIndex;

        if (idx == -1)
          break;

        AddControl(idx, false, false);
      }
    }

    /// <summary>
    /// Adds at most two minus the invisible count, stopping at an index equal to the item count.
    /// With equal sizes each immediate insert pushed the others by size plus gap, so that amount is
    /// subtracted.
    /// </summary>
    private void AddRightNewElements(ref float contentPositionOffset)
    {
      int invisibleCount = GetRightInvisibleElementsCount();
      for (int i = 0; invisibleCount + i < InvisibleElementsNumToKeepExisted; i++)
      {
        int idx = _addedElementsIndexes.First.Value + _nextIndex;

        if (idx == Provider.GetCollectionItemsCount())
          break;

        T el = AddControl(idx, true, false);
        if (!Provider.HaveDfferentSizeElements)
          contentPositionOffset -= Provider.GetControlSize(el).x + Provider.GetGap().x;
      }
    }

    /// <summary>
    /// Negative x counts as start-to-end; zero does not.
    /// </summary>
    public override bool IsOffsetFromStartToEnd(Vector3 offset)
    {
      return offset.x < 0;
    }

    public override void SetMinimalContentSize(Vector2 minimalContentSize)
    {
      _minimalContentWidth = minimalContentSize.x;
    }

    /// <summary>
    /// Example: Width 500, element 120 and minimum 400 give 380, which is not above 400, so the
    /// control stays.
    /// </summary>
    private bool IsEnoughWidthToRemoveElement(T element)
    {
      return (Width - Provider.GetControlSize(element).x) > _minimalContentWidth;
    }
  }
}
