/*
 * Colour list transport whose items are reloaded from GlobalColorsList by ColorsType before each
 * delivery.
 */
using System;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;
using Assets.Views.Common.Misc;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.TransportBlock.ListTransport
{
    [Serializable]
    public sealed class MultiColorPresetListTransport : ColorListTransport
    {
        public GlobalColorsList.ColorsListType ColorsType;

        public override void TrySet(PropertyData propertyFrom, ReceiverBase receiverTo)
        {
            switch (ColorsType)
            {
                case GlobalColorsList.ColorsListType.ResourcesText:
                case GlobalColorsList.ColorsListType.ColorPreset:
                    // Refills Items from the global list on every call.
                    Items.Clear();
                    Items.AddRange(GlobalColorsList.GetColors(ColorsType));
                    break;
                // Unhandled types log an error. Items keep their previous contents and the base
                // call still runs with them.
                default:
                    Debug.LogError(string.Format("Add new case with such ColorsType = {0}", ColorsType));
                    break;
            }
            base.TrySet(propertyFrom, receiverTo);
        }
    }
}
