/*
 * Keeps only a window of a larger item collection alive as controls in a vertical strip, and asks
 * the Provider to create, place, measure and remove them. Controls and their collection indexes
 * are kept in two linked lists in step. The front holds the highest index at the start offset, and
 * each lower index sits further along +y. StartLayout builds the window outward from one index,
 * and OnContentMoved then extends one side and trims the other so that two invisible controls
 * remain past each visible edge. Height always equals both offsets plus the sizes and gaps of the
 * live controls, and with differing sizes, front additions are handed to the provider and
 * completed through InsertElementToEnd.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Base.Common.Layouts.Virtual.LayoutEngines
{
  public class VerticalVirtualLayout<T> : LayoutBase<T> where T : class
  {
    /// <summary>
    /// Invisible controls kept beyond each visible edge, and also the number of failed additions in
    /// a row that stops StartLayout.
    /// </summary>
    private const int InvisibleElementsNumToKeepExisted = 2;

    /// <summary>
    /// Index step, set to 1 by StartLayout; its sign also decides front or back there.
    /// </summary>
    private int _nextIndex;
    /// <summary>
    /// Frame of the last deferred front addition or Clear; only one deferred front addition may
    /// start per frame.
    /// </summary>
    private int _bottomElementsAdditionLaunchLastFrame;
    /// <summary>
    /// Deferred front additions not yet inserted; added to the requested index so that a new
    /// deferred addition does not reuse an index.
    /// </summary>
    private int _bottomElementsAdditionPendingNum;
    private float _minimalContentHeight;

    /// <summary>
    /// Ordered from highest index (front, at the start offset) to lowest (back, farthest along y),
    /// always updated together with _addedElementsIndexes.
    /// </summary>
    private readonly LinkedList<T>   _addedElements = new LinkedList<T>();
    private readonly LinkedList<int> _addedElementsIndexes = new LinkedList<int>();

    public VerticalVirtualLayout()
    {

    }

    /// <summary>
    /// Highest laid-out index, taken from the front, or 0 when empty.
    /// </summary>
    public int FirstIndex
    {
      get { return _addedElementsIndexes.Count > 0 ? _addedElementsIndexes.First.Value : 0; }
    }

    /// <summary>
    /// Removes all controls through the provider and resets sizes; the frame stamp blocks deferred
    /// front additions for the rest of this frame.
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
      _bottomElementsAdditionLaunchLastFrame = Time.frameCount;
      _bottomElementsAdditionPendingNum = 0;

      Height = 0;
      Width = 0;
    }

    /// <summary>
    /// Tries indexes around the start: index 4 gives 4, 5, 3, 6, 2 and so on. All additions are
    /// immediate because isLayoutStarting bypasses deferral.
    /// </summary>
    public override void StartLayout(int index)
    {
      Clear();

      _nextIndex = 1;
      IndexCurrent = IndexEnd = IndexStart = index;

      int count = 0;
      bool afterDesiredHeightPassed = false, additionalBotItemAdded = false;
      int additionalItemsAdded = 0;
      // Each success resets the counter, so only two failures in a row, meaning both directions
      // are exhausted, or enough extras end the loop.
      for (int iterationCounter = 0; iterationCounter < InvisibleElementsNumToKeepExisted; )
      {
        int nextIndex = index + count;
        bool toBottom = _nextIndex * count >= 0;
        T addedElement = AddControl(nextIndex, toBottom, true);
        
        if (addedElement != null)
        {
          iterationCounter = 0;

          // Extras are counted only after the control that reached DesiredHeight. With
          // GetAmountOfExtraItems 3, three more successes are needed before the break.
          if (afterDesiredHeightPassed)
            additionalItemsAdded++;

          if (Height >= DesiredHeight)
            afterDesiredHeightPassed = true;

          if (afterDesiredHeightPassed && additionalItemsAdded >= Provider.GetAmountOfExtraItems())
            break;
        }
        else
        {
          iterationCounter++;
          // A failure after passing DesiredHeight counts as one extra, but only once.
          if (afterDesiredHeightPassed && !additionalBotItemAdded)
          {
            additionalBotItemAdded = true;
            additionalItemsAdded++;
          }
        }

        // Produces 1, -1, 2, -2 and so on; non-negative values go to the front.
        count = (count > 0) ? -1 * count : -1 * count + 1;
      }
    }

    /// <summary>
    /// The item moves by sizeDelta.y * pivot.y, controls after it in the list move by the full
    /// sizeDelta.y, and earlier ones cancel to 0. Example: delta 30 and pivot 1 move the item by
    /// 30, later controls by 30 and earlier ones by 0. Unknown items return zero.
    /// </summary>
    public override Vector2 OnItemSizeChanged(T item, Vector3 sizeDelta)
    {
      LinkedListNode<T> itemNode = _addedElements.Find(item);

      if (itemNode == null)
        return Vector2.zero;

      Vector2 pivotOffset = Provider.GetControlPivotOffset(item);

      float toPush = (sizeDelta.y * pivotOffset.y);

      Vector3 controlPos = Provider.GetControlPosition(item);
      controlPos.y += toPush;
      Provider.SetControlPosition(item, controlPos);

      LinkedListNode<T> cursor;
      for (cursor = itemNode.Next; cursor != null; cursor = cursor.Next)
      {
        Vector3 p = Provider.GetControlPosition(cursor.Value);
        Provider.SetControlPosition(cursor.Value, new Vector3(p.x, p.y + toPush + sizeDelta.y - sizeDelta.y * pivotOffset.y, p.z));
      }

      for (cursor = itemNode.Previous; cursor != null; cursor = cursor.Previous)
      {
        Vector3 p = Provider.GetControlPosition(cursor.Value);
        Provider.SetControlPosition(cursor.Value, new Vector3(p.x, p.y + toPush - sizeDelta.y * pivotOffset.y, p.z));
      }

      Height += sizeDelta.y;

      return new Vector2(0, sizeDelta.y);
    }

    /// <summary>
    /// Returns null when a deferred front addition already started this frame or the provider gives
    /// no control; a deferred control is returned before it is positioned.
    /// </summary>
    private T AddControl(int toIndex, bool toBottom, bool isLayoutStarting = false)
    {
      if (toBottom && !isLayoutStarting && Provider.HaveDfferentSizeElements)
      {
        if (Time.frameCount - _bottomElementsAdditionLaunchLastFrame == 0)
          return null;

        // Skips past indexes whose controls are pending and not yet in _addedElementsIndexes.
        toIndex += _bottomElementsAdditionPendingNum;
      }

      T addedControl = Provider.AddControl(toIndex);
      if (addedControl == null)
        return null;

      if (toBottom)
      {
        if (isLayoutStarting || !Provider.HaveDfferentSizeElements)
        {
          InsertElementToEnd(addedControl, toIndex, false);
        }
        else
        {
          // Completion arrives later through InsertElementToEnd with addedWithDelay true, which
          // lowers the pending count.
          Provider.LaunchElementAdditionToEnd(addedControl, toIndex);
          _bottomElementsAdditionLaunchLastFrame = Time.frameCount;
          _bottomElementsAdditionPendingNum++;
        }
      }
      else
      {
        Vector2 gap       = Provider.GetGap();
        Vector2 endOffset = Provider.GetEndOffset();

        // Example: start 8, end 8 and one 50-tall control give Height 66. A gap of 4 raises it to
        // 70, the new control goes at 62 (8 + 50 + 4), and then its height is added.
        if (_addedElements.Count > 0)
          Height += gap.y;
        else
          Height += Provider.GetStartOffset().y + Provider.GetEndOffset().y;

        Provider.SetControlPosition(addedControl, new Vector3(0, Height - endOffset.y, 0));
        Vector2 controlSize = Provider.GetControlSize(addedControl);

        Height += controlSize.y;
        Width = Math.Max(controlSize.x, Width);

        IndexStart = toIndex;
        _addedElements.AddLast(addedControl);
        _addedElementsIndexes.AddLast(toIndex);
      }

      return addedControl;
    }

    /// <summary>
    /// Puts the control at the start offset and pushes each existing control along by its height
    /// plus gap; an empty window only adds both offsets first.
    /// </summary>
    public override void InsertElementToEnd(T control, int index, bool addedWithDelay)
    {
      Vector2 gap         = Provider.GetGap();
      Vector2 startOffset = Provider.GetStartOffset();

      if (_addedElements.Count > 0)
        Height += gap.y;
      else
        Height += Provider.GetStartOffset().y + Provider.GetEndOffset().y;

      Provider.SetControlPosition(control, new Vector3(0, startOffset.y, 0));
      
      Vector2 controlSize = Provider.GetControlSize(control);
      
      Height += controlSize.y;
      Width = Math.Max(controlSize.x, Width);

      for (LinkedListNode<T> cursor = _addedElements.First; cursor != null; cursor = cursor.Next)
        ShiftControlPos(cursor.Value, new Vector2(0, controlSize.y + gap.y));

      IndexEnd = index;
      _addedElements.AddFirst(control);
      _addedElementsIndexes.AddFirst(index);

      if (addedWithDelay)
        _bottomElementsAdditionPendingNum--;
    }

    /// <summary>
    /// Removes the back (lowest index) control. Nothing else moves because it lies farthest along
    /// y. Its gap is subtracted, or both offsets when it was the only one; IndexStart becomes 0 on
    /// empty.
    /// </summary>
    private void RemoveTopControl()
    {
      T toRemoveControl = _addedElements.Last.Value;
      Height -= Provider.GetControlSize(toRemoveControl).y;
      if (_addedElements.Count > 1)
        Height -= Provider.GetGap().y;
      else
        Height -= Provider.GetStartOffset().y + Provider.GetEndOffset().y;

      _addedElements.RemoveLast();
      _addedElementsIndexes.RemoveLast();
      IndexStart = _addedElementsIndexes.Count > 0 ? _addedElementsIndexes.Last.Value : 0;

      Provider.RemoveControl(toRemoveControl);
    }

    /// <summary>
    /// Removes the front control, slides the rest back by its height plus gap (or by both offsets),
    /// and returns that amount.
    /// </summary>
    private float RemoveBotControl()
    {
      T toRemoveControl = _addedElements.First.Value;
      float hOffset = Provider.GetControlSize(toRemoveControl).y;
      if (_addedElements.Count > 1)
        hOffset += Provider.GetGap().y;
      else
        hOffset += Provider.GetStartOffset().y + Provider.GetEndOffset().y;

      Height -= hOffset;

      _addedElements.RemoveFirst();
      _addedElementsIndexes.RemoveFirst();

      foreach (T element in _addedElements)
      {
        Vector3 p = Provider.GetControlPosition(element);
        p.y -= hOffset;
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
    /// Moves under 1 unit on y or an empty window are ignored. Positive y adds at the front and
    /// trims the back; negative y does the reverse. The returned y sums position shifts from front
    /// changes.
    /// </summary>
    public override Vector2 OnContentMoved(Vector3 offset)
    {
      if (Math.Abs(offset.y) < 1 || _addedElements.Count == 0)
        return new Vector2();

      float contentPositionOffset = 0;
      
      if (!IsOffsetFromStartToEnd(offset))
      {
        AddBotNewElements(ref contentPositionOffset);
        RemoveTopInvisibleElements();
      }
      else
      {
        RemoveBotInvisibleElements(ref contentPositionOffset);
        AddTopNewElements();
      }

      return new Vector2(0, contentPositionOffset);
    }

    /// <summary>
    /// Stops at the first visible control counted from the back.
    /// </summary>
    private int GetTopInvisibleElementsCount()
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

    private int GetBotInvisibleElementsCount()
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
    /// Removes while over two controls are invisible and Height minus the control's height exceeds
    /// the minimum; the gap is ignored there.
    /// </summary>
    private void RemoveTopInvisibleElements()
    {
      for (var invisibleCount = GetTopInvisibleElementsCount(); invisibleCount > InvisibleElementsNumToKeepExisted &&
        IsEnoughHeightToRemoveElement(_addedElements.Last.Value); invisibleCount--)
      {
        RemoveTopControl();
      }
    }

    private void RemoveBotInvisibleElements(ref float contentPositionOffset)
    {
      for (var invisibleCount = GetBotInvisibleElementsCount(); invisibleCount > InvisibleElementsNumToKeepExisted &&
        IsEnoughHeightToRemoveElement(_addedElements.First.Value); invisibleCount--)
      {
        contentPositionOffset += RemoveBotControl();
      }
    }

    /// <summary>
    /// Extends toward lower indexes until two invisible controls lie beyond the visible edge; index
    /// 0 is the lowest.
    /// </summary>
    private void AddTopNewElements()
    {
      while (GetTopInvisibleElementsCount() < InvisibleElementsNumToKeepExisted)
      {
        int idx = _addedElementsIndexes.Last.Value - _nextIndex;

        if (idx == -1)
          break;

        AddControl(idx, false, false);
      }
    }

    /// <summary>
    /// Adds up to two minus the invisible count and stops at the item count. With equal sizes each
    /// immediate insert pushed the others by height plus gap, so that amount is subtracted.
    /// </summary>
    private void AddBotNewElements(ref float contentPositionOffset)
    {
      int invisibleCount = GetBotInvisibleElementsCount();
      for (int i = 0; invisibleCount + i < InvisibleElementsNumToKeepExisted; i++)
      {
        int idx = _addedElementsIndexes.First.Value + _nextIndex;

        if (idx == Provider.GetCollectionItemsCount())
          break;

        T el = AddControl(idx, true, false);
        if (!Provider.HaveDfferentSizeElements)
          contentPositionOffset -= Provider.GetControlSize(el).y + Provider.GetGap().y;
      }
    }

    /// <summary>
    /// Only negative y means start-to-end.
    /// </summary>
    public override bool IsOffsetFromStartToEnd(Vector3 offset)
    {
      return offset.y < 0;
    }

    public override void SetMinimalContentSize(Vector2 minimalContentSize)
    {
      _minimalContentHeight = minimalContentSize.y;
    }

    /// <summary>
    /// Example: Height 300, element 80 and minimum 250 give 220, which is not above 250, so the
    /// control is kept.
    /// </summary>
    private bool IsEnoughHeightToRemoveElement(T element)
    {
      return (Height - Provider.GetControlSize(element).y) > _minimalContentHeight;
    }
  }
}
