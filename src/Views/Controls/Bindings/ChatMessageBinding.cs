/*
 * Text binding that keeps a chat message container tall enough for its message or sender name
 * label. OnAwake caches four widgets and sets their overflow modes. Bind and each new text value
 * both call ResetSize, which sets the container height from the taller label plus YGap.
 */
namespace Assets.Views.Controls.Bindings
{
    using System;
    using Assets.Views.Common.Binding.Core;
    using Assets.Views.Common.Binding.UI.Text;
    using UnityEngine;
    
    /// <summary>
    /// Marked obsolete with error set, so any code that references this type fails to compile.
    /// </summary>
    [Obsolete("Not used", true)]
    [AddComponentMenu("Braredex/Mail/Chat Message Binding")]
    public class ChatMessageBinding : NguiTextBinding 
    {
        public int YGap = 10;

        public int LabelMinHorizontalSize = 100;

        public int LabelMaxHorizontalSize = 200;

        public GameObject MessageContainer;

        public GameObject MessageLabel;

        public GameObject NameLabel;

        public GameObject TimeLabel;

        private UILabel _uiMessageLabel;

        private UIWidget _uiMessageContainer;

        private Label _uiNameLabel;

        private Label _uiTimeLabel;

        private bool _updateAnchors;

        protected override void OnAwake()
        {
            base.OnAwake();

            // If any reference is unset, the cached components stay null and ResetSize does
            // nothing.
            if (MessageContainer == null || MessageLabel == null || NameLabel == null || TimeLabel == null)
            {
                return;
            }

            this._uiMessageLabel = GetComponent<UILabel>();
            this._uiMessageContainer = this.MessageContainer.GetComponent<UIWidget>();
            this._uiNameLabel = this.NameLabel.GetComponent<Label>();
            this._uiTimeLabel = this.TimeLabel.GetComponent<Label>();

            // The message and name labels grow in height to fit their text; the time label resizes
            // in both directions.
            this._uiMessageLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
            this._uiNameLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
            this._uiTimeLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
        }

        protected override void ApplyNewValue(string newValue)
        {
            base.ApplyNewValue(newValue);
            ResetSize();
        }

        protected override void Bind()
        {
           base.Bind();
           ResetSize();
        }
     

        private void ResetSize()
        {
           
            if (_uiMessageLabel == null || _uiMessageContainer == null || _uiNameLabel == null)
            {
                return;
            }

            // Anchors are refreshed once, on the first resize, so the label size read below is
            // current.
            if (!this._updateAnchors)
            {
                this._uiMessageLabel.UpdateAnchors();
                this._updateAnchors = true;
            }
           
            // Height is the taller label plus YGap, so 40 and 20 with YGap 10 give 50; the width
            // keeps its current value, floored.
            var height = _uiMessageLabel.localSize.y >= _uiNameLabel.localSize.y ? _uiMessageLabel.localSize.y : _uiNameLabel.localSize.y;
    
            _uiMessageContainer.SetDimensions(
                Mathf.FloorToInt(this._uiMessageContainer.localSize.x),
                Mathf.FloorToInt(height + YGap));
        }
    } 
}
