/*
 * List transport whose items are colours chosen by index.
 */
using System;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.TransportBlock.ListTransport
{
    [Serializable]
    public class ColorListTransport : ListTransportBase<Color>
    {
    }
}
