/*
 * Colors the UILabel on the same object from a bound boolean: true applies FirstColor and false
 * applies SecondColor. Without a UILabel, value changes have no effect.
 */
using UnityEngine;

namespace Assets.Views.Common.Binding.UI.Text
{
    [System.Serializable]
    [AddComponentMenu("Braredex/Binding/Text Color Binding")]
    public class TextColorBinding : NguiBooleanBinding
    {
        public Color FirstColor = new Vector4(1f, 0.95f, 0.79f, 1f);
        public Color SecondColor = new Vector4(0.42f, 0.69f, 0.23f, 1f);

        private UILabel _uiLabel;

        protected override void OnAwake()
        {
            base.OnAwake();
            _uiLabel = GetComponent<UILabel>();
        }

        protected override void ApplyNewValue(bool newValue)
        {
            if (_uiLabel == null) return;
            _uiLabel.color = newValue ? FirstColor : SecondColor;
        }
    }
}
