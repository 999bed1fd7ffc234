/*
 * On click, passes the Id of an ObjectId component on this same object to the bound command;
 * without one, nothing is invoked.
 */
using Assets.Views.Base.Common.Misc;
using UnityEngine;

namespace Assets.Views.Common.Binding.Commands
{
    [System.Obsolete]
    public class NguiOnClickWithAttributeBinding : NguiCommandBinding
    {
        private void OnClick()
        {
            var attribute = gameObject.GetComponent<ObjectId>();

            if (attribute != null)
            {
                InvokeCommand(attribute.Id);
            }
        }
    }
}
