/*
 * Base for virtual layout engines: holds content size, index range, the control provider and the
 * desired size, and declares the operations an engine must implement.
 */
using UnityEngine;

namespace Assets.Views.Base.Common.Layouts.Virtual.LayoutEngines
{
  public abstract class LayoutBase<T> where T : class
  {
    public float Width { get; protected set; }
    public float Height { get; protected set; }

    public int  IndexStart { get; protected set; }
    public int  IndexCurrent { get; protected set; }
    public int  IndexEnd { get; protected set; }

    public IControlProvider<T> Provider;

    public float DesiredWidth, DesiredHeight;

    public abstract void    Clear();
    public abstract void    StartLayout(int index);
    public abstract Vector2 OnItemSizeChanged(T item, Vector3 sizeDelta);
    public abstract Vector2 OnContentMoved(Vector3 offset);

    public abstract bool IsOffsetFromStartToEnd(Vector3 offset);

    public abstract void InsertElementToEnd(T control, int index, bool addedWithDelay);

    /// <summary>
    /// Tests only the two bounds, so a window holding just item 0 also reports empty.
    /// </summary>
    public bool IsEmpty { get { return IndexStart == 0 && IndexEnd == 0; } }

    public abstract void SetMinimalContentSize(Vector2 size);
  }
}
