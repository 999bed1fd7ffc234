/*
 * Keeps this widget's width equal to the panel width of the nearest parent scroll view, keeping
 * its height. It refreshes on enable and every frame.
 */
using UnityEngine;

namespace Assets.Views.Base.Controls
{
    public class KeepSizeToScroll : MonoBehaviour
    {
        UIPanel _panel;
        UIWidget _widget;

        void Start()
        {
            _widget = GetComponent<UIWidget>();
            var scroll = NGUITools.FindInParents<UIScrollView>(transform);
            if (scroll != null)
            {
                _panel = scroll.GetComponent<UIPanel>();
            }
        }

        void OnEnable()
        {
            UpdateSize();
        }

        void Update()
        {
            UpdateSize();
        }

        void UpdateSize()
        {
            // With no scroll view parent, or before Start has run, _panel is null and nothing
            // changes; the first OnEnable comes before Start.
            if (_panel != null)
            {
                _widget.SetDimensions((int)_panel.width, (int)_widget.localSize.y);
            }
        }
    }
}
