/*
 * Runs the bound command, with no arguments, when the OnDrop message reaches this object.
 */
using System;
using UnityEngine;


namespace Assets.Views.Common.Binding.Commands
{
    [Obsolete("Not used", true)]
    [AddComponentMenu("NGUI/NData/OnDrop Binding")]
    public class NguiOnDropBinding : NguiCommandBinding
    {
        protected void OnDrop()
        {
            InvokeCommand();
        }
    }
}
