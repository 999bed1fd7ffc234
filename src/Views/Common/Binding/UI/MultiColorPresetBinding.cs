/*
 * Appends the colors GlobalColorsList returns for ColorsType to the inherited Colors list, then
 * behaves like MultiWidgetColorBinding, picking a color by the bound index or flag and applying it
 * to the widget. The fetch is tried in OnAwake and retried in Bind until it succeeds once; fetched
 * colors follow any set in the inspector.
 */
using System;
using Assets.Views.Common.Misc;
using Assets.Views.Controls.Helpers;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    [Serializable]
    [AddComponentMenu("Braredex/Bindings/Multi Color Preset Binding")]
    [Obsolete]
    public class MultiColorPresetBinding : MultiWidgetColorBinding
    {
        public GlobalColorsList.ColorsListType ColorsType;
        private bool _spriteNamesFetched;

        protected override void OnAwake()
        {
            this.LazySpritesFetch();
            base.OnAwake();
        }

        protected override void Bind()
        {
            // A failed fetch is only logged and Bind still proceeds; OnChange then does nothing if
            // Colors is empty.
            if (!this.LazySpritesFetch())
            {
                Debug.LogError("Cannot bind MultiColorPresetBinding to " + this.ColorsType +
                               " type because we couldn't fetch MultiColorPresetBinding instance");
            }
            base.Bind();
        }

        protected bool LazySpritesFetch()
        {
            if (this._spriteNamesFetched)
            {
                return true;
            }
            var colors = GlobalColorsList.GetColors(this.ColorsType);
            if (colors == null)
            {
                return false;
            }
            this.Colors.AddRange(colors);
            this._spriteNamesFetched = true;
            return true;
        }
    }
}
