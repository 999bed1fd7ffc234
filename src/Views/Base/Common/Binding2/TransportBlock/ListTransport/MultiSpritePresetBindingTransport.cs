/*
 * Sprite-name list transport that takes its names from GlobalSpriteNamesList by SpritesType before
 * each delivery.
 */
using System;
using System.Collections.Generic;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;
using Assets.Views.Common;
using Assets.Views.Controls.Helpers;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.TransportBlock.ListTransport
{
    [Serializable]
    public sealed class MultiSpritePresetBindingTransport : MultiSpriteBindingTransport
    {
        public GlobalSpriteNamesList.IconsListType SpritesType;

        public override void TrySet(PropertyData propertyFrom, ReceiverBase receiverTo)
        {
            List<string> names = GlobalSpriteNamesList.GetIconsNames(SpritesType);
            // With no list, it logs and returns, and nothing is sent to the receiver.
            if (names == null)
            {
                Debug.LogError("Cannot bind MultiSpritePresetBinding to " + SpritesType + " type because we couldn't fetch GlobalSpriteNamesList instance");
                return;
            }

            // Items now refers to the returned list itself.
            Items = names;

            base.TrySet(propertyFrom, receiverTo);
        }
    }
}
