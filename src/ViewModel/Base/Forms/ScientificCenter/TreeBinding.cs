/*
 * An NGUI binding with no members of its own; everything comes from NguiBinding.
 */
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.ScientificCenter
{
    public class TreeBinding : NguiBinding
    {
    }
}
