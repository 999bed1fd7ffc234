/*
 * Scales the Slave widget uniformly so its height or width, chosen by Direction, matches the
 * Master widget's. The scale is recomputed when either widget reports a change and whenever the
 * component is enabled.
 */
using UnityEngine;

namespace Assets.Views.Base.Controls
{
    [RequireComponent(typeof(UIWidget))]
    public class TotalScaleModifier : MonoBehaviour
    {
        public enum Directions
        {
            Vertical,
            Horizontal
        }

        public UIWidget Slave;
        public UIWidget Master;
        public Directions Direction;

        public float ScaleValue { get; private set; }

        public void Start()
        {
            if (Slave == null)
            {
                return;
            }
            // Handlers are added only when a Slave exists, and they are not removed here.
            Subscribe();
        }

        public void OnEnable()
        {
            Refresh();
        }

        protected virtual void Subscribe()
        {
            Slave.onChange += Refresh;
            if (Master != null) { Master.OnSizeChanged += Refresh; }
        }

        protected void Refresh()
        {
            if (Master != null && Slave != null)
            {
                var containerSize = Direction == Directions.Vertical ? Master.height : Master.width;
                var targetSize = Direction == Directions.Vertical ? Slave.height : Slave.width;
                // Example: Master height 300 and Slave height 600 give 0.5. Without a Master, the
                // previous ScaleValue (0 at first) is still applied below.
                ScaleValue = (float)(containerSize) / targetSize;
            }
            if (Slave != null)
            {
                Slave.transform.localScale = new Vector3(ScaleValue, ScaleValue, 1f);
                Slave.Invalidate(true);
            }
        }
    }
}
