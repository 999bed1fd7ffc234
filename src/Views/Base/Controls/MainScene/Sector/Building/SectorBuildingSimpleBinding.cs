/*
 * Forwards clicks from the assigned DragHandler to this binding's command. The listener is added
 * on awake and removed on destroy; with no handler assigned the binding does nothing.
 */
using Assets.Views.Common.Binding.Commands;
using Assets.Views.Common.Buttons;

namespace Assets.Views.Base.Controls.MainScene.Sector.Building
{
    //------------------------------------------------------------------
    [System.Obsolete]
    public class SectorBuildingSimpleBinding : NguiCommandBinding
    //------------------------------------------------------------------
    {
        public DragHandler ColliderHandler;

        protected override void OnAwake()
        {
            if (ColliderHandler != null)
            {
                EventDelegate.Add(ColliderHandler.OnClicked, InvokeCommand);
            }
        }

        /// <summary>
        /// Removing the listener keeps the handler from invoking the command after this binding is
        /// destroyed.
        /// </summary>
        protected override void OnDestroyed()
        {
            if (ColliderHandler != null)
            {
                EventDelegate.Remove(ColliderHandler.OnClicked, InvokeCommand);
            }
        }
    }
}
