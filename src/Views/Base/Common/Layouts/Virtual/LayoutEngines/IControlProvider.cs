/*
 * Supplies the controls a virtual layout engine needs, together with how to measure and place
 * them: the engine creates or removes controls by index, reads their size, visibility, pivot and
 * position, and sets positions or offsets. Gap, start and end offsets, and item counts describe
 * the spacing and the size of the collection.
 */
using UnityEngine;

namespace Assets.Views.Base.Common.Layouts.Virtual.LayoutEngines
{
    public interface IControlProvider<T>
    {
        /// <summary>
        /// Returns the control created for the given collection index.
        /// </summary>
        T AddControl(int index);
        void RemoveControl(T control);
        /// <summary>
        /// Tells the engine whether it must measure each control separately instead of assuming one
        /// shared size.
        /// </summary>
        bool HaveDfferentSizeElements { get; }
        bool IsControlVisible(T control);
        Vector2 GetControlSize(T control);
        Vector2 GetGap();
        Vector2 GetStartOffset();
        Vector2 GetEndOffset();
        Vector3 GetControlPosition(T control);
        Vector2 GetControlPivotOffset(T control);
        void SetControlPosition(T control, Vector3 position);
        void SetControlPositionOffset(T control, Vector3 offset);
        /// <summary>
        /// The extra-item count is reported apart from the collection count returned below.
        /// </summary>
        int GetAmountOfExtraItems();
        int GetCollectionItemsCount();
        void LaunchElementAdditionToEnd(T widget, int elementId);
    }
}
