/*
 * Abstract base for the virtual layout engines. It holds the content size they compute, the
 * Provider that creates and positions controls, the current index window, the target size and the
 * fill direction, and declares the operations each engine implements.
 */
using UnityEngine;

namespace Assets.Views.Controls.Layouts.Virtual.LayoutEngines
{
    public abstract class LayoutBase<T> where T : class
    {
        public float Width { get; protected set; }
        public float Height { get; protected set; }

        public IControlProvider<T> Provider;

        public int IndexStart { get; protected set; }
        public int IndexCurrent { get; protected set; }
        public int IndexEnd { get; protected set; }
        /// <summary>
        /// Target visible size; StartLayout fills up to it before adding the provider's extra
        /// items.
        /// </summary>
        public float DesiredWidth;
        public float DesiredHeight;
        public ControlsFillType FillType;

        public bool IsEmpty
        {
            get
            {
                return IndexStart == 0 && IndexEnd == 0;
            }
        }

        public abstract void Clear();
        public abstract void StartLayout(int index);

        public abstract Vector2 OnItemSizeChanged(T item, Vector3 sizeDelta);
        public abstract Vector2 OnContentMoved(Vector3 offset);
        public abstract bool IsOffsetFromStartToEnd(Vector3 offset);
    }
}
