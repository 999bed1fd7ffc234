/*
 * Registers OnSubmit with the UIInput on this object so that submitting the input runs the bound
 * command with no arguments; a missing UIInput is logged as an error and nothing is registered.
 */
namespace Assets.Views.Common.Binding.Commands
{
    using UnityEngine;

    [System.ObsoleteAttribute]
    [AddComponentMenu("NGUI/NData/OnTextCommit Binding")]
    public class NguiOnTextCommitBinding : NguiCommandBinding
    {
        public UIInput Input;

        protected override void OnStart()
        {
            // An Input assigned in the inspector is replaced by this lookup.
            Input = GetComponent<UIInput>();

            if (Input == null)
            {
                Debug.LogError("NguiOnTextCommitBinding - Input=null", this);
                return;
            }

            if (Input)
            {
                Input.onSubmit.Add(new EventDelegate(OnSubmit));
            }
        }

        public void OnSubmit()
        {
            InvokeCommand();
        }
    }
}
