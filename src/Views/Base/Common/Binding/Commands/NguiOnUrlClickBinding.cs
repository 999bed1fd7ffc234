/*
 * Click binding for a UILabel: it passes the label's URL at NGUI's last world touch position to
 * the bound command.
 */
using Assets.Views.Common.Binding.Commands;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.Commands
{
    public class NguiOnUrlClickBinding : NguiOnClickBinding
    {
        private UILabel _label;

        private void Awake()
        {
            _label = GetComponent<UILabel>();
        }

        protected override void OnClick()
        {
            // Nothing runs while the component is disabled or when Awake found no UILabel here.
            if (!enabled || _label == null)
                return;

            InvokeCommand(_label.GetUrlAtPosition(UICamera.lastWorldPosition));
        }
    }
}
