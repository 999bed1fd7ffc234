/*
 * Extends NGUI's UILabel with optional maximum width and height, read from a reference widget's
 * local size when one is set. When new text exceeds a limit, the label is pinned to that limit and
 * switched to an overflow mode that grows the other side or shrinks content. Text is processed
 * again after each limit. Afterwards the mode is relaxed if the result turns out small enough.
 */
using System;
using UnityEngine;

namespace Assets.Views.Controls
{
    [AddComponentMenu("Braredex/Label Extended")]
    public class Label : UILabel
    {
        [SerializeField]
        [HideInInspector]
        private int _maxWidth;

        [SerializeField] [HideInInspector] private UIWidget _maxSizeWidget;

        [HideInInspector] [SerializeField] private bool _resctrictHorizontalSize;
        [HideInInspector] [SerializeField] private int _maxHeight;
        [HideInInspector] [SerializeField] private bool _resctrictVerticalSize;

        public int MaxWidth
        {
            get { return MaxSizeWidget == null ? _maxWidth : (int) MaxSizeWidget.localSize.x; }
            set
            {
                if (_maxWidth == value)
                {
                    return;
                }

                _maxWidth = value;
                MarkAsChanged();
            }
        }

        public int MaxHeight
        {
            get { return MaxSizeWidget == null ? _maxHeight : (int) MaxSizeWidget.localSize.y; }
            set
            {
                if (_maxHeight == value)
                {
                    return;
                }
                _maxHeight = value;
                MarkAsChanged();
            }
        }

        public UIWidget MaxSizeWidget
        {
            get { return _maxSizeWidget; }
            set { _maxSizeWidget = value; }
        }

        private string _currText;

        protected override void ProcessText(bool legacyMode, bool full)
        {
            bool isNewText = _currText != text;
            // The width cap applies only when the text has changed; height is then left free to
            // grow.
            if (_resctrictHorizontalSize && width > MaxWidth && isNewText)
            {
                _currText = text;
                SetDimensions(MaxWidth, (int) localSize.y);
                mOverflow = UILabel.Overflow.ResizeHeight;
            }

            base.ProcessText(legacyMode, full);

            // A result under two lines' height, e.g. under 60 for font size 30, returns to free
            // resizing so short text can shrink back.
            if (_resctrictHorizontalSize && height < fontSize*2 && overflowMethod != Overflow.ResizeFreely)
            {
                mOverflow = UILabel.Overflow.ResizeFreely;
            }

            // This check uses the height produced by the first processing pass.
            if (_resctrictVerticalSize && height > MaxHeight && isNewText)
            {
                _currText = text;
                SetDimensions((int) localSize.x, MaxHeight);
                mOverflow = UILabel.Overflow.ShrinkContent;
            }

            base.ProcessText(legacyMode, full);

            // A scale of 1 means no shrinking was needed, so height may grow again for later text.
            if (_resctrictVerticalSize && Math.Abs(mScale - 1f) <= 0.0001 && overflowMethod != Overflow.ResizeHeight)
            {
                mOverflow = UILabel.Overflow.ResizeHeight;
            }
        }
    }
}
