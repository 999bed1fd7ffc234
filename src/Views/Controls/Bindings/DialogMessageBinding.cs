/*
 * Lays out a chat message bubble from bound message text, time text and an author flag. Only
 * message text changes trigger a relayout. The message label first grows freely to fit its text.
 * If it reaches three quarters of the layout width, it switches to a fixed width and wraps. The
 * author flag then chooses the pivot side and hue of the bubble.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
    [AddComponentMenu("Braredex/Mail/Dialog Message Binding")]
    public class DialogMessageBinding : NguiBinding
    {
        /// <summary>
        /// Subtracted on both sides of the wrapped label. With a 400-wide layout the wrap threshold
        /// is 300 and the wrapped width is 300 - 48 = 252.
        /// </summary>
        private const int WidthOffset = 24;
        private const double MaxWidthMultiplier = .75;

        public BindingPath MessageText;
        public BindingPath TimeText;
        public UILabel MessageTextLabel;
        public UILabel TimeLabel;
        public UIWidget LayoutWidget;
        public UIWidget BorderSpriteWidget;

        private Property<bool> _isAuthor;
        private Property<string> _messageText;
        private Property<string> _timeText;

        protected override void RegisterPaths()
        {
            base.RegisterPaths();
            RegisterPath(ref MessageText);
            RegisterPath(ref TimeText);
        }

        protected override void Bind()
        {
            if (LayoutWidget == null || MessageTextLabel == null || TimeLabel == null || BorderSpriteWidget == null)
            {
                Debug.LogWarning("Missing some property for DialogMessageBinding!");
                return;
            }

            // The main Path holds the author flag, not text.
            _isAuthor = FindProperty<bool>(Path);
            _timeText = FindProperty<string>(TimeText);
            _messageText = FindProperty<string>(MessageText);

            // Only the message text is subscribed, so a change to the time or author flag alone
            // does not relayout the bubble.
            if (_messageText != null)
            {
                _messageText.OnChange += OnChange;
            }
        }

        protected override void Unbind()
        {
            if (_messageText != null)
            {
                _messageText.OnChange -= OnChange;
            }
        }

        protected override void OnChange()
        {
            ResetSize();
            base.OnChange();
        }

        private void ResetSize()
        {
            // An empty message is not laid out, so the labels keep whatever they showed before.
            if (_isAuthor == null || _messageText == null || string.IsNullOrEmpty(_messageText.Value) || MessageTextLabel == null || TimeLabel == null)
            {
                return;
            }

            TimeLabel.text = string.Empty;
            MessageTextLabel.text = string.Empty;

            // Shrinking to 10x10 with free resizing lets the next text assignment measure the
            // text's natural width rather than an earlier wrapped width.
            MessageTextLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
            MessageTextLabel.SetDimensions(10, 10);

            TimeLabel.text = _timeText.Value;
            MessageTextLabel.text = _messageText.Value;
            // Reaching the threshold switches to height-only growth, left aligned, so long
            // messages wrap instead of widening past the layout.
            if (MessageTextLabel.width >= (LayoutWidget.width * MaxWidthMultiplier))
            {
                MessageTextLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
                MessageTextLabel.alignment = NGUIText.Alignment.Left;
                MessageTextLabel.width = (int) (LayoutWidget.width*MaxWidthMultiplier - (2*WidthOffset));
            }
            // The author's own messages pivot right with a hue shift of -150; others pivot left
            // with no shift.
            LayoutWidget.pivot = _isAuthor.Value ? UIWidget.Pivot.Right : UIWidget.Pivot.Left;
            BorderSpriteWidget.HueShift = _isAuthor.Value ? -150 : 0;
        }
    }
}
