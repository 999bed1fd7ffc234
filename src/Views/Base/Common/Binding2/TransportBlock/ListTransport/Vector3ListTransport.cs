/*
 * List transport that turns an integer index into a Vector3 from Items.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.TransportBlock.ListTransport
{
    [Serializable]
    public sealed class Vector3ListTransport : ListTransportBase<Vector3>
    {
    }
}
