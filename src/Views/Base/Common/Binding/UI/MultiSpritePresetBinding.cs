/*
 * Appends the icon names that GlobalSpriteNamesList returns for SpritesType to SpriteNames, then
 * lets MultiSpriteBinding pick from them by the bound property. The fetch is tried in OnAwake and
 * again in Bind until it succeeds once, after which _spriteNamesFetched stops it from running
 * again.
 */
using System;
using Assets.Views.Controls.Helpers;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
    [Obsolete]
    public class MultiSpritePresetBinding : MultiSpriteBinding
    {
        public GlobalSpriteNamesList.IconsListType SpritesType;

        private bool _spriteNamesFetched;

        protected override void OnAwake()
        {
            this.LazySpritesFetch();
            base.OnAwake();
        }

        protected override void Bind()
        {
            // A failed fetch is only logged; binding still goes ahead with whatever SpriteNames
            // already holds.
            if (!this.LazySpritesFetch())
            {
                Debug.LogError("Cannot bind MultiSpritePresetBinding to " + this.SpritesType + " type because we couldn't fetch GlobalSpriteNamesList instance");
            }
            base.Bind();
        }

        protected bool LazySpritesFetch()
        {
            if (this._spriteNamesFetched)
            {
                return true;
            }
            var iconsNames = GlobalSpriteNamesList.GetIconsNames(this.SpritesType);
            if (iconsNames == null)
            {
                return false;
            }
            // Fetched names go after any names set in the inspector, so an index of 0 still picks
            // the first inspector entry if there is one.
            this.SpriteNames.AddRange(iconsNames);
            this._spriteNamesFetched = true;
            return true;
        }
    }
}
