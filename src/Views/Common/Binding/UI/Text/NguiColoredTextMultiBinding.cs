/*
 * Extends the text multi-binding so that every occurrence of ColorKey in the produced text is
 * replaced by a hex color. The color is picked from Colors by an int property at ColortIndexPath.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI.Text
{
    [System.Serializable]
    [AddComponentMenu("NGUI/NData/Colored Text Multi Binding")]
    public class NguiColoredTextMultiBinding : NguiTextMultiBinding
    {
        public string ColorKey = "ColorKey";
        public Color32 DefaultColor = new Color32(255, 255, 255, 255);

        public BindingPath ColortIndexPath;
        public List<Color32> Colors;

        private Property<int> _colorIndexProperty;
        private string _currentColor;

        protected override void RegisterPaths()
        {
            base.RegisterPaths();
            RegisterPath(ref ColortIndexPath);
        }

        protected override void Bind()
        {
            base.Bind();
            _colorIndexProperty = FindProperty<int>(ColortIndexPath);
            if (_colorIndexProperty != null)
                _colorIndexProperty.OnChange += OnChange;
        }

        protected override void Unbind()
        {
            base.Unbind();
            Unsubscribe(ref _colorIndexProperty);
        }

        protected override void OnChange()
        {
            // The color is refreshed before base.OnChange builds the text, because GetCurrentValue
            // reads _currentColor.
            UpdateCurrentColor();
            base.OnChange();
        }

        private void UpdateCurrentColor()
        {
            // With no index property, _currentColor keeps its last value. Initially that value is
            // null, and string.Replace with null deletes each ColorKey occurrence.
            if (_colorIndexProperty == null)
                return;

            var index = _colorIndexProperty.Value;

            // A negative or too-large index, or a missing list, falls back to DefaultColor.
            if (index < 0 || Colors == null || index >= Colors.Count)
                _currentColor = ColorToHex(DefaultColor);
            else
                _currentColor = ColorToHex(Colors[index]);
        }

        protected override string GetCurrentValue()
        {
            return base.GetCurrentValue().Replace(ColorKey, _currentColor);
        }

        /// <summary>
        /// Opaque colors give six hex digits, so (255,128,0,255) becomes "ff8000". Otherwise alpha
        /// is appended, so (255,0,0,128) becomes "ff000080".
        /// </summary>
        private static string ColorToHex(Color32 c)
        {
            return c.a >= 255 ? string.Format("{0:x2}{1:x2}{2:x2}", c.r, c.g, c.b) : string.Format("{0:x2}{1:x2}{2:x2}{3:x2}", c.r, c.g, c.b, c.a);
        }
    }
}
