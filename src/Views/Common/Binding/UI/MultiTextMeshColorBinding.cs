/*
 * Sets the color of the TextMesh on the same GameObject to an entry of Colors, picked by a bound
 * int index or bool flag. OnAwake finds the TextMesh and throws if absent; Bind keeps the property
 * as an int or bool property and subscribes to it; OnChange validates the index, passes the color
 * to SetWidgetColor, then calls BaseOnChange.
 */
using System;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    /// <summary>
    /// Do not use! comparison properties Types (Path: 'int', 'bool')
    /// </summary>
    [AddComponentMenu("Braredex/Bindings/Multi TextMesh Color Binding")]
    [Obsolete("Not used", true)]
    public class MultiTextMeshColorBinding : NguiBinding
    {
        public List<Color> Colors;

        protected TextMesh TextMeshReceiver;
        protected Property<int> ColorIndex;
        protected Property<bool> ColorFlag;

        protected override void OnAwake()
        {
            this.TextMeshReceiver = this.gameObject.GetComponent<TextMesh>();
            if (this.TextMeshReceiver == null)
            {
                throw new NullReferenceException("WidgetReceiver == null");
            }
        }

        /// <summary>
        /// The int form is tried first and the bool form only if it fails; no match means no
        /// subscription.
        /// </summary>
        protected override void Bind()
        {
            var findedProp = this.FindProperty(this.Path);
            if (findedProp == null)
            {
                return;
            }

            if (
                !PropertiesHelper.TryGetProperty(findedProp, out this.ColorIndex) &&
                !PropertiesHelper.TryGetProperty(findedProp, out this.ColorFlag)
                )
            {
                return;
            }

            findedProp.OnChange += this.OnChange;
        }

        protected override void Unbind()
        {
            this.Unsubscribe(ref this.ColorIndex);
            this.Unsubscribe(ref this.ColorFlag);
        }

        protected override void OnChange()
        {
            // An empty or null Colors list returns before BaseOnChange, so nothing downstream runs
            // either.
            if (this.Colors == null || this.Colors.Count == 0)
            {
                return;
            }

            if (this.ColorIndex != null)
            {
                // No fallback: an index below 0 or at or past Count throws, e.g. 3 with two
                // colors.
                var colorIndex = this.ColorIndex.Value;
                if (colorIndex < 0 || colorIndex >= this.Colors.Count)
                {
                    throw new IndexOutOfRangeException(string.Format("ColorIndex is out of range! [value={0}] [count={1}]", colorIndex, this.Colors.Count));
                }
                this.SetWidgetColor(this.Colors[colorIndex]);
            }
            else if (this.ColorFlag != null)
            {
                // false picks Colors[0] and true picks Colors[1]; at least two colors are
                // required, and any further entries are never reached by the flag.
                var colorIndex = this.ColorFlag.Value ? 1 : 0;
                if (this.Colors.Count < 2)
                {
                    throw new IndexOutOfRangeException(string.Format("Colors count < 2! [value={0}] [count={1}]", colorIndex, this.Colors.Count));
                }
                this.SetWidgetColor(this.Colors[colorIndex]);
            }

            // Runs even when neither property is bound, as long as Colors has entries.
            this.BaseOnChange();
        }

        protected virtual void SetWidgetColor(Color color)
        {
            if (this.TextMeshReceiver == null)
            {
                return;
            }
            this.TextMeshReceiver.color = color;
        }
    }
}
