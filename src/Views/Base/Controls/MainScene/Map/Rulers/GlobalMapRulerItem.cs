/*
 * A ruler tick whose integer Value is mirrored into an optional label and whose Width is its
 * widget's width.
 */
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Map.Rulers
{
    public class GlobalMapRulerItem : MonoBehaviour
    {
        public UIWidget Self;
        public UILabel TargetLabel;
        private int _value;

        public int Value
        {
            get
            {
                return _value;
            }

            set
            {
                // Skips unchanged values, so the label is not rewritten each frame when the ruler
                // assigns the same number.
                if (_value == value)
                {
                    return;
                }

                _value = value;

                if (TargetLabel != null)
                {
                    TargetLabel.text = _value.ToString();
                }
            }
        }

        public bool LabelVisible
        {
            get { return TargetLabel.gameObject.activeSelf; }

            set { TargetLabel.gameObject.SetActive(value); }
        }

        public int Width
        {
            get { return Self.width; }
            set { Self.width = value; }
        }

        protected void Awake()
        {
            if (TargetLabel != null)
            {
                // Shows the initial 0 here, because the setter ignores a first assignment of 0.
                TargetLabel.text = _value.ToString();
            }
        }

        public void UpdateScale(float scale)
        {
            // CellSize divided by scale; scale 2 gives 150.
            Self.width = (int)(GlobalMapUtils.CellSize / scale);
        }
    }
}
