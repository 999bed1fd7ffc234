/*
 * Shrinks the Target widget uniformly so its height or width, chosen by Direction, fits the
 * UIWidget on this same object; the scale never goes above 1. It is recomputed when Target
 * changes, when this widget's size changes and on every enable.
 */
using UnityEngine;

namespace Assets.Views.Controls
{
    [RequireComponent(typeof(UIWidget))]
    public class ScaleModifier : MonoBehaviour
    {
        public enum Directions
        {
            Vertical,
            Horizontal
        }

        public UIWidget Target;
        public Directions Direction;

        UIWidget _container;
        UIWidget Container
        {
            get
            {
                // The container widget is looked up once and cached; RequireComponent ensures one
                // is present.
                return _container ?? (_container = GetComponent<UIWidget>());
            }
        }

        public float ScaleValue
        {
            get;
            private set;
        }

        public void Start()
        {
            if (Target == null)
            {
                return;
            }
            Subscribe();
        }

        public void OnEnable()
        {
            Refresh();
        }

        protected virtual void Subscribe()
        {
            Target.onChange += Refresh;
            if (Container != null) { Container.OnSizeChanged += Refresh; }
        }

        protected virtual void Refresh()
        {
            if (Container != null && Target != null)
            {
                var containerSize = Direction == Directions.Vertical ? Container.height : Container.width;
                var targetSize = Direction == Directions.Vertical ? Target.height : Target.width;
                ScaleValue = (float)containerSize / targetSize;
            }
            if (Target != null)
            {
                // The cap at 1 means shrinking only. For example, container width 200 and Target
                // width 500 give 0.4, while a Target width of 100 would give 2 and is held at 1.
                if (ScaleValue > 1f) { ScaleValue = 1f; }
                Target.transform.localScale = new Vector3(ScaleValue, ScaleValue, 1f);
                Target.Invalidate(true);
            }
        }
    }
}
