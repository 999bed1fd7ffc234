using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.TDR.Popups;

namespace Assets.ViewModel.Base.Controls.MainScene.NavigationCalculator
{
    /// <summary>
    /// The coordinates field of the global map: shows the centre of the normal map and, on a
    /// click, opens the keypad for X and Y; OK moves the map to the typed position.
    /// </summary>
    public class NavigationCalculatorContext : SimpleContext
    {
        public readonly IntProperty X = new IntProperty();
        public readonly IntProperty Y = new IntProperty();

        private static GlobalMapContext GlobalMap
        {
            get { return AppViewModel.SceneManager.MapSceneContext.GlobalMap; }
        }

        protected override void OnEnabled()
        {
            GlobalMap.CurrentNormalPosition.OnChange += OnPositionChanged;
            OnPositionChanged();
        }

        protected override void OnDisabled()
        {
            GlobalMap.CurrentNormalPosition.OnChange -= OnPositionChanged;
        }

        public void OnClick()
        {
            AppViewModel.Popups.Open(PopupType.CalculatorPopup, new CalculatorPopupContext.State
            {
                NeedToUseSignedValues = true,
                FirstFieldIsActive = true,
                FirstInitialValue = X.Value,
                SecondInitialValue = Y.Value,
                OnOkClickAction = GoTo
            });
        }

        /// <summary>
        /// A field left empty or not a number keeps the current coordinate.
        /// </summary>
        public void GoTo(CalculatorDataFields fields)
        {
            int x, y;
            if (!int.TryParse(fields.FirstField, out x))
                x = X.Value;
            if (!int.TryParse(fields.SecondField, out y))
                y = Y.Value;

            AppViewModel.SceneManager.OpenMap(new MapPosStruct(x, y, 0), GlobalMapContext.GlobalMapStates.Normal, true);
        }

        private void OnPositionChanged()
        {
            var pos = GlobalMap.CurrentNormalPosition.Value;
            X.Set(pos.X);
            Y.Set(pos.Y);
        }
    }
}
