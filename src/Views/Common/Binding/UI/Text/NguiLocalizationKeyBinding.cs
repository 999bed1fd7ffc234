/*
 * Treats the bound text as a localization key. Each new value is written to the UILocalize key,
 * and OnLocalize then refreshes the shown text.
 */
using System;

namespace Assets.Views.Common.Binding.UI.Text
{
    [System.Serializable]
    [Obsolete]
    public class NguiLocalizationKeyBinding : NguiTextBinding
    {
        private UILocalize _localize;

        protected override void OnAwake()
        {
            base.OnAwake();
            _localize = GetComponent<UILocalize>();
        }

        protected override void ApplyNewValue(string newValue)
        {
            _localize.key = newValue;
            _localize.OnLocalize();
        }
    }
}
