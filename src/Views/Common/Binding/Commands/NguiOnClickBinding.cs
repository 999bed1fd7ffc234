/*
 * Runs the bound command with no arguments on click; OnClick is virtual so derived click bindings
 * can pass arguments.
 */
namespace Assets.Views.Common.Binding.Commands
{
    using UnityEngine;

    [AddComponentMenu("NGUI/NData/OnClick Binding")]
    public class NguiOnClickBinding : NguiCommandBinding
    {
        protected virtual void OnClick()
        {
            if (!enabled)
            {
                return;
            }

            InvokeCommand();
        }
    }
}
