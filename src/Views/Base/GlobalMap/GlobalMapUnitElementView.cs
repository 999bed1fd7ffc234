/*
 * Stands in for unit markers on the global map: when its position changes it shows itself at its
 * parent's local origin, it subscribes to nothing and it always reports a default map position.
 */
using UnityEngine;
using Assets.ViewModel.Base.Controls.MainScene.Map;

namespace Assets.Views.Base.GlobalMap
{
    public class GlobalMapUnitElementView : GlobalMapElementView<GlobalMapUnitContext>
    {

        public GlobalMapUnitElementView()
        {
        }

        protected override void OnMapPosChanged()
        {
            // Reactivates the object, which may have been hidden, and zeroes its local offset
            // rather than reading any position from its context.
            this.gameObject.SetActive( true );
            this.gameObject.transform.localPosition = new Vector3( 0, 0, 0 );
        }

        protected override void SubscribePosChanged()
        {
        }

        protected override void UnsubscribePosChanged()
        {

        }


        public override MapPosStruct GetPosition()
        {
            return new MapPosStruct();
        }
    }
}
