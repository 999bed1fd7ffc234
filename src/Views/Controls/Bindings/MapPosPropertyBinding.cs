/*
 * Places this object on a grid: each change sets its local position to the bound map position
 * times CellSize.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.Views.Base.Common.Modifiers;
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
    [AddComponentMenu("Braredex/Binding/MapPosProperty Binding")]
    public class MapPosPropertyBinding : NguiBinding
    {
        #region fields

        protected Property<MapPosStruct> Position;

        public int CellSize;

        #endregion

        #region protected methods

        protected override void Bind()
        {
            Position = FindProperty<MapPosStruct>(Path);
            if (Position == null)
                return;

            Position.OnChange += OnChange;
        }

        protected override void Unbind()
        {
            Unsubscribe(ref Position);
        }

        protected override void OnChange()
        {
            // For example, X 3 and Y 2 with CellSize 64 give local position (192, 128, 0); z is
            // always zero.
            gameObject.transform.localPosition = new Vector3(Position.Value.X*CellSize, Position.Value.Y*CellSize);
            base.OnChange();
        }

        #endregion
    }
}
